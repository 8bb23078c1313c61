/*
 * Obtains shell icons for files, either as System.Drawing icons or as PNG files cached per
 * extension. getIcon asks SHGetFileInfo for the large icon handle and returns a managed copy, and
 * getAssociatedIcon uses Icon.ExtractAssociatedIcon. GetFileIconFromSys turns an associated icon
 * into a WPF BitmapSource and writes it through SaveClipboardImageToFile into a folder under the
 * local app-data directory. It returns that file path for callers to load.
 */
using System;
using System.IO;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using System.Windows;

namespace SpeedBall.Common
{
    class FileIconHelper
    {
        [DllImport("shell32.dll")]
        private static extern IntPtr SHGetFileInfo(string pszPath,
                        uint dwFileAttributes, ref SHFILEINFO psfi, uint cbSizeFileInfo,
                        uint uFlags);

        [DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr hIcon);

        /// <summary>
        /// Sequential layout matching the shell's SHFILEINFO; the fixed string sizes 260 and 80
        /// define the inline buffers that the shell fills.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct SHFILEINFO
        {
            public IntPtr hIcon;
            public IntPtr iIcon;
            public uint dwAttributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        };

        /// <summary>
        /// Tells SHGetFileInfo to return an icon handle in hIcon; combined with SHGFI_LARGEICON, it
        /// selects the large size.
        /// </summary>
        const uint SHGFI_ICON = 0x100;
        const uint SHGFI_LARGEICON = 0x0; // 'Large icon
        const uint SHGFI_SMALLICON = 0x1; // 'Small icon

        /// <summary>
        /// Cache folder path, built and created on the first GetFileIconFromSys call and reused
        /// afterwards.
        /// </summary>
        private static string appIconPath;

        /// <summary>
        /// 获取每一个文件所对应的大图标
        /// 也可以获取所对应文件夹图标：获取Icon（pszPath,FILE_ATTRIBUTE_DIRECTORY|FILE_ATTRIBUTE_DIRECTORY,ref shinfo,SHGFI_ICON|SHGFI_LARGEICON）
        /// </summary>
        /// <param name="FilePath">文件的绝对路径</param>
        /// <returns></returns>
        public static System.Drawing.Icon getIcon(string FilePath)
        {
            SHFILEINFO shinfo = new SHFILEINFO();
            IntPtr hSuccess = SHGetFileInfo(FilePath, 0, ref shinfo, (uint)Marshal.SizeOf(shinfo), SHGFI_ICON | SHGFI_LARGEICON);
            // FromHandle does not own the shell's handle, so a copy is returned and the handle destroyed.
            System.Drawing.Icon icon = (System.Drawing.Icon)System.Drawing.Icon.FromHandle(shinfo.hIcon).Clone();
            DestroyIcon(shinfo.hIcon);
            return icon;
        }

        public static System.Drawing.Icon getAssociatedIcon(string FilePath)
        {
            return System.Drawing.Icon.ExtractAssociatedIcon(FilePath);
        }

        /// <summary>
        /// The icon is read from the given file only when no PNG exists yet for its extension, so
        /// every later file with that extension gets the first file's image. Example: a path ending
        /// in report.docx maps to .docx.png in the cache folder, and a file with no extension maps
        /// to .png. Extraction errors are logged and the path is still returned, even though no
        /// file was written.
        /// </summary>
        public static String GetFileIconFromSys(string fullpath)
        {
            if (string.IsNullOrEmpty(appIconPath))
            {
                appIconPath = System.Environment.GetEnvironmentVariable("LocalAppdata");
                appIconPath += "\\evritra\\devicecenter\\DisplayIcons\\";
                Directory.CreateDirectory(appIconPath);
            }
            string extension = System.IO.Path.GetExtension(fullpath);
            string iconPath = appIconPath + extension + ".png";
            if (!File.Exists(iconPath))
            {
                try
                {
                    using (System.Drawing.Icon icon = System.Drawing.Icon.ExtractAssociatedIcon(fullpath))
                    {
                        // Int32Rect.Empty takes the whole icon, and FromEmptyOptions keeps its
                        // native size.
                        SaveClipboardImageToFile(Imaging.CreateBitmapSourceFromHIcon(
                            icon.Handle,
                            System.Windows.Int32Rect.Empty,
                                     System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions()), iconPath);
                    }

                }
                catch (Exception ex)
                {
                    LogHelper.WriteLog(ex.Message);
                }
            }
            return iconPath;
        }
        public static void SaveClipboardImageToFile(BitmapSource image, string filePath)
        {
            // FileMode.Create overwrites an existing file; GetFileIconFromSys has made the folder.
            using (FileStream fileStream = new FileStream(filePath, FileMode.Create))
            {
                PngBitmapEncoder encoder = new PngBitmapEncoder();
                // The image is encoded as a single PNG frame into the stream, which the using
                // block then closes.
                encoder.Frames.Add(BitmapFrame.Create(image));
                encoder.Save(fileStream);
            }
        }
    }
}
