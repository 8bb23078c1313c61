/*
 * Declares the P/Invoke entry points the program uses to reach native code. Most of them bind to a
 * wrapper library named by the relative path ../WrapPlugin.dll. A group of search, database and
 * software queries bind to ../plugins/WSSoftwarePlugin.dll, and a few go straight to kernel32 and
 * WinINet. The runtime loads each library on the first call to one of its imports, so
 * SetParentDllDir has to run before that call to affect how the library's own dependencies are
 * found. Text comes back through caller-sized StringBuilder buffers, records through the two
 * fixed-layout structs or raw unmanaged pointers, and asynchronous notices through delegates that
 * the caller must keep referenced.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace SpeedBall
{
    /// <summary>
    /// 函数调用简化的封装类在这里
    /// </summary>
    public class APIWraper
    { 
        #region WrapPlugin.dll

        /// <summary>
        /// Fixed-size record laid out exactly as native code sees it. Each string field is an
        /// inline array of 260 UTF-16 characters, which is 520 bytes. With Pack = 2 the struct is 3
        /// × 520 + 4 = 1564 bytes, and the int needs no padding because offset 1560 is already
        /// aligned. Marshal.SizeOf returns that 1564-byte stride when walking an unmanaged array of
        /// these records.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 2)]
        public struct TFileInfo
        {
            /// <summary>
            /// ByValTStr stores a terminating null inside the 260-character slot, so at most 259
            /// characters survive marshaling, and longer text is cut off.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string fdesc; //程序描述
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string fname; // 程序名字  
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string fpath; // 程序路径
            /// <summary>
            /// Sits at byte offset 1560, directly after the third string, and is copied across
            /// unchanged as a plain 4-byte integer.
            /// </summary>
            public int tag;//用于用户自定义的标识
        }

        /// <summary>
        /// Three inline fields of 64 UTF-16 characters, 128 bytes each, give a 384-byte record with
        /// no padding. Each field keeps at most 63 characters once the terminating null is stored.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 2)]
        public struct TKeyWord
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string keywd; // 关键词
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string expand; // 关键词
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string title; // 相关的标题
        }

        /// <summary>
        /// CharSet.Unicode makes the module name travel as a null-terminated UTF-16 pointer. The
        /// int result is handed back as is, with no error translation on this side.
        /// </summary>
        [DllImport("../WrapPlugin.dll", EntryPoint = "Initialize", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = CharSet.Unicode)]	//声明是DLL调用
        public static extern int Initialize(string moudle);

        /// <summary>
        /// Pattern shared by every StringBuilder getter here: the marshaler passes native code a
        /// buffer sized from the builder's Capacity and copies the text back after the call. Create
        /// the builder with a Capacity of at least len, for example new StringBuilder(256) together
        /// with len 256.
        /// </summary>
        [DllImport("../WrapPlugin.dll", EntryPoint = "GetAppChannel", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = CharSet.Unicode)]	//声明是DLL调用
        public static extern int GetAppChannel(StringBuilder ret, int len);

        /// <summary>
        /// With no string arguments the CharSet setting has no effect. The bool result is read as a
        /// 4-byte Win32 BOOL, and any nonzero value becomes true; the same holds for every
        /// bool-returning import below.
        /// </summary>
        [DllImport("../WrapPlugin.dll", EntryPoint = "UseSearchPanel", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = CharSet.Ansi)]	//声明是DLL调用
        public static extern bool UseSearchPanel();

        [DllImport("../WrapPlugin.dll", EntryPoint = "UseOfficeReminder", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = CharSet.Ansi)]	//声明是DLL调用
        public static extern bool UseOfficeReminder();

        [DllImport("../WrapPlugin.dll", EntryPoint = "UseLongtimeReminder", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = CharSet.Ansi)]	//声明是DLL调用
        public static extern bool UseLongtimeReminder();

        [DllImport("../WrapPlugin.dll", EntryPoint = "GetWidgetDefaultModeChannel", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = CharSet.Unicode)]	//声明是DLL调用
        public static extern int GetWidgetDefaultModeChannel(StringBuilder ret, int length);

        [DllImport("../WrapPlugin.dll", EntryPoint = "GetHotWordChannel", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = CharSet.Unicode)]	//声明是DLL调用
        public static extern int GetHotWordChannel(StringBuilder ret, int length);

        [DllImport("../WrapPlugin.dll", EntryPoint = "GetHotwordUpdateInterval", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = CharSet.Ansi)]	//声明是DLL调用
        public static extern int GetHotwordUpdateInterval();

        [DllImport("../WrapPlugin.dll", EntryPoint = "GetBrowserPolicy", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = CharSet.Ansi)]	//声明是DLL调用
        public static extern int GetBrowserPolicy();

        [DllImport("../WrapPlugin.dll", EntryPoint = "GetXiangxiuPolicy", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = CharSet.Ansi)]	//声明是DLL调用
        public static extern int GetXiangxiuPolicy();

        [DllImport("../WrapPlugin.dll", EntryPoint = "UseHotWord", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = CharSet.Ansi)]	//声明是DLL调用
        public static extern int UseHotWord();

        [DllImport("../WrapPlugin.dll", EntryPoint = "GetCPUUsage", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = CharSet.Ansi)]	//声明是DLL调用
        public static extern int GetCPUUsage();

        [DllImport("../WrapPlugin.dll", EntryPoint = "GetCPUThermal", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = CharSet.Ansi)]	//声明是DLL调用
        public static extern int GetCPUThermal();

        [DllImport("../WrapPlugin.dll", EntryPoint = "GetMemoryRatio", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = CharSet.Ansi)]	//声明是DLL调用
        public static extern int GetMemoryRatio();

        /// <summary>
        /// Each out long passes a pointer to an 8-byte slot, so the native side writes 64-bit
        /// integers for both speeds.
        /// </summary>
        [DllImport("../WrapPlugin.dll", EntryPoint = "GetNetworkSpeed", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = CharSet.Ansi)]	//声明是DLL调用
        public static extern bool GetNetworkSpeed(out long upspeed, out long downspeed);

        /// <summary>
        /// Without CallingConvention or EntryPoint, these four imports use the default Winapi
        /// convention and bind to an export spelled exactly like the method name.
        /// </summary>
        [DllImport("../WrapPlugin.dll")]	//声明是DLL调用
        public static extern bool IsSupportFan();
        [DllImport("../WrapPlugin.dll")]	//声明是DLL调用
        public static extern bool IsEvritraAppsChannel();
        [DllImport("../WrapPlugin.dll")]	//声明是DLL调用
        public static extern bool StartFan();
        [DllImport("../WrapPlugin.dll")]	//声明是DLL调用
        public static extern bool StopFan();
        /// <summary>
        /// The IntPtr lets a caller carry its own context through the callback. This delegate has
        /// no UnmanagedFunctionPointer attribute, so it uses the platform default convention. The
        /// delegate object must stay referenced for as long as native code may invoke it; otherwise
        /// the garbage collector can reclaim it and leave a dangling function pointer.
        /// </summary>
        public delegate void pfClearMemoryCallback(int progress, IntPtr o);
        [DllImport("../WrapPlugin.dll", EntryPoint = "ClearMemory", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = CharSet.Ansi)]	//声明是DLL调用
        public static extern int ClearMemory(pfClearMemoryCallback callback, IntPtr param);

        [DllImport("../WrapPlugin.dll", EntryPoint = "GetInstallPath", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = CharSet.Unicode)]	//声明是DLL调用
        public static extern int GetInstallPath(StringBuilder ret, int len);

        [DllImport("../WrapPlugin.dll", EntryPoint = "GetLUDPMacAddress", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = CharSet.Unicode)]	// ret作为输出参数设计，存储本机的MAC地址字符串
        public static extern int GetLUDPMacAddress(StringBuilder ret, int len);

        [DllImport("../WrapPlugin.dll", EntryPoint = "GetDeviceSN", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = CharSet.Unicode)]	// ret作为输出参数设计，存储设备唯一序列码，一般等价于MAC地址，但不同场景会有不同，如MAC地址为0时，会从注册表130获取，如果注册表没打开，则读取另外的值
        public static extern int GetDeviceSN(StringBuilder ret, int len);

        [DllImport("../WrapPlugin.dll", EntryPoint = "GetDeviceMac", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = CharSet.Unicode)]	//声明是DLL调用
        public static extern int GetDeviceMac(StringBuilder ret, int len);

        [DllImport("../WrapPlugin.dll", EntryPoint = "GetAppVersion", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = CharSet.Unicode)]	//声明是DLL调用
        public static extern int GetAppVersion(StringBuilder ret, int len);

        /// <summary>
        /// bEnable crosses as a 4-byte BOOL: false becomes 0 and true becomes 1.
        /// </summary>
        [DllImport("../WrapPlugin.dll", EntryPoint = "ForbiddenTouchPad", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = CharSet.Ansi)]	//声明是DLL调用
        public static extern bool ForbiddenTouchPad(bool bEnable);
        /// <summary>
        /// Returns an unsigned 32-bit value rather than a bool, so callers compare it numerically.
        /// </summary>
        [DllImport("../WrapPlugin.dll", EntryPoint = "IsSupportForbiddenTouchPad", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = CharSet.Ansi)]	//声明是DLL调用
        public static extern uint IsSupportForbiddenTouchPad();

        /// <summary>
        /// The explicit LPStr overrides the CharSet setting. The path is converted to a
        /// null-terminated string in the current ANSI code page, not passed as UTF-16 like most
        /// neighbouring imports.
        /// </summary>
        [DllImport("../WrapPlugin.dll", EntryPoint = "IsEvritraSignature", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = CharSet.Ansi)]	//声明是DLL调用
        public static extern int IsEvritraSignature(
                [In, MarshalAs(UnmanagedType.LPStr)] string strAppPath);
        //查询WinApp数据库
        [DllImport("../plugins/WSSoftwarePlugin.dll", EntryPoint = "QueryWinApps", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = CharSet.Unicode)]	//声明是DLL调用
        public static extern int QueryWinApps([MarshalAs(UnmanagedType.LPTStr)] string TabName, [MarshalAs(UnmanagedType.LPTStr)] string KeyText, IntPtr RetFileList, ref int cc);

        //查询关键词数据库
        [DllImport("../plugins/WSSoftwarePlugin.dll", EntryPoint = "QueryAppDocs", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = CharSet.Unicode)]	//声明是DLL调用
        public static extern int QueryAppDocs([MarshalAs(UnmanagedType.LPTStr)] string TabName, [MarshalAs(UnmanagedType.LPTStr)] string KeyText, IntPtr RetFileList, ref int cc);

        //查询NTFS数据库
        [DllImport("../plugins/WSSoftwarePlugin.dll", EntryPoint = "QueryNtfs", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = CharSet.Unicode)]	//声明是DLL调用
        public static extern int QueryNtfs([MarshalAs(UnmanagedType.LPTStr)] string TabName, [MarshalAs(UnmanagedType.LPTStr)] string KeyText, IntPtr RetFileList, ref int cc);

        //获取已经安装的APP
        [DllImport("../plugins/WSSoftwarePlugin.dll", EntryPoint = "GetInstallApps", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = CharSet.Unicode)]	//声明是DLL调用
        public static extern int GetInstallApps(IntPtr RetFileList, ref int cc);

        //从数据库中删除一条文件记录
        [DllImport("../plugins/WSSoftwarePlugin.dll", EntryPoint = "DeleteFileFromDatabase", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = CharSet.Unicode)]	//声明是DLL调用
        //返回1表示成功
        public static extern int DeleteFileFromDatabase([MarshalAs(UnmanagedType.LPTStr)] string TabName, [MarshalAs(UnmanagedType.LPTStr)] string Path);



        /// <summary>
        /// RetKeywdMap is raw unmanaged memory that the caller allocates, reads and frees. ref int
        /// cc passes the caller's count in and lets the library write a count back through the same
        /// slot.
        /// </summary>
        [DllImport("../plugins/WSSoftwarePlugin.dll", EntryPoint = "QueryKeyword", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = CharSet.Unicode)]	//声明是DLL调用
        public static extern int QueryKeyword(IntPtr RetKeywdMap, ref int cc);

        /// <summary>
        /// Unlike the query calls above, this takes no result buffer. Apart from the return value,
        /// its only output channel is cc, passed by reference.
        /// </summary>
        [DllImport("../plugins/WSSoftwarePlugin.dll", EntryPoint = "QueryFileTable", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = CharSet.Unicode)]	//声明是DLL调用
        public static extern int QueryFileTable([MarshalAs(UnmanagedType.LPTStr)] string TabName, ref int cc);

        /// <summary>
        /// DbName and Param travel as wide strings because LPTStr resolves to Unicode on Windows.
        /// cc again goes in and out by reference, so it must be initialised before the call.
        /// </summary>
        [DllImport("../plugins/WSSoftwarePlugin.dll", EntryPoint = "QueryDbConfig", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = CharSet.Unicode)]	//声明是DLL调用
        public static extern int QueryDbConfig([MarshalAs(UnmanagedType.LPTStr)] string DbName, [MarshalAs(UnmanagedType.LPTStr)] string Param, ref int cc);

        //对精准度加速推荐专用的新接口
        [DllImport("../plugins/WSSoftwarePlugin.dll", EntryPoint = "GetAcceProcess", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = CharSet.Unicode)]	//声明是DLL调用
        public static extern int GetAcceProcess(StringBuilder buff, int len);

        //结束多个进程        
        [DllImport("../plugins/WSSoftwarePlugin.dll", EntryPoint = "KillAcceProcess", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = CharSet.Unicode)]	//声明是DLL调用
        public static extern int KillAcceProcess(StringBuilder buff);

        //获取已安装的软件信息
        [DllImport("../plugins/WSSoftwarePlugin.dll", EntryPoint = "GetInstallSoftwareInfo", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = CharSet.Unicode)]	//声明是DLL调用
        public static extern int GetInstallSoftwareInfo(StringBuilder buff, ref int pLen);

        //获取文件图标
        [DllImport("../plugins/WSSoftwarePlugin.dll", EntryPoint = "CreateFileIcon", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = CharSet.Unicode)]	//声明是DLL调用
        public static extern int CreateFileIcon([MarshalAs(UnmanagedType.LPTStr)] string path, StringBuilder buff, ref int pLen);

        //获取本地机型
        [DllImport("../WrapPlugin.dll", EntryPoint = "GetMachineType", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = CharSet.Unicode)]	//声明是DLL调用
        public static extern int GetMachineType(StringBuilder buff, int buff_len);

        //获取本地对应机型的全部配置
        [DllImport("../WrapPlugin.dll", EntryPoint = "GetConfig", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = CharSet.Unicode)]	//声明是DLL调用
        public static extern int GetConfig([MarshalAs(UnmanagedType.LPStr)] string model, StringBuilder buff, int buff_len);

        //获取本地对应机型对应key的配置
        [DllImport("../WrapPlugin.dll", EntryPoint = "GetConfigByKey", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = CharSet.Unicode)]	//声明是DLL调用
        public static extern int GetConfigByKey([MarshalAs(UnmanagedType.LPStr)] string model, [MarshalAs(UnmanagedType.LPStr)] string key, StringBuilder buff, int buff_len);

        //判断当前网络环境是否联通
        [DllImport("winInet.dll")]	//声明是DLL调用
        public static extern bool InternetGetConnectedState(ref int dwFlag, int dwReserved);


        /// <summary>
        /// Sets the extra directory that Windows searches for DLLs loaded after this call, and
        /// passing null restores the default search order. CharSet is not given, so the path is
        /// sent as ANSI. When the call returns false, Marshal.GetLastWin32Error gives the reason
        /// because SetLastError is on.
        /// </summary>
        [DllImport("kernel32.dll", CallingConvention = CallingConvention.Winapi, SetLastError = true)]
        public static extern bool SetDllDirectory(string lpPathName);

        /// <summary>
        /// Adds the parent of the application's base directory to the DLL search path. For example,
        /// a base directory of C:\App\bin\ becomes C:\App. The bool from SetDllDirectory is
        /// discarded, so a failed call goes unnoticed here.
        /// </summary>
        public static void SetParentDllDir()
        {
            // The trim is needed because BaseDirectory ends with a backslash.
            // GetDirectoryName("C:\App\bin\") returns C:\App\bin itself, while
            // GetDirectoryName("C:\App\bin") returns the parent, C:\App.
            SetDllDirectory(Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory.Trim(new char[] { '\\' })));
        }
        
        /// <summary>
        /// Returns the number of characters copied, excluding the null. If bufsize is too small it
        /// returns the size required including the null, and it returns 0 when no directory is set
        /// or on failure.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Winapi, SetLastError = true)]
        public static extern int GetDllDirectory(int bufsize, [Out] StringBuilder buf);

        /// <summary>
        /// Returns a module handle, or IntPtr.Zero on failure with the reason available from
        /// Marshal.GetLastWin32Error. Each successful load raises the module's reference count, and
        /// the search honours any directory set through SetDllDirectory.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Winapi, SetLastError = true)]
        public static extern IntPtr LoadLibrary(string librayName);

        [DllImport("../WrapPlugin.dll", EntryPoint = "IsWindowsNewOS", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = CharSet.Unicode)]	//声明是DLL调用
        public static extern bool IsWindowsNewOS();

        /// <summary>
        /// All four values come back through pointers to the caller's ints. C# requires them to be
        /// assigned before the call, and any value the library does not write keeps its earlier
        /// contents.
        /// </summary>
        [DllImport("../WrapPlugin.dll", EntryPoint = "GetSpeedBallAPI", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = CharSet.Ansi)]	//声明是DLL调用
        public static extern int GetSpeedBallAPI(ref int _day_showtimes, ref int _interval_time, ref int _display_time, ref int _display_percent);
        [DllImport("../WrapPlugin.dll", EntryPoint = "InitGameZone", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = CharSet.Ansi)]	//声明是DLL调用
        public static extern bool InitGameZone();
        [DllImport("../WrapPlugin.dll", EntryPoint = "UnInitGameZone", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = CharSet.Ansi)]	//声明是DLL调用
        public static extern bool UnInitGameZone();

        [DllImport("../WrapPlugin.dll", EntryPoint = "RecordScreen", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = CharSet.Ansi)]	//声明是DLL调用
        public static extern bool RecordScreen();
        [DllImport("../WrapPlugin.dll", EntryPoint = "RecordScreenSetting", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = CharSet.Ansi)]	//声明是DLL调用
        public static extern uint RecordScreenSetting();
        [DllImport("../WrapPlugin.dll", EntryPoint = "GetLedGuiType", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = CharSet.Ansi)]	//声明是DLL调用
        public static extern uint GetLedGuiType();
        /// <summary>
        /// Returns nothing, so the caller gets no signal of success or failure from this call.
        /// </summary>
        [DllImport("../WrapPlugin.dll", EntryPoint = "CLedClose", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = CharSet.Ansi)]	//声明是DLL调用
        public static extern void CLedClose(int lednum);
        /// <summary>
        /// lednum, r, g, b and ledtype are passed as plain 32-bit ints with no range check on this
        /// side, and isOffset as a 4-byte BOOL. Which values are valid is decided entirely in
        /// native code.
        /// </summary>
        [DllImport("../WrapPlugin.dll", EntryPoint = "CLedColor", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = CharSet.Ansi)]	//声明是DLL调用
        public static extern bool CLedColor(int lednum, int r, int g, int b, int ledtype, bool isOffset);
        [DllImport("../WrapPlugin.dll", EntryPoint = "CLedBlink", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = CharSet.Ansi)]	//声明是DLL调用
        public static extern bool CLedBlink(int lednum);
        [DllImport("../WrapPlugin.dll", EntryPoint = "CLedBreathe", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = CharSet.Ansi)]	//声明是DLL调用
        public static extern bool CLedBreathe(int lednum);
        [DllImport("../WrapPlugin.dll", EntryPoint = "CLedWave", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = CharSet.Ansi)]	//声明是DLL调用
        public static extern bool CLedWave();
        /// <summary>
        /// The brightness comes first and the LED number second, the reverse of CLedColor and the
        /// other LED calls. Both are ints, so swapping them compiles silently.
        /// </summary>
        [DllImport("../WrapPlugin.dll", EntryPoint = "CLedLight", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = CharSet.Ansi)]	//声明是DLL调用
        public static extern bool CLedLight(int light, int lednum);
        /// <summary>
        /// A blittable int array is pinned and passed as a pointer to its first element, so native
        /// writes land directly in the managed array. The length is not passed, so the array must
        /// already be large enough for everything the library writes.
        /// </summary>
        [DllImport("../WrapPlugin.dll", EntryPoint = "CLedGetLight", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = CharSet.Ansi)]	//声明是DLL调用
        public static extern bool CLedGetLight(int[] ledLight);
        [DllImport("../WrapPlugin.dll", EntryPoint = "CLedMix", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = CharSet.Ansi)]	//声明是DLL调用
        public static extern bool CLedMix(int lednum);
        [DllImport("../WrapPlugin.dll", EntryPoint = "CLedMusic", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = CharSet.Ansi)]	//声明是DLL调用
        public static extern bool CLedMusic();
        [DllImport("../WrapPlugin.dll", EntryPoint = "CLedTemperature", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = CharSet.Ansi)]	//声明是DLL调用
        public static extern bool CLedTemperature();
        [DllImport("../WrapPlugin.dll", EntryPoint = "CLedFrequency", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = CharSet.Ansi)]	//声明是DLL调用
        public static extern bool CLedFrequency();
        /// <summary>
        /// ledtype is an int passed unchanged, and its meaning is defined entirely by the native
        /// side.
        /// </summary>
        [DllImport("../WrapPlugin.dll", EntryPoint = "SLEDMode", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = CharSet.Ansi)]	//声明是DLL调用
        public static extern bool SLEDMode(int ledtype);

        [DllImport("../WrapPlugin.dll", EntryPoint = "LaunchGameCenter", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = CharSet.Ansi)]	//声明是DLL调用
        public static extern bool LaunchGameCenter();
        [DllImport("../WrapPlugin.dll", EntryPoint = "LaunchDolbySettings", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = CharSet.Ansi)]	//声明是DLL调用
        public static extern bool LaunchDolbySettings();
        [DllImport("../WrapPlugin.dll", EntryPoint = "InitLED", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = CharSet.Ansi)]	//声明是DLL调用
        public static extern bool InitLED();

        /// <summary>
        /// Returns an unsigned 32-bit code rather than a bool, so callers compare it numerically.
        /// </summary>
        [DllImport("../WrapPlugin.dll", EntryPoint = "GetOCSupportType", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = CharSet.Ansi)]	//声明是DLL调用
        public static extern uint GetOCSupportType();

        [DllImport("../WrapPlugin.dll", EntryPoint = "IsNeedReboot", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = CharSet.Ansi)]	//声明是DLL调用
        public static extern bool IsNeedReboot();

        /// <summary>
        /// The same caller-sized StringBuilder contract applies: len must not exceed the builder's
        /// Capacity.
        /// </summary>
        [DllImport("../WrapPlugin.dll", EntryPoint = "GetCPUVersion", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = CharSet.Unicode)]	//声明是DLL调用
        public static extern int GetCPUVersion(StringBuilder ret, int len);
        /// <summary>
        /// The result is returned as a 32-bit float, and CharSet has no effect because there are no
        /// string parameters; the same applies to the two frequency imports that follow.
        /// </summary>
        [DllImport("../WrapPlugin.dll", EntryPoint = "GetMinCPUFreq", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = CharSet.Unicode)]	//声明是DLL调用
        public static extern float GetMinCPUFreq();
        [DllImport("../WrapPlugin.dll", EntryPoint = "GetMaxCPUFreq", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = CharSet.Unicode)]	//声明是DLL调用
        public static extern float GetMaxCPUFreq();
        [DllImport("../WrapPlugin.dll", EntryPoint = "GetCurrentCPUFreq", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = CharSet.Unicode)]	//声明是DLL调用
        public static extern float GetCurrentCPUFreq();
        /// <summary>
        /// status crosses as a 4-byte BOOL, 0 or 1, and the bool result is read the same way.
        /// </summary>
        [DllImport("../WrapPlugin.dll", EntryPoint = "SetOCStatus", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = CharSet.Unicode)]	//声明是DLL调用
        public static extern bool SetOCStatus(bool status);

        [DllImport("../WrapPlugin.dll", EntryPoint = "IsDolbyInstalled", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = CharSet.Unicode)]	//声明是DLL调用
        public static extern bool IsDolbyInstalled();
        [DllImport("../WrapPlugin.dll", EntryPoint = "IsSpeakerInstalled", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = CharSet.Unicode)]	//声明是DLL调用
        public static extern bool IsSpeakerInstalled();
        [DllImport("../WrapPlugin.dll", EntryPoint = "SetGameNoDisStatus", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = CharSet.Ansi)]	//声明是DLL调用
        public static extern bool SetGameNoDisStatus(bool status);
        [DllImport("../WrapPlugin.dll", EntryPoint = "GetGameNoDisStatus", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = CharSet.Ansi)]	//声明是DLL调用
        public static extern bool GetGameNoDisStatus();
        [DllImport("../WrapPlugin.dll", EntryPoint = "IsForbiddenLED", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = CharSet.Ansi)]	//声明是DLL调用
        public static extern bool IsForbiddenLED();
        
         /// <summary>
         /// status is passed by pointer, so it carries the caller's value in and whatever the
         /// library writes back out. It should therefore be initialised before the call.
         /// </summary>
         [DllImport("../WrapPlugin.dll", EntryPoint = "GetFanCoolingStatus", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = CharSet.Ansi)]	//声明是DLL调用
        public static extern bool GetFanCoolingStatus(ref uint status);

        [DllImport("../WrapPlugin.dll", EntryPoint = "IsDrariBexPC", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = CharSet.Ansi)]	//声明是DLL调用
        public static extern bool IsDrariBexPC();
        [DllImport("../WrapPlugin.dll", EntryPoint = "IsZhengJiuZhePC", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = CharSet.Ansi)]	//声明是DLL调用
        public static extern bool IsZhengJiuZhePC();
        

        [DllImport("../WrapPlugin.dll", EntryPoint = "LaunchSmartHome", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = CharSet.Ansi)]	//声明是DLL调用
        public static extern bool LaunchSmartHome();

        [DllImport("../WrapPlugin.dll", EntryPoint = "IsGameSeting", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = CharSet.Ansi)]	//声明是DLL调用
        public static extern bool IsGameSeting();
        
        /// <summary>
        /// No length is sent with the buffer, so set the StringBuilder's Capacity before the call
        /// to hold the longest path the library may write.
        /// </summary>
        [DllImport("../WrapPlugin.dll", EntryPoint = "WP_GetSmartHomePath", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = CharSet.Unicode)]	//声明是DLL调用
        public static extern bool WP_GetSmartHomePath(StringBuilder buff);

        /// <summary>
        /// The full 64-bit unsigned result is returned unchanged, and CharSet is irrelevant because
        /// there are no parameters; WP_EvritraIdLogin below behaves the same way.
        /// </summary>
        [DllImport("../WrapPlugin.dll", EntryPoint = "WP_EvritraIdLogout", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = CharSet.Unicode)]	//声明是DLL调用
        public static extern UInt64 WP_EvritraIdLogout();

        [DllImport("../WrapPlugin.dll", EntryPoint = "WP_EvritraIdLogin", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = CharSet.Unicode)]	//声明是DLL调用
        public static extern UInt64 WP_EvritraIdLogin();
        /// <summary>
        /// Declared StdCall while the imports here are Cdecl; this must match how the native side
        /// invokes the callback. The delegate given to WP_InitlizeEvritraId has to stay alive for
        /// as long as the library may call it, so keep it in a static field rather than a local.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public delegate void LidCallBack(StringBuilder stringBuilder);

        /// <summary>
        /// Each invocation hands the callback a StringBuilder that the marshaler builds from the
        /// library's wide-character buffer. Copy the text out with ToString inside the callback
        /// rather than keeping the builder.
        /// </summary>
        [DllImport("../WrapPlugin.dll", EntryPoint = "WP_InitlizeEvritraId", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = CharSet.Unicode)]	//声明是DLL调用
        public static extern UInt64 WP_InitlizeEvritraId(LidCallBack callBack);

        #endregion
    }
}
