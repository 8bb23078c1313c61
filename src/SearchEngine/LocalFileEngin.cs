/*
 * Finds document and media files for a search text. It uses a native database when its docs table
 * has entries, and otherwise a list built by scanning user folders. Initialize sets bDB_OK and,
 * when the database is not ready, fills RecentList through ReadFolder, which resolves shortcuts
 * and keeps files whose extension is in backext. SearchText rechecks the database on each call
 * until it is ready, then uses QueryDocs and, while fewer than three results exist, QueryNtfs.
 * Every search ends by removing executables, libraries and names starting with ~ or $.
 * CheckUpgrade is a separate static step that copies a newer dictionary database into the profile
 * folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;

namespace SpeedBall.SearchEngine
{
    public class LocalFileEngin : ISearchEngin
    {
        /// <summary>
        /// Fallback list for when the database is not ready. ReadFolder appends to it without a
        /// duplicate check, so a file reached from two folders, or also through a shortcut, appears
        /// more than once.
        /// </summary>
        private List<SearchItem> RecentList = new List<SearchItem>();
        private bool isInited = false;
        /// <summary>
        /// Public and settable; SearchText sets it to true once CheckDatabase succeeds, and nothing
        /// here sets it back.
        /// </summary>
        public bool bDB_OK = false; // 数据库是否已准备好
        /// <summary>
        /// Suffixes tested with EndsWith ignoring case, so the upper-case media entries also match
        /// lower-case names.
        /// </summary>
        private List<string> backext = new List<string>{ ".mdb", ".accdb",
            ".doc", ".docx", ".xls", ".xlsx", ".xlsm", "xml", ".xps", ".xlsb", ".xlt", ".csv",
            ".pptx", ".ppt", ".pdf", ".txt", ".html", ".htm", ".mht", ".mhtml", ".zip", ".rar", ".bat", ".log",
            ".gif", ".jpg", ".png", ".psd", ".swf", ".bmp", ".emf",
            ".MIDI", ".MP3", ".MP4", ".WMA", ".WAVE", ".RM", ".AVI", ".WMV", ".MPEG", ".DV", ".RM", ".RMVB", ".MOV", "mkv",
            ".ods", ".wps", "xps", ".torrent", ".c", ".cpp", ".h", ".java", ".javax", ".cs" };

        /// <summary>
        /// Pairs a special folder with how deep ReadFolder lists it.
        /// </summary>
        private class SPEC_DIR
        {
            public Environment.SpecialFolder Dir;
            public SearchOption so;

            public SPEC_DIR(Environment.SpecialFolder dir, SearchOption option)
            {
                Dir = dir;
                so = option;
            }
        }

        public string GetDBFullPath()
        {
            string path = Environment.GetEnvironmentVariable("LocalAppData");
            // Same profile folder as the application engine's database path.
            path += @"\evritra\devicecenter\profiles\Desktop.db3";
            return path;
        }

        public bool IsDBInited
        {
            // Returns the cached flag, which SearchText may update, rather than running a fresh
            // check.
            get { return bDB_OK; }
        }
        /// <summary>
        /// 读取特殊的文件夹供检索
        /// </summary>
        public void InitSpecialFolder()
        {

            // Recent, Desktop and Favorites are read one level deep; Personal, MyPictures and
            // MyMusic are walked through all subfolders.
            SPEC_DIR[] somearr = new SPEC_DIR[]
            {
                new SPEC_DIR(Environment.SpecialFolder.Recent, SearchOption.TopDirectoryOnly),
                new SPEC_DIR(Environment.SpecialFolder.Desktop, SearchOption.TopDirectoryOnly),
                new SPEC_DIR(Environment.SpecialFolder.Favorites, SearchOption.TopDirectoryOnly),
                new SPEC_DIR(Environment.SpecialFolder.Personal, SearchOption.AllDirectories),
                new SPEC_DIR(Environment.SpecialFolder.MyPictures, SearchOption.AllDirectories),
                new SPEC_DIR(Environment.SpecialFolder.MyMusic, SearchOption.AllDirectories)

            };

            foreach (SPEC_DIR sd in somearr)
            {
                string sdir = Environment.GetFolderPath(sd.Dir);
                ReadFolder(sdir, sd.so);
            }
        }

        public void ReadFolder(string sdir, SearchOption so)
        {
            try
            {
                DirectoryInfo dinfo = new DirectoryInfo(sdir);
                // GetFiles builds the whole array before the loop starts, so an access error
                // anywhere under a recursive folder throws, and no file from that folder is added.
                foreach (FileInfo finfo in dinfo.GetFiles("*", so))
                {
                    string dest = finfo.FullName;
                    if (dest.EndsWith(".lnk", StringComparison.OrdinalIgnoreCase))
                    {
                        // A shortcut is replaced by its target. A null target fails both existence
                        // checks below and is skipped.
                        dest = GetShortcutPath(finfo.FullName);
                    }
                    // Folder targets and missing files are skipped before the extension test.
                    if (Directory.Exists(dest))
                        continue;
                    if (!File.Exists(dest))
                        continue;

                    if (IsDocType(dest))
                    {
                        string title = Path.GetFileName(dest);
                        // The title becomes the file's version-resource description when it has
                        // one, else the file name; ICO holds the file path itself.
                        System.Diagnostics.FileVersionInfo vinfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(dest);
                        if (!string.IsNullOrEmpty(vinfo.FileDescription))
                        {
                            title = vinfo.FileDescription;
                        }
                        SearchItem si = new SearchItem { Category = "file", Title = title, FilePath = dest, ICO = dest };
                        RecentList.Add(si);
                    }
                }
            }
            catch (Exception e)
            {
                LogHelper.WriteLog("初始化最近访问目录异常" + e.Message);
            }
        }

        public static void CheckUpgrade()
        {
            try
            {
                // The installed dictionary lives in the profile folder, and the candidate is
                // looked up in the process's current directory.
                string dbpath = Environment.GetEnvironmentVariable("LocalAppData") + @"\evritra\devicecenter\profiles\dictionary.db3";
                string dbpathnew = Directory.GetCurrentDirectory() + @"\dictionary.db3";
                if (File.Exists(dbpathnew))
                {
                    bool bgo = true;
                    // With no installed copy the candidate is copied unconditionally. Otherwise it
                    // is copied only when its version value is strictly greater: candidate 5 over
                    // installed 4 copies, 4 over 4 does not.
                    if (File.Exists(dbpath))
                    {
                        int oldver = 0;
                        int newver = 0;
                        int myver = 0;
                        APIWraper.QueryDbConfig(dbpath, "version", ref oldver);
                        newver = oldver;
                        APIWraper.QueryDbConfig(dbpathnew, "version", ref myver);
                        LogHelper.WriteLog("myver:  " + myver.ToString() + "  oldver: " + oldver.ToString()
                            + "  tmver:" + newver.ToString());
                        if (myver > oldver)
                        {
                            bgo = true;
                        }
                        else
                        {
                            bgo = false;
                        }
                    }
                    if (bgo)
                    {
                        // Overwrites the installed file; any IO error is logged and the upgrade is
                        // abandoned.
                        File.Copy(dbpathnew, dbpath, true);
                    }
                }
            }
            catch (Exception e)
            {
                LogHelper.WriteLog(e.Message);
            }
        }
        public void Initialize()
        {
            // The folder scan runs only without the database, so when the database is ready here,
            // RecentList stays empty.
            bDB_OK = CheckDatabase();
            if (!bDB_OK)
            {
                InitSpecialFolder();
            }

            isInited = true;
        }
        private bool CheckDatabase()//检查数据库文件是否存在，以及是否准备好
        {
            if (!File.Exists(GetDBFullPath()))
            {
                return false;
            }
            try
            {

                int cnt = 0;
                // Ready means the docs table count is above zero.
                APIWraper.QueryFileTable("docs", ref cnt);
                return cnt > 0;
            }
            catch (Exception e)
            {
                LogHelper.WriteLog("数据库未准备好" + e.Message);
                return false;
            }
        }
        public bool IsDocType(string name)
        {
            foreach (string s in backext)
            {
                if (name.EndsWith(s, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Results come from the database once it is ready, else from the folders that Initialize
        /// scanned into RecentList.
        /// </summary>
        public void SearchText(string text, ref List<SearchItem> result)
        {

            // Blank text returns at once; a null text raises NullReferenceException from Trim.
            if (string.IsNullOrEmpty(text.Trim()))
            {
                return;
            }

            // Rechecks readiness on every search until the database answers, so a database that
            // fills after startup is picked up.
            if (!bDB_OK)
            {
                bDB_OK = CheckDatabase();
                if (bDB_OK)
                {
                    isInited = true;
                }
            }

            if (bDB_OK)//use db
            {
                QueryDocs(text, ref result);
                // QueryNtfs tops up only when fewer than 3 items are present, counting anything
                // the caller already had in result.
                if (result.Count < 3)
                {
                    QueryNtfs(text, ref result);
                }
            }
            else if (result.Count <= 10) //without db
            {
                // The folder list is searched only while result holds at most 10 items.
                SearchList(text, ref RecentList, ref result);
            }

            // Count taken before filtering so the log below can show how many items were removed.
            int cnt_res = result.Count;

            // The prefix checks look at the file name, so office temporary files are dropped.
            result.RemoveAll(x => x.FilePath.EndsWith(".exe", StringComparison.OrdinalIgnoreCase)
                || x.FilePath.EndsWith(".dll", StringComparison.OrdinalIgnoreCase)
                || Path.GetFileName(x.FilePath).StartsWith("~", StringComparison.OrdinalIgnoreCase)
                || Path.GetFileName(x.FilePath).StartsWith("$", StringComparison.OrdinalIgnoreCase)
            );

            if (result.Count != cnt_res)
            {
                LogHelper.WriteLog(string.Format("remove '.exe.dll.~.$' file from {0} to {1}",
                    cnt_res, result.Count));
            }
        }

        /// <summary>
        /// 从数据库里获取文件列表开始查询
        /// </summary>
        /// <param name="text"></param>
        /// <param name="result"></param> 
        /// <returns></returns>
        private int QueryDocs(string text, ref List<SearchItem> result)
        {
            // Capacity 10; QueryAppDocs rewrites it to the number of entries filled.
            int resultCnt = 10;
            List<string> s_delitems = new List<string>(resultCnt);
            int sizeUnsafeIcon = 512;
            StringBuilder unsafeIcon = new StringBuilder(512);
            APIWraper.TFileInfo tFileInfo = new APIWraper.TFileInfo();// local file
            int Tsize = Marshal.SizeOf(typeof(APIWraper.TFileInfo));
            IntPtr retFileinfos = Marshal.AllocHGlobal(Tsize * resultCnt);
            int ret = APIWraper.QueryAppDocs("docs", text, retFileinfos, ref resultCnt);
            if (ret != 0)
            {
                Marshal.FreeHGlobal(retFileinfos);
                return -1;
            }

            for (Int32 index = 0; index < resultCnt; index++)
            {
                tFileInfo = (APIWraper.TFileInfo)Marshal.PtrToStructure(retFileinfos + index * Tsize, typeof(APIWraper.TFileInfo));
                SearchItem sItem = new SearchItem();
                sItem.Category = "file";
                sItem.Title = tFileInfo.fdesc;
                if (string.IsNullOrEmpty(sItem.Title))
                {
                    sItem.Title = tFileInfo.fname;
                }

                sItem.FilePath = tFileInfo.fpath;
                // Shortcut rows are skipped before any icon work.
                if (sItem.FilePath.EndsWith(".lnk", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                bool filter = false;
                foreach (SearchItem si in result)
                {   // 多个Docs中都能搜索到同一个应用的情况
                    // Duplicates are matched by path only; the application engine also matches
                    // titles.
                    if (si.FilePath == sItem.FilePath)
                    {
                        filter = true;
                        break;
                    }
                }
                if (filter)
                {
                    continue;
                }

                sizeUnsafeIcon = 512;
                if (APIWraper.CreateFileIcon(sItem.FilePath, unsafeIcon, ref sizeUnsafeIcon) == 0)
                {
                    sItem.ICO = unsafeIcon.ToString();
                }
                // Existing files are returned; missing paths are collected and deleted from the
                // docs table after the buffer is freed.
                if (File.Exists(sItem.FilePath))
                {
                    result.Add(sItem);
                }
                else
                {
                    s_delitems.Add(sItem.FilePath);
                }
            }
            // Logs the total size of result, including items that were present before this call.
            LogHelper.WriteLog("File|QueryDocs file cnt:" + result.Count.ToString());
            Marshal.FreeHGlobal(retFileinfos);

            foreach (string s in s_delitems)
            {
                DeleteFileFromDatabase("docs", s);
            }
            return 0;
        }

        private int QueryNtfs(string text, ref List<SearchItem> result)
        {
            int resultCnt = 10;
            APIWraper.TFileInfo tFileInfo = new APIWraper.TFileInfo();// local file
            int Tsize = Marshal.SizeOf(typeof(APIWraper.TFileInfo));
            IntPtr retFileinfos = Marshal.AllocHGlobal(Tsize * resultCnt);
            // Queries the ntfs source with the same capacity-in, count-out contract as QueryDocs.
            int ret = APIWraper.QueryNtfs("ntfs", text, retFileinfos, ref resultCnt);
            if (ret != 0)
            {
                Marshal.FreeHGlobal(retFileinfos);
                return -1;
            }

            //unsafe icon
            int sizeUnsafeIcon = 512;
            StringBuilder unsafeIcon = new StringBuilder(512);

            for (Int32 index = 0; index < resultCnt; index++)
            {
                tFileInfo = (APIWraper.TFileInfo)Marshal.PtrToStructure(retFileinfos + index * Tsize, typeof(APIWraper.TFileInfo));
                SearchItem sItem = new SearchItem();
                sItem.Category = "file";
                sItem.Title = tFileInfo.fdesc;
                if (string.IsNullOrEmpty(sItem.Title))
                {
                    sItem.Title = tFileInfo.fname;
                }

                sItem.FilePath = tFileInfo.fpath;

                if (sItem.FilePath.EndsWith(".lnk", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                bool filter = false;
                foreach (SearchItem si in result)
                {
                    if (si.FilePath == sItem.FilePath)
                    {
                        filter = true;
                        break;
                    }
                }
                if (filter)
                {
                    continue;
                }


                sizeUnsafeIcon = 512;
                if (APIWraper.CreateFileIcon(sItem.FilePath, unsafeIcon, ref sizeUnsafeIcon) == 0)
                {
                    sItem.ICO = unsafeIcon.ToString();
                }
                // Missing files are dropped but, unlike in QueryDocs, not deleted from any table.
                if (File.Exists(sItem.FilePath))
                {
                    result.Add(sItem);
                }
            }
            LogHelper.WriteLog("File|QueryNtfs file cnt:" + result.Count.ToString());
            Marshal.FreeHGlobal(retFileinfos);

            return 0;
        }

        /////快捷方式
        private string GetShortcutPath(string LinkPath)
        {
            // Returns null when the shortcut file is missing or the COM object yields nothing.
            if (File.Exists(LinkPath))
            {
                // WScript.Shell, reached late-bound: its CreateShortcut reads the .lnk file.
                dynamic shortcut = ((dynamic)Activator.CreateInstance(Type.GetTypeFromProgID("WScript.Shell"))).CreateShortcut(LinkPath);
                if (shortcut != null)
                    return (string)shortcut.TargetPath;
            }
            return null;
        }

        private void SearchList(string text, ref List<SearchItem> slist, ref List<SearchItem> result)
        {
            if (text == "")
            {
                return;
            }
            // No ResultCount limit applies here: every matching item in slist is appended.
            Int32 rcount = 0;
            foreach (SearchItem si in slist)
            {
                if (!string.IsNullOrEmpty(si.FilePath))
                {
                    if (si.Title.IndexOf(text, StringComparison.OrdinalIgnoreCase) > -1)
                    {
                        result.Add(si);
                        rcount++;

                    }
                    else if (!string.IsNullOrEmpty(si.FilePath))
                    {
                        string filename = Path.GetFileName(si.FilePath);
                        if (!string.IsNullOrEmpty(filename))
                        {
                            if (filename.IndexOf(text, StringComparison.OrdinalIgnoreCase) > -1)
                            {
                                result.Add(si);
                                rcount++;
                            }
                        }
                    }
                }
            }
            LogHelper.WriteLog("File|SearchList file cnt:" + result.Count.ToString());
        }
        private bool DeleteFileFromDatabase(string tab, string path)
        {
            if (!File.Exists(GetDBFullPath()))
            {
                return false;
            }
            try
            {
                // Success means only that no exception was thrown; the native return value is not
                // examined, and each deletion is logged.
                APIWraper.DeleteFileFromDatabase(tab, path);
                LogHelper.WriteLog("~update db :del file " + path);
                return true;
            }
            catch (Exception e)
            {
                LogHelper.WriteLog("DeleteFileFromDatabase" + e.Message);
                return false;
            }
        }
    }
}
