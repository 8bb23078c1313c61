/*
 * Holds the accelerator ball's business logic in one static class over the shared AppContext
 * singleton. Most native APIWraper calls are wrapped in try/catch, so a failure is logged and
 * turned into a fixed fallback value. Per-user settings are stored as string values under one
 * current-user registry key through SaveConfigIml and GetConfigValueIml, and GetConfigIntValueIml
 * returns -1 when a value is absent. PreInitialize starts the native, big-data, config and login
 * layers. Initializing then fills AppContext with skin, feature flags, launch count and pop-up
 * buttons, and CheckButton prunes the buttons that LoadPopButton loaded. RunCommand turns button
 * commands into process, browser or window actions, and SaveLocation and LoadLastLocation
 * round-trip the window state as compact JSON under one registry value.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.Web;

using System.Net;
using System.Net.NetworkInformation;
using System.Windows;
using System.Runtime.InteropServices;
using System.IO;
using System.Reflection;
using System.Threading;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Evritra.BigData;

using System.Security.AccessControl;
using System.Security.Principal;
using System.Windows.Media;
using SpeedBall.Common;

/// 业务相关逻辑代码
namespace SpeedBall
{
    public class EvritraBusiness
    {
        /// <summary>Values of the native GetXiangxiuPolicy; 0 (a failure) is none of them.</summary>
        public enum XiangxiuPolicyEnum
        {
            /// <summary>
            /// The explicit 1 makes Allopen 2 and NewMethod 3, so an int from GetXiangxiuPolicy can
            /// be cast straight to this enum when it is in that range.
            /// </summary>
            Allclose = 1,
            Allopen,
            NewMethod
        }

        /// <summary>
        /// Win32 INI reader used by TryGetLocalConfig. It copies the value into retVal and returns
        /// the number of characters copied, so 0 covers a missing file, section or key and also an
        /// empty value.
        /// </summary>
        [DllImport("kernel32", EntryPoint = "GetPrivateProfileString")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        public const string evritraOfficeChannel = "apps.vendor.example";
        /// 网站服务
        public const string URL_Calender = "http://ad.yandui.com/index.html";
        /// <summary>
        /// RunCommand compares cmd_webext parameters with this exact string, trailing '?' included.
        /// AppendWebParam would add parameters right after that '?' with no extra separator.
        /// </summary>
        public const string URL_xiangxiu = "https://show.vendor.example/PCManager/smatrAid.html?"; //浮标Logo URL
        public const string URL_Weather = "https://xw.tianqi.qq.com/";
        /// <summary>
        /// Initializing sets InsertIcon when the stored IconVersion is below this value. For
        /// example, a stored 49 or an absent value (read as -1) gives true, and a stored 50 or
        /// higher gives false.
        /// </summary>
        public const int iconVersion = 50;
        private const int INTERNET_CONNECTION_MODEM = 1;
        private const int INTERNET_CONNECTION_LAN = 2;

        /// <summary>
        /// Both a native -1 and any exception fall back to 6. Every other value, including 0 or
        /// other negatives, is returned unchanged.
        /// </summary>
        internal static int GetHotWordTimeInterval()
        {
            try
            {
                int interval = APIWraper.GetHotwordUpdateInterval();
                if (interval == -1)
                {
                    return 6;
                }
                return interval;
            }
            catch (System.Exception ex)
            {
                LogHelper.WriteLog("Call GetHotwordUpdateInterval() Error. " + ex.Message);
                return 6;
            }
        }

        /// <summary>
        /// Maps a native -1 and any exception to 0. OpenUrlWithBrowser casts the result to
        /// EmBroswerPolicy, and a value that matches none of its three cases opens no browser at
        /// all.
        /// </summary>
        internal static int GetBrowserPolicy()
        {
            try
            {
                int mode = APIWraper.GetBrowserPolicy();
                if (mode == -1)
                {
                    return 0;
                }
                return mode;
            }
            catch (System.Exception ex)
            {
                LogHelper.WriteLog("Call GetBrowserPolicy() Error. " + ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// Maps a native -1 and any exception to 0. Other native values, including ones above
        /// NewMethod, pass through unchanged.
        /// </summary>
        internal static int GetXiangxiuPolicy()
        {
            try
            {
                int mode = APIWraper.GetXiangxiuPolicy();
                if (mode == -1)
                {
                    return 0;
                }
                return mode;
            }
            catch (System.Exception ex)
            {
                LogHelper.WriteLog("Call GetXiangxiuPolicy() Error. " + ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// Adds an outer catch around HotWordIsAvailable, whose channel lookup and first log call
        /// sit outside that method's own try. Any failure that reaches this catch turns hot words
        /// off.
        /// </summary>
        internal static bool GetUseHotWord()
        {
            try
            {
                return HotWordIsAvailable();

            }

            catch (System.Exception ex)
            {
                LogHelper.WriteLog("Call GetUseHotWord() Error. " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// The steps run in a fixed order, each followed by a debug log, so the last log line shows
        /// how far startup got. SpecifyIEVersion catches its own errors. The later calls have no
        /// try here, so an exception from any of them propagates to the caller and skips the steps
        /// after it.
        /// </summary>
        internal static void PreInitialize()
        {
            SpecifyIEVersion();
            LogHelper.Debug("SpecifyIEVersion over ");
            APIWraper.Initialize("SpeedBall");
            LogHelper.Debug("APIWraper.Initialize over ");
            BigDataMethod.Init();
            LogHelper.Debug(" BigDataMethod.Init() over ");
            ConfigFacade.GetInstance().Initialize();
            LogHelper.Debug(" ConfigFacade.Initialize() over ");
            LoginManager.GetInstance().Initialize();

        }

        /// <summary>
        /// The message stays suppressed only while the stored text parses as a date and lies in the
        /// future. An absent value, unparsable text or a past time all let the message show. For
        /// example, a time saved by MessageDisturbDay for one day ahead blocks the message until
        /// that moment passes.
        /// </summary>
        internal static bool MessageIsVailable(EmMessage messageType)
        {
            string nodis = GetConfigValueIml(MessageGetRegKey(messageType));
            if (string.IsNullOrEmpty(nodis))
            {
                return true;
            }
            DateTime dt;
            if (DateTime.TryParse(nodis, out dt) && dt > DateTime.Now)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Stores the moment as text in a fixed year-month-day layout, which MessageIsVailable
        /// reads back with DateTime.TryParse. Saving a time that has already passed lets the
        /// message show again.
        /// </summary>
        internal static void MessageDisturbDay(EmMessage messageType, DateTime dateTime)
        {
            string val = dateTime.ToString("yyyy-MM-dd HH:mm:ss");
            SaveConfigIml(MessageGetRegKey(messageType), val);
        }

        /// 初始化
        public static void Initializing()
        {
            // Every result below lands on the AppContext singleton. CheckButton, SaveLocation and
            // LoadLastLocation read it later, so these flags must be set before those run.
            AppContext ctx = AppContext.GetInstance();

            ctx.MachineType = CommonHelper.GetMachineType();
            EmSkin useskin = EmSkin.Cloud;
            ctx.IsDrariBex = IsDrariBexPC();
            ctx.IsRescuer = IsRescuer();
            // An explicitly saved skin always wins over hardware detection. Only an absent or
            // unrecognised value lets the DrariBex check and then the Rescuer check decide, with
            // Cloud as the fallback. For example, a saved 'default' on a DrariBex machine still
            // gives Normal, while an empty value on that machine gives DrariBex. The strings match
            // those written by SkinSave.
            string skin = EvritraBusiness.GetConfigValueIml("skin");
            if (skin == "draribex")
            {
                useskin = EmSkin.DrariBex;
            }
            else if (skin == "rescuer")
            {
                useskin = EmSkin.Rescuer;
            }
            else if (skin == "cloud")
            {
                useskin = EmSkin.Cloud;
            }
            else if (skin == "default")
            {
                useskin = EmSkin.Normal;
            }
            else if (ctx.IsDrariBex)
            {
                useskin = EmSkin.DrariBex;
            }
            else if (ctx.IsRescuer)
            {
                useskin = EmSkin.Rescuer;
            }
            ctx.CurrentSkin = useskin;
            ctx.InnerState = EmInnerState.Normal;
            ctx.UseHotWord = true;


            ctx.IsSupportGameSetting = IsGameSeting();
            ctx.UseIndependSearch = UseSearchPanel();
            ctx.UseOfficeReminder = UseOfficeReminder();
            ctx.UseLongtimeReminder = UseLongtimeReminder();
            ctx.IsWidgetDefaultMode = IsWidgetDefaultMode();

            if (ctx.UseIndependSearch)
            {
                ctx.IsBallShowSearch = false;
            }
            else
            {
                ctx.IsBallShowSearch = false;
            }

            // GetOfficeReminderActiveMode clamps to 0 or 1 and returns 1 when nothing is stored.
            // The reminder is therefore shown unless a 0 was saved.
            ctx.ShowOfficeReminder = GetOfficeReminderActiveMode() >= 1;

            // If the native channel check throws, the flag becomes true rather than false.
            try
            {
                ctx.IsShowXiangxiuPlanA = APIWraper.IsEvritraAppsChannel();
            }
            catch (Exception ex)
            {
                ctx.IsShowXiangxiuPlanA = true;
                LogHelper.WriteLog("IsEvritraAppsChannel Dll Error : " + ex.Message);
            }

            ctx.IsShowWebView = true;

            ctx.IsUsingXiangxiu = GetUsingXiangXiu();
            // Both models count as 1 when nothing is stored, so a fresh install starts top-most
            // and in tie mode. Only a stored value other than 1 turns either of them off.
            ctx.IsBallTopMost = GetTopMostModel() == 1;
            ctx.IsBallTieMode = GetTieModel() == 1;
            // The count is incremented and written back on every start. An absent value reads as
            // 0, so the first launch stores 1 and the next stores 2.
            ctx.LaunchCount = GetAppLaunchCount() + 1;
            SaveAppLaunchCount(ctx.LaunchCount);
            ctx.InsertIcon = GetIconVersion() < iconVersion;
            ctx.IsSupportLVA = false;

            // LoadPopButton has to run before CheckButton, because CheckButton only removes
            // entries from the list that LoadPopButton fills. CheckButton also reads
            // IsSupportGameSetting and IsSupportLVA, which are assigned above.
            LoadPopButton();

            CheckButton();

        }

        /// <summary>
        /// Two message types have fixed value names. Every other type uses its enum name after the
        /// prefix, so a member named X maps to 'nodistrub_X'. Changing any of these strings would
        /// orphan suppressions already stored under the old names.
        /// </summary>
        internal static string MessageGetRegKey(EmMessage  messageType)
        {
            string nodisturb = string.Empty;
            switch (messageType)
            {
                case EmMessage.OfficeFind:
                    nodisturb = "nodisturb_off";
                    break;
                case EmMessage.LongTimeWork:
                    nodisturb = "nodisturb_work";
                    break;
                default:
                    nodisturb = "nodistrub_" + messageType.ToString();
                    break;
            }
            return nodisturb;
        }


        /// <summary>
        /// Returns false when CommonHelper.MatchString matches the app's channel against the
        /// hidechnl entry of the SpeedBall config section, and true otherwise.
        /// </summary>
        internal static bool GetFirstShow()
        {
            bool isfirst = true;
            //只发行国内版，屏蔽国际版显示
            if (CommonHelper.MatchString(CommonHelper.GetConfigByKey("SpeedBall", "hidechnl"), GetAppChannel()))
            {
                isfirst = false;
            }
            return isfirst;

        }
        /// <summary>
        /// Reports the version of the executing managed assembly. This is separate from the native
        /// manager version that GetPCMVersion returns.
        /// </summary>
        internal static string GetBallVersion()
        {
            return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }


        /// <summary>
        /// Reads the given key from the [setting] section of app.ini in the application's base
        /// directory. The ref value is overwritten only on success, so callers keep their default
        /// otherwise. Values longer than 254 characters are cut, because the 255-slot buffer also
        /// holds the terminator.
        /// </summary>
        internal static bool TryGetLocalConfig(string Key, ref string testloadUrl)
        {
            string path = AppDomain.CurrentDomain.BaseDirectory + @"\app.ini";
            if (File.Exists(path))
            {
                StringBuilder temp = new StringBuilder(255);
                if (GetPrivateProfileString("setting", Key, "", temp, 255, path) > 0)
                {
                    testloadUrl = temp.ToString();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Diagonal gradient from the top-left to the bottom-right in blue tones, for the low
        /// level. These brushes are static and shared, so a change to their stops shows everywhere
        /// they are used.
        /// </summary>
        internal static System.Windows.Media.Brush brsh_low = new LinearGradientBrush()
        {
            StartPoint = new System.Windows.Point(0, 0),
            EndPoint = new System.Windows.Point(1, 1),
            GradientStops = new GradientStopCollection()
            {
                new GradientStop(){
                    Color = Color.FromArgb(255, 92,134, 255),
                     Offset=0,
                },
               new GradientStop(){
                    Color = Color.FromArgb(255, 89, 221, 255),
                     Offset=1,
               }
            }
        };

        /// <summary>
        /// The same diagonal shape as brsh_low, running from light orange to deep orange for the
        /// middle level.
        /// </summary>
        internal static System.Windows.Media.Brush brsh_middle = new LinearGradientBrush()
        {
            StartPoint = new System.Windows.Point(0, 0),
            EndPoint = new System.Windows.Point(1, 1),
            GradientStops = new GradientStopCollection()
            {
                new GradientStop(){
                    Color = Color.FromArgb(255, 255, 193, 99),
                     Offset=0

                },
               new GradientStop(){
                    Color = Color.FromArgb(255,249, 118, 34),
                     Offset=1,
               }
            }
        };

        /// <summary>
        /// The same diagonal shape, running from orange to red for the high level.
        /// </summary>
        internal static System.Windows.Media.Brush brsh_high = new LinearGradientBrush()
        {
            StartPoint = new System.Windows.Point(0, 0),
            EndPoint = new System.Windows.Point(1, 1),
            GradientStops = new GradientStopCollection()
            {
                new GradientStop(){
                    Color = Color.FromArgb(255,255, 117, 29),
                     Offset=0,
                },
               new GradientStop(){
                    Color = Color.FromArgb(255, 241, 55, 55),
                     Offset=1,
               }
            }
        };

        /// <summary>
        /// Every UI pattern other than Common is reported as 'widget'.
        /// </summary>
        internal static string BigDataGetMode()
        {
            if (AppContext.GetInstance().UIPattern == EmUIPattern.Common) return "common";
            return "widget";
        }



        /// <summary>
        /// Reads the EvritraGame value under the App Paths key through Utility.Get64BitRegistryKey,
        /// and returns true only if that path names an existing file. When it returns false, the
        /// out path may still hold a non-empty string that points to no file.
        /// </summary>
        static bool ExistGameCenter(out string gameCenterPath)
        {
            gameCenterPath = "";
            try
            {
                string HKEY_LOCAL_MACHINE = @"HKEY_LOCAL_MACHINE";
                string SubKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\EvritraGame";
                string keyName = "EvritraGame";

                gameCenterPath = Utility.Get64BitRegistryKey(HKEY_LOCAL_MACHINE, SubKey, keyName);
                if (!string.IsNullOrEmpty(gameCenterPath))
                {
                    if (File.Exists(gameCenterPath))
                    {
                        return true;
                    }
                }
                return false;
            }
            catch (System.Exception ex)
            {
                LogHelper.WriteLog("ExistGameCenter" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// True when the voice registry lookup yields a non-empty full path. The type string from
        /// the out parameter is not used here.
        /// </summary>
        internal static bool IsSupportTranslate()
        {
            string voiceType;
            return GetVoiceTransFullPath(out voiceType).Length > 0;
        }
        internal static bool IsSupportDictation()
        {
            string voiceType;
            return GetVoiceDictationFullPath(out voiceType).Length > 0;
        }



        /// <summary>
        /// The native call fills a 255-character buffer and returns 0 on success. Any other code,
        /// or an exception, yields an empty string. The stack trace is captured before the call, so
        /// a logged failure shows where GetAppChannel was called from.
        /// </summary>
        public static string GetAppChannel()
        {
            string result = "";
            StackTrace ss = new StackTrace(true);
            try
            {
                StringBuilder value = new StringBuilder(255);
                if (APIWraper.GetAppChannel(value, value.Capacity) == 0)
                {
                    result = value.ToString();
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex.ToString(), ss);
            }

            return result;
        }
        /// <summary>
        /// Uses the same buffer-and-return-code pattern as GetAppChannel and returns the native
        /// application version or an empty string. GetPublicWebParam sends it as the version
        /// parameter.
        /// </summary>
        public static string GetPCMVersion()
        {
            string result = "";
            StackTrace ss = new StackTrace(true);
            try
            {
                StringBuilder value = new StringBuilder(255);
                if (APIWraper.GetAppVersion(value, value.Capacity) == 0)
                {
                    result = value.ToString();
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex.ToString(), ss);
            }

            return result;
        }


        /// <summary>
        /// Returns the native install directory, or an empty string on failure. OpenPCM, cmd_clean
        /// and cmd_deep append the executable name with no separator, so they depend on this value
        /// ending in one.
        /// </summary>
        public static string GetInstallPath()
        {
            StackTrace ss = new StackTrace(true);
            try
            {
                StringBuilder value = new StringBuilder(255);
                if (APIWraper.GetInstallPath(value, value.Capacity) == 0)
                {
                    return value.ToString();
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex.ToString(), ss);
            }

            return "";
        }

        static int count = 0;
        /// <summary>
        /// Returns 1 when the native call throws. A successful value is logged before it is
        /// returned.
        /// </summary>
        public static uint GetOCSupportType()
        {
            count++;
            uint r = 1;
            try
            {
                r = APIWraper.GetOCSupportType();
                LogHelper.WriteLog(" GetOCSupportType() : " + r, null);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex.Message, null);
            }
            return r;
        }
        /// <summary>
        /// Logs and returns the native answer. An exception is logged and reported as false.
        /// </summary>
        public static bool IsNeedReboot()
        {
            try
            {
                bool r = APIWraper.IsNeedReboot();
                LogHelper.WriteLog("IsNeedReboot : " + r, null);
                return r;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex.Message, null);
            }
            return false;
        }

        /// <summary>
        /// Logs and returns the native answer, and turns an exception into false.
        /// </summary>
        public static bool IsSpeakerInstalled()
        {
            try
            {
                bool r = APIWraper.IsSpeakerInstalled();
                LogHelper.WriteLog("IsSpeakerInstalled : " + r, null);
                return r;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex.Message, null);
            }
            return false;
        }

        /// <summary>
        /// Writes every setting as a string value under one current-user key, the same key
        /// GetConfigValueIml reads. Integers are stored as their ToString text and parsed back by
        /// GetConfigIntValueIml. The method returns true on success and logs each key with its
        /// value.
        /// </summary>
        public static bool SaveConfigIml(string Key, string Value)
        {
            try
            {
                RegistryKey currentUser = Registry.CurrentUser;
                const string fk = @"SOFTWARE\Evritra\PcManager\AccelBall\";
                // The key is opened for write with full control and created only if absent; a
                // failed write returns false.
                RegistryKey rkHive = currentUser.OpenSubKey(fk, RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.FullControl);
                if (rkHive == null)
                {
                    rkHive = currentUser.CreateSubKey(fk, RegistryKeyPermissionCheck.ReadWriteSubTree);
                }

                rkHive.SetValue(Key, Value);
                rkHive.Close();
                LogHelper.WriteLog("SaveConfigIml From Registry Key :" + Key + "  Value : " + Value, null);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex.ToString(), null);
                return false;
            }
            return true;
        }

        internal static void GameSettingPreStart()
        {
        }

        /// <summary>
        /// Starts the PC manager with the --gamesetting argument through OpenPCM, which returns
        /// false without any other signal when the executable is missing.
        /// </summary>
        internal static void GameSettingStart()
        {

            LogHelper.WriteLog("run Gamesetting  " + AppContext.GetInstance().IsSupportGameSetting);

            var setting = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GameSetting.exe");
            OpenPCM("--gamesetting");
            LogHelper.Info("GameSettingPre not exist open pcm gamesetting " + setting);

            return;
        }

        /// <summary>
        /// The order matters. The game setting helper is stopped and the position is saved while
        /// MainWindow still exists, because SaveLocation reads its Left and Top. The application is
        /// shut down here only when GCloseWebWnd returns false.
        /// </summary>
        internal static void ApplicationQuit()
        {
            LogHelper.WriteLog("ApplicationQuit GameSettingOver");
            GameSettingOver();
            SaveLocation();
            MainWindow.GetInstance().OnClose();
            if (!SpeedBall.Controls.CefWindow.GCloseWebWnd())
                Application.Current.Shutdown();

        }

        /// <summary>
        /// Shuts the application down directly, without saving the location or stopping the game
        /// setting helper as ApplicationQuit does.
        /// </summary>
        internal static void SearchPanelQuit()
        {
            LogHelper.WriteLog("SearchPanelQuit ");
            System.Windows.Application.Current.Shutdown();
        }

        /// <summary>
        /// Does nothing unless game setting support was detected at startup. Otherwise it kills the
        /// first process named GameSetting, if there is one, and then starts the native game zone
        /// teardown on a background thread. Errors are logged and swallowed.
        /// </summary>
        internal static void GameSettingOver()
        {
            try
            {
                if (!AppContext.GetInstance().IsSupportGameSetting)
                {
                    return;
                }

                LogHelper.WriteLog("GameSettingOver 2: ");
                var processes = Process.GetProcessesByName("GameSetting");
                LogHelper.WriteLog("Process cnt : " + processes.Length);
                if (processes.Length >= 1)
                {
                    LogHelper.WriteLog("kill :GameSetting ");
                    // Only the first process with that name is killed. Any further instances with
                    // the same name keep running.
                    processes[0].Kill();
                }

                //为了解决GameZone因为沙拉进程没退出导致一起的问题，
                //目前主动退出下GameZone
                GameSetting_UnInitGameZone();
                LogHelper.WriteLog("GameSettingOver end");
            }catch(Exception ex)
            {
                LogHelper.WriteLog(ex.Message, null);
            }
        }


        /// <summary>
        /// The native teardown runs on its own thread, so quitting does not wait for it. Because
        /// the thread is a background thread, it ends with the process if it is still running at
        /// exit.
        /// </summary>
        static void GameSetting_UnInitGameZone()
        {
            Thread game_thread = new Thread(() =>
            {
                try
                {
                    bool r = APIWraper.UnInitGameZone();
                    LogHelper.WriteLog("UnInitGameZone : " + r, null);
                }
                catch (Exception ex)
                {
                    LogHelper.WriteLog(ex.ToString(), null);
                }
            });
            game_thread.IsBackground = true;
            game_thread.Start();
        }


        /// <summary>
        /// Returns the stored value's text, or an empty string when the key or value is missing or
        /// reading fails. Callers therefore cannot tell a stored empty string from an absent one.
        /// </summary>
        public static string GetConfigValueIml(string Key)
        {
            try
            {
                const string fk = @"SOFTWARE\Evritra\PCmanager\AccelBall\";
                using RegistryKey rkHive = Registry.CurrentUser.OpenSubKey(fk, true);

                if (rkHive != null)
                {
                    object regValue = rkHive.GetValue(Key); //获取配置文件的键值
                    if (regValue != null)
                    {
                        return regValue.ToString();
                    }
                }
                return "";
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex.ToString(), null);
                return "";
            }
        }

        /// <summary>
        /// Returns the native device MAC, or an empty string on failure. GetPublicWebParam sends it
        /// as the mac parameter.
        /// </summary>
        internal static string GetMac()
        {
            StackTrace ss = new StackTrace(true);
            try
            {
                StringBuilder value = new StringBuilder(255);
                if (APIWraper.GetDeviceMac(value, value.Capacity) == 0)
                {
                    return value.ToString();
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex.ToString(), ss);
            }
            return "";
        }

        /// <summary>
        /// Returns the native device serial, or an empty string on failure. It becomes the sn web
        /// parameter.
        /// </summary>
        internal static string GetSN()
        {
            StackTrace ss = new StackTrace(true);
            try
            {
                StringBuilder value = new StringBuilder(255);
                if (APIWraper.GetDeviceSN(value, value.Capacity) == 0)
                {
                    return value.ToString();
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex.ToString(), ss);
            }
            return "";
        }
        /// <summary>
        /// Returns the native value sent as the ssn web parameter, or an empty string on failure.
        /// </summary>
        internal static string GetLUDPMacAddress()
        {
            StackTrace ss = new StackTrace(true);
            try
            {
                StringBuilder value = new StringBuilder(255);
                if (APIWraper.GetLUDPMacAddress(value, value.Capacity) == 0)
                {
                    return value.ToString();
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex.ToString(), ss);
            }
            return "";
        }

        /// <summary>
        /// 命令处理器
        /// Command Map
        ///     加速球主视图
        ///         视图/皮肤：cmd_skin
        ///         视图/语音听写：cmd_voicedict
        ///         视图/语音翻译：cmd_voicetrans
        ///         视图/游戏大厅：cmd_gamecenter
        ///         视图/蓝光影视：cmd_video
        ///         启动/清理垃圾：cmd_clean
        ///         启动/深度加速：cmd_deep
        ///         启动/游戏参数：cmd_gamesetting
        ///         播放器/网址：     cmd_web
        ///         播放器/本地文件： cmd_file
        ///         应用程序：       cmd_app
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="param"></param>
        internal static void RunCommand(string cmd, string param)
        {
            // Each command is logged together with its parameter before it is dispatched.
            LogHelper.WriteLog("RunCommand " + cmd + " " + param, null);
            switch (cmd)
            {
                case "cmd_skin":
                    WndHelper.ShowWindow<WSkinMng>();
                    break;
                // When a voice module is registered, it starts with the registry type value as its
                // argument. Otherwise control jumps to the empty cmd_lva case, so the request is
                // dropped without notice.
                case "cmd_voicedict":
                    string voiceType;
                    string voicePath = GetVoiceDictationFullPath(out voiceType);
                    if (voicePath.Length > 0)
                    {
                        Process.Start(voicePath, voiceType);
                        break;
                    }
                    else
                    {
                        goto case "cmd_lva";
                    }
                // Works like cmd_voicedict, but looks up the translation module.
                case "cmd_voicetrans":
                    string transType;
                    string transPath = GetVoiceTransFullPath(out transType);
                    if (transPath.Length > 0)
                    {
                        Process.Start(transPath, transType);
                        break;
                    }
                    else
                    {
                        goto case "cmd_lva";
                    }
                case "cmd_gamesetting":
                    GameSettingStart();
                    break;
                // Starts the installed video player with the command parameter. If no player is
                // found, the app store is opened on the player's store page instead. Launch errors
                // are only logged.
                case "cmd_video":
                    try
                    {
                        string path = EvritraBusiness.AppVideo_InstallPath();
                        if (File.Exists(path))
                        {
                            Process.Start(path, param);
                        }
                        else
                        {
                            string appPath = GetInstallPath() + "\\EvritraAppStore.exe";
                            string Arguments = " -c pcmgame -l \"https://natapps.vendor.example/#/app/L80049/detail?channel=pcmgr&module=accelball\"";
                            Process.Start(appPath, Arguments);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        LogHelper.WriteLog(ex.Message);
                    }
                    // C# forbids falling from one case into the next, so several cases end with
                    // goto case cmd_lva, which only breaks.
                    goto case "cmd_lva";
                // Starts the PC manager with the cleanup argument. It only logs when the
                // executable is missing, and a failing Process.Start is not caught here.
                case "cmd_clean":
                    string cmdPath = EvritraBusiness.GetInstallPath();
                    cmdPath += @"EvritraPcManager.exe";
                    if (File.Exists(cmdPath))
                    {
                        Process.Start(cmdPath, "cleanup");
                        LogHelper.WriteLog("cmd_clean: " + cmdPath + " cleanup");
                    }
                    else
                    {
                        LogHelper.WriteLog("cmd_clean:no file");
                    }
                    break;
                // Same pattern as cmd_clean, but with the runtimeacc argument.
                case "cmd_deep":
                    string deepPath = EvritraBusiness.GetInstallPath();
                    deepPath += @"EvritraPcManager.exe";
                    if (File.Exists(deepPath))
                    {
                        Process.Start(deepPath, "runtimeacc");
                        LogHelper.WriteLog("cmd_deep: " + deepPath + " runtimeacc");
                    }
                    else
                    {
                        LogHelper.WriteLog("cmd_deep:no file.EvritraPcManager.exe Not Exist.");
                    }
                    break;
                // Starts the registered game center with the parameter. If it is not installed,
                // the app store is opened on its store page instead.
                case "cmd_gamecenter":
                    //游戏大厅 key：EvritraGame
                    try
                    {
                        string path;
                        if (false != ExistGameCenter(out path))
                        {
                            Process.Start(path, param);
                        }
                        else
                        {
                            string appPath = GetInstallPath() + "\\EvritraAppStore.exe";
                            string Arguments = " -c pcmgame -l \"https://natapps.vendor.example/#/app/L80020/detail?channel=pcmgr&module=accelball\"";
                            Process.Start(appPath, Arguments);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        LogHelper.WriteLog(ex.Message);
                    }
                    goto case "cmd_lva";
                case "cmd_web":
                    OpenUrlWithBrowser(param);
                    break;
                // Handles only the three known URLs, which must match exactly, each through its
                // own UCWebBrowser navigation. Any other parameter does nothing.
                case "cmd_webext":

                    if (param == EvritraBusiness.URL_xiangxiu)
                    {
                        SpeedBall.Controls.UCWebBrowser.NavDefaultUrl(); //在内部打开向休浏览器


                    }
                    else if (param == EvritraBusiness.URL_Calender)
                    {
                        SpeedBall.Controls.UCWebBrowser.NavUrl_Calender();
                    }
                    else if (param == EvritraBusiness.URL_Weather)
                    {
                        SpeedBall.Controls.UCWebBrowser.NavUrl_Weather();
                    }




                    break;
                // Passes param straight to Process.Start. A failure is logged and then dropped.
                case "cmd_app":
                    try
                    {

                        Process.Start(param);
                    }
                    catch (System.Exception ex)
                    {
                        LogHelper.WriteLog(ex.Message);
                    }
                    goto case "cmd_lva";
                case "cmd_file":
                    try
                    {
                        Process.Start(param);
                    }
                    catch (System.Exception ex)
                    {
                        LogHelper.WriteLog(ex.Message);
                    }
                    goto case "cmd_lva";
                case "cmd_pcmsetting":
                    OpenPCM("settings");
                    break;
                // An unknown command that starts with http, which also covers https, is started as
                // a URL. One that ends with .exe is started as an executable with param as its
                // arguments. Anything else does nothing.
                default:

                    try
                    {

                        if (cmd.StartsWith("http"))
                        {
                            Process.Start(cmd);
                        }
                        else if (cmd.EndsWith(".exe"))
                        {
                            Process.Start(cmd, param);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        LogHelper.WriteLog(ex.Message);
                    }
                    goto case "cmd_lva";
                case "cmd_lva":
                    break;
            }
        }

        /// <summary>
        /// Hands the URL to Process.Start and only logs a failure, so callers cannot detect it.
        /// </summary>
        static void OpenUrlWithDefaultBrowser(string param)
        {
            try
            {
                Process.Start(param);
                LogHelper.WriteLog("Open with Default Browser :" + param);
            }
            catch (System.Exception ex)
            {
                LogHelper.WriteLog(ex.Message);
            }
        }

        /// <summary>
        /// Asks the native wrapper for the browser's path. Returns false when no browser is
        /// reported, when the native call throws, or when the launch throws, and OpenUrlWithBrowser
        /// then falls back to the default browser.
        /// </summary>
        static bool OpenUrlWithEvritraBrowser(string param)
        {
            var browserPath = new StringBuilder(255);
            bool hasLenBrowser = false;
            try
            {
                hasLenBrowser = APIWraper.WP_GetSmartHomePath(browserPath);
                LogHelper.WriteLog(string.Format("联想浏览器存在吗？{0}", hasLenBrowser));
            }
            catch (Exception ex)
            {
                hasLenBrowser = false;
                LogHelper.WriteLog(ex.Message);
            }
            if (hasLenBrowser)
            {
                try
                {
                    // The URL is quoted after "--url=", so a URL containing spaces stays one
                    // argument.
                    string urlParam = "--url=\"" + param + "\"";
                    // Tells the browser that the request comes from the search panel.
                    string fromParam = "--from=searchpanel";
                    param = urlParam + " " + fromParam;
                    Process.Start(browserPath.ToString(), param);
                    LogHelper.WriteLog("Open with Evritra Browser: " + param);
                }
                catch (System.Exception ex)
                {
                    LogHelper.WriteLog(ex.Message);
                    return false;
                }
                return true;

            }

            return false;
        }

        /// <summary>
        /// Launches the Edge app through its shell AppsFolder moniker with the URL as its argument.
        /// A failure is written to the console rather than the log and returns false.
        /// </summary>
        static bool OpenUrlWithEdgeBrowser(string param)
        {
            try
            {
                LogHelper.WriteLog("Open with edgeBrowser: " + param);
                Process.Start("shell:Appsfolder\\Microsoft.MicrosoftEdge_8wekyb3d8bbwe!MicrosoftEdge", " " + param);//要启动的应用程序的文件名(调用Win10自带edge浏览器)

            }
            catch (Exception ex)
            {
                Console.WriteLine("Could not launch Edge: " + ex.Message);
                return false;
            }
            return true;

        }

        /// <summary>
        /// The policy is read from the native wrapper at each call. The EvritraBrowser and
        /// EdgeBrowser paths fall back to the default browser when they fail. The Default case has
        /// no further fallback.
        /// </summary>
        public static void OpenUrlWithBrowser(string param)
        {
            switch ((EmBroswerPolicy)EvritraBusiness.GetBrowserPolicy())
            {
                //当策略配置：默认使用默认浏览器
                case EmBroswerPolicy.Default:
                    OpenUrlWithDefaultBrowser(param);
                    break;
                //当策略配置：默认使用浏览器
                case EmBroswerPolicy.EvritraBrowser:
                    bool r = OpenUrlWithEvritraBrowser(param);
                    if (!r)
                    {
                        LogHelper.WriteLog("Evritra Browser Error.Try to Open " + param + " with Default Browser.");
                        OpenUrlWithDefaultBrowser(param);
                    }


                    break;
                case EmBroswerPolicy.EdgeBrowser:
                    r = OpenUrlWithEdgeBrowser(param);
                    if (!r)
                    {
                        LogHelper.WriteLog("Edge Browser Error.Try to Open " + param + " with Default Browser.");
                        OpenUrlWithDefaultBrowser(param);
                    }
                    break;
            }


        }

        /// 保存配置
        public static bool SaveBossButtonAbility(int value)
        {
            // Stored as decimal text. GetSaveBossButton reads it back and returns 1 when nothing
            // is stored.
            return SaveConfigIml("BossAbility", value.ToString());
        }

        /// <summary>
        /// Any negative value, including the -1 for an absent value, becomes 1. Unparsable text
        /// reads as 0 and is returned as 0.
        /// </summary>
        public static int GetSaveBossButton()
        {
            int result = GetConfigIntValueIml("BossAbility");
            if (result < 0)
            {
                result = 1;
            }
            return result;
        }

        public static bool SaveBossButtonValue(String value)
        {
            return SaveConfigIml("BossValue", value);
        }

        /// <summary>
        /// Reports only whether a non-empty boss value is stored. The value itself is never
        /// returned.
        /// </summary>
        public static bool GetSaveBossButtonValue()
        {
            if (String.IsNullOrEmpty(GetConfigValueIml("BossValue")))
            {
                return false;
            }

            return true;
        }

        public static bool SaveTopMostModel(int model)
        {
            return SaveConfigIml("TopMostModel", model.ToString());
        }

        /// <summary>
        /// An absent or negative value becomes 1, so top-most is the default.
        /// </summary>
        public static int GetTopMostModel()
        {
            int result = GetConfigIntValueIml("TopMostModel");
            if (result < 0)
            {
                result = 1;
            }
            return result;
        }


        /// <summary>
        /// Returns the saved 1 or 0, or -1 when nothing has been saved. SaveUsingXiangXiuMode
        /// writes only 0 or 1.
        /// </summary>
        public static int GetUsingXiangXiu()
        {
            return GetConfigIntValueIml("UsingXiangxiu_Version2");
        }
        public static bool SaveUsingXiangXiuMode(bool use)
        {
            int r = use ? 1 : 0;
            return SaveConfigIml("UsingXiangxiu_Version2", r.ToString());
        }


        /// <summary>
        /// Returns -1 when nothing is stored, which is below iconVersion and so makes Initializing
        /// set InsertIcon.
        /// </summary>
        public static int GetIconVersion()
        {
            return GetConfigIntValueIml("IconVersion");
        }
        public static bool SaveIconVersion(int value)
        {
            return SaveConfigIml("IconVersion", value.ToString());
        }

        /// <summary>
        /// An absent or negative value maps to 0, which is the off setting written by
        /// SaveUsingSearchModel.
        /// </summary>
        public static int GetBallUsingSearchModel()
        {
            int result = GetConfigIntValueIml("UsingSearch2");
            if (result < 0)
            {
                result = 0;
            }
            return result;
        }
        public static bool SaveUsingSearchModel(bool use)
        {
            int r = use ? 1 : 0;
            return SaveConfigIml("UsingSearch2", r.ToString());
        }

        /// <summary>
        /// Clamps the stored number to 0 or 1. An absent or negative value gives 1, and any value
        /// of 1 or more gives 1. Only a stored 0, or unparsable text that parses as 0, gives 0.
        /// </summary>
        public static int GetOfficeReminderActiveMode()
        {
            int result = GetConfigIntValueIml("UsingReminder");
            if (result < 0)
            {
                result = 1;
            }
            if (result >= 1) result = 1;
            return result;

        }
        public static bool SetOfficeReminderActiveMode(bool use)
        {
            int r = use ? 1 : 0;
            return SaveConfigIml("UsingReminder", r.ToString());
        }

        public static bool SaveAppLaunchCount(int count)
        {
            return SaveConfigIml("LaunchCount", count.ToString());
        }

        /// <summary>
        /// Only -1, meaning absent, is mapped to 0. Other negative values are returned unchanged.
        /// </summary>
        public static int GetAppLaunchCount()
        {
            int r = GetConfigIntValueIml("LaunchCount");
            if (r == -1)
            {
                r = 0;
            }
            return r;
        }
        /// <summary>
        /// True only after Mentors2SetShow has stored '1'. Any other stored number, or none at all,
        /// reads as not shown.
        /// </summary>
        public static bool Mentors2HasShow()
        {
            return GetConfigIntValueIml("mentor2") == 1;
        }
        public static void Mentors2SetShow()
        {
            SaveConfigIml("mentor2", "1");
        }

        public static bool SaveTieModel(int model)
        {
            return SaveConfigIml("TieModel", model.ToString());
        }

        /// <summary>
        /// Unlike GetTopMostModel, only -1 is mapped to 1, so a stored negative other than -1 is
        /// returned as it is.
        /// </summary>
        public static int GetTieModel()
        {
            int result = GetConfigIntValueIml("TieModel");
            if (result == -1)
            {
                result = 1;
            }
            return result;
        }

        /// 获取数字型的配置值
        public static int GetConfigIntValueIml(string Key)
        {
            string value = GetConfigValueIml(Key);
            // An absent or empty value yields -1. Text that fails to parse yields 0, because
            // TryParse sets temp to 0. For example, '7' gives 7, 'abc' gives 0 and '' gives -1.
            if ("" != value)
            {
                int temp = 0;
                int.TryParse(value, out temp);
                return temp;
            }
            return -1;
        }
        /// <summary>
        /// Cached home and search URLs. LoadPopButton can overwrite them with strings from the
        /// config JSON, and the getters fill in a built-in default only while they are still empty.
        /// </summary>
        static string _baiduhome = string.Empty;
        static string _baidusearch = string.Empty;
        internal static string GetConfig_BaiduHome()
        {
            if (string.IsNullOrEmpty(_baiduhome))
            {
                _baiduhome = "https://www.baidu.com/?tn=PARTNER_ID&ch=12";

            }
            return _baiduhome;
        }

        /// <summary>
        /// The default URL ends with an empty wd= parameter, so a search term appended directly
        /// becomes its value.
        /// </summary>
        internal static string GetConfig_BaiduSearchUrl()
        {
            if (string.IsNullOrEmpty(_baidusearch))
            {
                _baidusearch = "https://www.baidu.com/s?tn=PARTNER_ID&ch=11&ie=UTF-8&wd=";
            }
            return _baidusearch;
        }

        /// <summary>
        /// Returns the native result. An exception is logged and reported as false, so false can
        /// mean either a refusal or a failure.
        /// </summary>
        public static bool SetGameNoDisStatus(bool status)
        {
            try
            {
                bool r = APIWraper.SetGameNoDisStatus(status);
                LogHelper.WriteLog("SetGameNoDisStatus :" + r, null);
                return r;
            }
            catch (Exception ex)
            {

                LogHelper.WriteLog(ex.ToString(), null);

            }
            //出错时返回false
            return false;
        }

        /// <summary>
        /// Returns the native status, or false when the call throws.
        /// </summary>
        public static bool GetGameNoDisStatus()
        {
            try
            {
                bool r = APIWraper.GetGameNoDisStatus();
                LogHelper.WriteLog("GetGameNoDisStatus :" + r, null);
                return r;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex.ToString(), null);
            }
            return false;
        }


        /// <summary>
        /// Feeds AppContext.IsDrariBex, which picks the DrariBex skin in Initializing when no skin
        /// is saved.
        /// </summary>
        public static bool IsDrariBexPC()
        {
            try
            {
                bool result = APIWraper.IsDrariBexPC();
                LogHelper.WriteLog("IsDrariBexPC   : " + result, null);
                return result;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex.ToString(), null);
                return false;
            }
        }
        /// <summary>
        /// Looks up the type value first under VoiceService and, if it is empty, under LVA.
        /// installPath and ProcessName are then read from whichever key supplied the type, so both
        /// must sit beside it. The type value becomes param, the launch argument. For example,
        /// dictation found under LVA with installPath dir and ProcessName app.exe returns
        /// dir\app.exe.
        /// </summary>
        public static String GetVoiceModulePath(string type, out string param)
        {
            string fullPath;
            param = fullPath = string.Empty;
            try
            {
                string fk = @"SOFTWARE\Evritra\VoiceService\";

                param = RegistryWOW6432.GetRegKey64(RegHive.HKEY_LOCAL_MACHINE, fk, type);
                if (string.IsNullOrEmpty(param))
                {
                    fk = @"SOFTWARE\Evritra\LVA\";

                    param = RegistryWOW6432.GetRegKey64(RegHive.HKEY_LOCAL_MACHINE, fk, type);
                    if (string.IsNullOrEmpty(param))
                    {
                        return string.Empty;
                    }
                }

                string installpath = RegistryWOW6432.GetRegKey64(RegHive.HKEY_LOCAL_MACHINE, fk, "installPath");

                if (string.IsNullOrEmpty(installpath))
                {
                    return string.Empty;
                }
                string process = RegistryWOW6432.GetRegKey64(RegHive.HKEY_LOCAL_MACHINE, fk, "ProcessName");
                if (string.IsNullOrEmpty(process))
                {
                    return string.Empty;
                }

                fullPath = Path.Combine(installpath, process);

                return fullPath;
            }
            catch (Exception ex)
            {

                // After an exception the method returns fullPath, which is still empty, although
                // param may already hold the type value.
                LogHelper.Info(ex.Message);
            }
            return fullPath;

        }
        public static string GetVoiceTransFullPath(out string param)
        {
            return GetVoiceModulePath("translation", out param);
        }
        public static string GetVoiceDictationFullPath(out string param)
        {
            return GetVoiceModulePath("dictation", out param);
        }

        public static void OpenPCM_NetWork()
        {
            // Starts the PC manager's network optimiser and asks it to begin network diagnosis
            // straight away.
            OpenPCM("--tools:netoptimize --autostart=networkdiagnose");
        }
           /// <summary>
           /// 打开PCM
           /// </summary>
           /// <param name="parm"></param>
           /// <returns></returns>
        public static bool OpenPCM(string parm = null)
        {
            try
            {
                string pcmpath = EvritraBusiness.GetInstallPath();
                pcmpath += @"EvritraPcManager.exe";
                // Returns true once Process.Start has been called, and false when the executable
                // is missing or the launch throws. A null or empty parm starts the manager with no
                // arguments.
                if (File.Exists(pcmpath))
                {
                    LogHelper.WriteLog("open pcm " + pcmpath + parm);
                    if (!string.IsNullOrEmpty(parm))
                    {
                        Process.Start(pcmpath, parm);
                    }
                    else
                    {
                        Process.Start(pcmpath);
                    }
                    return true;
                }
                else
                {
                    return false;
                }


            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex.ToString(), null);
                return false;
            }
        }

        public static bool LaunchSmartHome()
        {
            try
            {
                LogHelper.WriteLog("LaunchSmartHome", null);
                // Returns the native result, or false when the call throws.
                return APIWraper.LaunchSmartHome();
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex.ToString(), null);
            }
            return false;
        }

        /// <summary>
        /// Unlike the other feature checks, an exception here returns true, so game setting stays
        /// enabled when the native query fails.
        /// </summary>
        public static bool IsGameSeting()
        {
            try
            {
                LogHelper.WriteLog("IsGameSeting", null);
                return APIWraper.IsGameSeting();
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex.ToString(), null);
            }
            return true;
        }

        /// <summary>
        /// Returns the native result, or false when the call throws. Initializing uses it to pick
        /// the Rescuer skin.
        /// </summary>
        public static bool IsRescuer()
        {
            try
            {
                LogHelper.WriteLog("IsZhengJiuZhePC", null);
                return APIWraper.IsZhengJiuZhePC();
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex.ToString(), null);
            }
            return false;
        }

        /// <summary>
        /// Passes the callback with a null context pointer and returns the native result, or 0 on
        /// an exception. The delegate must stay reachable while native code may still invoke it.
        /// </summary>
        public static int ClearMemory(APIWraper.pfClearMemoryCallback CM_Callback)
        {
            try
            {
                int ret = APIWraper.ClearMemory(CM_Callback, IntPtr.Zero);
                LogHelper.WriteLog("ClearMemory", null);
                return ret;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex.ToString(), null);
            }
            return 0;
        }


        /// <summary>
        /// Forces a full collection, then calls SetProcessWorkingSetSize with -1 for both sizes,
        /// which the Win32 function of that name treats as a request to trim the working set.
        /// </summary>
        public static void RunGCClean()
        {
            try
            {
                GC.Collect();
                MessageHelper.SetProcessWorkingSetSize(Process.GetCurrentProcess().Handle.ToInt32(), -1, -1);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex.ToString(), null);
            }
        }

        public static bool CheckIntallService()
        {

            return false;
        }

        /// <summary>
        /// Writes the same strings that Initializing recognises, so a chosen skin survives
        /// restarts. Any enum value not listed is saved as 'default'.
        /// </summary>
        public static void SkinSave(EmSkin useskin)
        {
            string skin = "default";
            if (useskin == EmSkin.DrariBex)
            {
                skin = "draribex";

            }
            else if (useskin == EmSkin.Rescuer)
            {
                skin = "rescuer";
            }
            else if (useskin == EmSkin.Cloud)
            {
                skin = "cloud";
            }
            else if (useskin == EmSkin.Normal)
            {
                skin = "default";
            }


            SaveConfigIml("skin", skin);
        }

        public static bool IsShowVideoButton()
        {
            return true;
        }

        /// <summary>
        /// Walks PopButtons backwards so that RemoveAt does not shift entries not yet visited. Game
        /// setting and LVA buttons are removed when the feature is unsupported. Video and game
        /// center buttons are removed when FavManager.IsDeleteBtn reports them deleted. All other
        /// categories stay.
        /// </summary>
        public static void CheckButton()
        {
            AppContext ctx = AppContext.GetInstance();
            for (int i = ctx.PopButtons.Count - 1; i >= 0; i--)
            {
                ItemInfo item = ctx.PopButtons[i];
                if (item.Category == "p_gamesetting")
                {
                    if (!ctx.IsSupportGameSetting)
                    {
                        LogHelper.WriteLog(item.Command + "not exist"); ctx.PopButtons.RemoveAt(i);
                    }
                }
                else if (item.Category == "p_video")
                {
                    if (FavManager.IsDeleteBtn(item))
                    {
                        LogHelper.WriteLog(item.Command + "has delete"); ctx.PopButtons.RemoveAt(i);
                    }

                }
                else if (item.Category == "p_gamecenter")
                {
                    if (FavManager.IsDeleteBtn(item))
                    {
                        LogHelper.WriteLog(item.Command + "has delete"); ctx.PopButtons.RemoveAt(i);
                    }
                }
                else if (item.Category == "p_lva")
                {
                    if (!ctx.IsSupportLVA)
                    {
                        LogHelper.WriteLog("not support lva"); ctx.PopButtons.RemoveAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// Clears PopButtons first, so empty config text or a failed parse leaves the list empty.
        /// The URL fields replace the cached search addresses only when they are JSON strings. Each
        /// button row becomes an ItemInfo, and any missing field becomes an empty string.
        /// </summary>
        public static void LoadPopButton()
        {
            AppContext ctx = AppContext.GetInstance();
            ctx.PopButtons.Clear();
            string json = ConfigFacade.ReadConfig();
            var type = ctx.MachineType;
            if (json.Length > 0)
            {
                //百度配置
                JObject root = null;
                try
                {
                    root = JObject.Parse(json);
                }
                catch (System.Exception ex)
                {
                    LogHelper.WriteLog("json err:" + ex.Message, null);
                    return;
                }

                if (root["url_baidu_home"] != null)
                {
                    if (root["url_baidu_home"].Type == JTokenType.String)
                    {
                        _baiduhome = (string)(root["url_baidu_home"]);
                    }
                }

                if (root["url_baidu_search"] != null)
                {
                    if (root["url_baidu_search"].Type == JTokenType.String)
                    {
                        _baidusearch = (string)root["url_baidu_search"];
                    }
                }
                // A missing pop entry gives a null arr, and the foreach then throws out of this
                // method, because only the parse is guarded.
                JArray arr = (JArray)root["pop"];


                JArray btns = null;
                // Uses the first row whose mt matches the machine type according to
                // CommonHelper.MatchString. Later rows for the same type are ignored, and if no
                // row matches, no buttons are added.
                foreach (var row in arr)
                {
                    if (CommonHelper.MatchString((String)row["mt"], type))
                    {
                        btns = (JArray)row["btns"];
                        break;
                    }
                }
                if (btns != null)
                {
                    foreach (var row in btns)
                    {
                        //获取所有item
                        string title = ((row["title"] == null) ? "" : (row["title"].ToString()));
                        string category = ((row["category"] == null) ? "" : (row["category"].ToString()));
                        string command = ((row["command"] == null) ? "" : (row["command"]).ToString());
                        string param = ((row["param"] == null) ? "" : (row["param"]).ToString());
                        ctx.PopButtons.Add(new ItemInfo()
                        {
                            Title = title,
                            Category = category,
                            Command = command,
                            Param = param
                        });
                        LogHelper.WriteLog(string.Format("btn:{0}", title), null);
                    }
                }
            }
        }

        //获取蓝影播放器安装路径
        public static string AppVideo_InstallPath()
        {
            string appVideoPath = string.Empty;
            try
            {
                // Reads the default value of the player's current-user App Paths key, and falls
                // back to its Path value when the default value is empty.
                RegistryKey currentUser = Registry.CurrentUser;
                const string fk = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\EvritraVideo\"; //EvritraVideo从注册表中读取安装信息值，读取路径
                RegistryKey rkHive = currentUser.OpenSubKey(fk);
                LogHelper.WriteLog("Video_IsInstal From Registry Key : " + currentUser, null);
                if (rkHive != null)
                {
                    var regValue = rkHive.GetValue(""); //读取读取“空”键的值
                    if (regValue != null)
                    {
                        //读出来的字符串中有不可见的编码，导致TrimEnd和Trim无法正确过滤
                        string path = regValue.ToString();
                        int index = path.IndexOf('\0');//避免修改字符串长度，修改为读出，判断
                        if (index != -1)
                        {
                            path = path.Substring(0, index);
                        }
                        appVideoPath = path.Trim();
                    }
                    if (string.IsNullOrEmpty(appVideoPath))
                    {
                        var regValue2 = rkHive.GetValue("Path");
                        if (regValue2 != null)
                        {
                            //读出来的字符串中有不可见的编码，导致TrimEnd和Trim无法正确过滤
                            string path = regValue2.ToString();
                            int index = path.IndexOf('\0');//避免修改字符串长度，修改为读出，判断
                            if (index != -1)
                            {
                                path = path.Substring(0, index);
                            }
                            appVideoPath = path.Trim();
                        }

                    }
                    LogHelper.WriteLog("GetConfigValueIml From Registry Value : " + appVideoPath.ToString(), null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex.ToString(), null);
            }
            // A value that does not end in .exe is taken as a directory, and the launcher's
            // relative path is appended to it. For example, D:\Apps becomes
            // D:\Apps\LePlayer\LeLaunch.exe. The path is returned only if that file exists, and an
            // empty string otherwise.
            if (appVideoPath.Length > 0)
            {
                if (!appVideoPath.EndsWith(".exe"))
                {
                    appVideoPath = Path.Combine(appVideoPath, @"LePlayer\LeLaunch.exe");
                }
            }
            LogHelper.WriteLog(string.Format("video path is{0}", appVideoPath));
            if (appVideoPath.Length > 0)
            {
                if (File.Exists(appVideoPath))
                {
                    LogHelper.WriteLog("Found Evritra Video " + appVideoPath, null);
                    return appVideoPath;
                }
                else
                {
                    LogHelper.WriteLog(" No found Evritra Video " + appVideoPath, null);
                }
            }
            else
            {
                LogHelper.WriteLog("No found Evritra Video", null);
            }
            return string.Empty;
        }

        public static void SaveLocation()
        {
            // Takes the position from MainWindow when it exists, with coordinates truncated to
            // int. Otherwise the last X and Y in AppContext are kept.
            var ctx = AppContext.GetInstance();
            if (MainWindow.GetInstance() != null)
            {
                ctx.X = (int)MainWindow.GetInstance().Left;
                ctx.Y = (int)MainWindow.GetInstance().Top;
            }

            var mode = (int)ctx.BollMode;
            //加速中，加速中，拖拽中保存为待机
            if (ctx.BollMode == EmBallMode.Accelerating || ctx.BollMode == EmBallMode.LVA_Listen || ctx.BollMode == EmBallMode.Draging)
                mode = (int)EmBallMode.Rest;

            // These keys must match the ones LoadLastLocation reads: x, y, mode, wx, wy and ui.
            // Compact formatting keeps the registry value on one line.
            var value = new JObject()
            {
                ["x"] = ctx.X,
                ["y"] = ctx.Y,
                ["mode"] = mode,
                ["wx"] = ctx.WidgetX,
                ["wy"] = ctx.WidgetY,
                ["ui"] = (int)ctx.UIPattern
            }.ToString(Newtonsoft.Json.Formatting.None);
            EvritraBusiness.SaveConfigIml("laststate", value);

        }

        /// <summary>
        /// Returns false when nothing is stored or the JSON is malformed. Each key is applied only
        /// if it is present, and a missing ui falls back to the widget-default decision made in
        /// Initializing. A token of the wrong type throws inside the try and returns false, with
        /// the fields before it already applied.
        /// </summary>
        public static bool LoadLastLocation()
        {
            var value = EvritraBusiness.GetConfigValueIml("laststate");

            if (string.IsNullOrEmpty(value))
                return false;
            JObject root = null;
            try
            {
                root = JObject.Parse(value);
            }
            catch (System.Exception ex)
            {
                LogHelper.WriteLog("json err:" + ex.Message, null);
                return false;
            }
            var ctx = AppContext.GetInstance();
            try
            {
                if (root["x"] != null)
                    ctx.X = (int)(root["x"]);
                if (root["y"] != null)
                    ctx.Y = (int)(root["y"]);
                if (root["mode"] != null)
                    ctx.BollMode = (EmBallMode)(int)(root["mode"]);
                if (root["wx"] != null)
                    ctx.WidgetX = (int)(root["wx"]);
                if (root["wy"] != null)
                    ctx.WidgetY = (int)(root["wy"]);
                if (root["ui"] != null)
                    ctx.UIPattern = (EmUIPattern)(int)(root["ui"]);
                else
                    ctx.UIPattern = ctx.IsWidgetDefaultMode ? EmUIPattern.Widget : EmUIPattern.Common;

                return true;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex.Message);
            }
            return false;
        }

        internal static void OpenExplore(string filePath)
        {
            try
            {
                // Explorer's /select switch opens the containing folder with the file highlighted.
                // The quotes keep a path that contains spaces as one argument.
                string explorerArgs = "/select, \"" + filePath + "\"";
                Process.Start("explorer.exe", explorerArgs);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex.Message);

            }
        }

        /// <summary>
        /// Returns the native flag, or false when the call throws.
        /// </summary>
        internal static bool UseSearchPanel()
        {
            try
            {
                return APIWraper.UseSearchPanel();
            }
            catch (Exception ex)
            { LogHelper.WriteLog(ex.Message); }
            return false;

        }

        /// <summary>
        /// Returns the native flag, or false when the call throws.
        /// </summary>
        internal static bool UseOfficeReminder()
        {
            try
            {
                return APIWraper.UseOfficeReminder();
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Returns the native flag, or false when the call throws.
        /// </summary>
        internal static bool UseLongtimeReminder()
        {
            try
            {
                return APIWraper.UseLongtimeReminder();
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex.Message);
            }
            return false;
        }

        /// <summary>
        /// The native wrapper returns JSON in a 1000-character buffer. Widget mode is the default
        /// only when channelInfo lists the current channel exactly, and unlike HotWordIsAvailable
        /// there is no '*' wildcard. A non-zero native code, empty or malformed JSON and a missing
        /// array all give false.
        /// </summary>
        internal static bool IsWidgetDefaultMode()
        {
            bool r = false;
            string currentChannel = GetAppChannel();

            LogHelper.WriteLog("currentChannel  " + currentChannel);

            try
            {
                StringBuilder sb = new StringBuilder(1000);
                if (APIWraper.GetWidgetDefaultModeChannel(sb, sb.Capacity) == 0)
                {
                    if (string.IsNullOrEmpty(sb.ToString()))
                    {
                        return false;
                    }
                    JObject root = null;
                    try
                    {
                        root = JObject.Parse(sb.ToString());
                    }
                    catch (System.Exception ex)
                    {
                        LogHelper.WriteLog("json Parse err:" + ex.Message, null);
                        return false;
                    }
                    if (root == null)
                    {
                        return false;
                    }
                    LogHelper.WriteLog("root != null");
                    JArray arr = (JArray)root["channelInfo"];
                    if (arr == null)
                    {
                        return false;
                    }

                    foreach (var row in arr)
                    {
                        Console.WriteLine(row.ToString());

                        // ToString on a JSON string token gives its text without quotes, so the
                        // comparison is against the plain channel name.
                        if (row.ToString() == currentChannel)
                        {
                            r = true;
                            break;
                        }

                    }

                    if (r)
                    {
                        LogHelper.WriteLog("Default Widget  " + currentChannel);
                    }
                    else
                    {
                        LogHelper.WriteLog("Default Normal  " + currentChannel);
                    }
                    return r;
                }
            }
            catch (System.Exception ex)
            {
                LogHelper.WriteLog(ex.Message);
            }
            return false;

        }

        /// <summary>
        /// Reports whether any network interface is up. It does not check whether a remote host can
        /// be reached.
        /// </summary>
        public static bool CheckNetConnected()
        {
            return System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable();
        }

        /// windows 7中默认调用IE8内核，需要手动指定内核版本
        private static void SpecifyIEVersion()
        {
            try
            {
                WindowsPrincipal principal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
                // Writing under HKLM needs elevation, so runs without administrator rights skip
                // this entirely. Both the native and the Wow6432Node feature-control keys get a
                // SpeedBall.exe DWORD, written only when it is absent or different, so repeated
                // starts leave the registry unchanged.
                if (principal.IsInRole(WindowsBuiltInRole.Administrator))
                {
                    RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\\Microsoft\\Internet Explorer\\Main\\FeatureControl\\FEATURE_BROWSER_EMULATION", true);
                    Object value = key.GetValue(@"SpeedBall.exe");
                    if (value == null || (int)value != 9999)
                    {
                        key.SetValue(@"SpeedBall.exe", 9999, Microsoft.Win32.RegistryValueKind.DWord);
                    }
                    else
                    {
                        LogHelper.DebugConsoleWriteLog("64位注册表满足要求");
                    }
                    key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\\Wow6432Node\\Microsoft\\Internet Explorer\\Main\\FeatureControl\\FEATURE_BROWSER_EMULATION", true);
                    value = key.GetValue(@"SpeedBall.exe");
                    if (value == null || (int)value != 9999)
                    {
                        key.SetValue(@"SpeedBall.exe", 9999, Microsoft.Win32.RegistryValueKind.DWord);
                    }
                    else
                    {
                        LogHelper.DebugConsoleWriteLog("32位注册表满足要求");
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex.Message);
            }
        }
        /// <summary>
        /// 通用web参数
        /// 机器型号： mt
        /// 设备mac：mac
        /// 用户ID：uid
        /// 设备SN：sn,
        /// 无线网卡名称：ssn
        /// st：登录ST
        /// 版本： Version 
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>

        public static string AppendWebParam(string url)
        {
            // Picks the joiner from the URL's shape. For example, 'a?' gets the parameters
            // directly, 'a?x=1' gets '&', and 'a' gets '?'.
            if (url.EndsWith("?"))
            {
                return url + GetPublicWebParam();
            }
            else if (url.Contains("?"))
            {
                return url + "&" + GetPublicWebParam();
            }
            else
            {
                return url + "?" + GetPublicWebParam();
            }

        }

        /// <summary>
        /// Builds mt, mac, uid, sn, ssn, st and version in that fixed order, appending each value
        /// as returned. The machine-type buffer is reused by resetting its Length to 0. Any
        /// exception yields an empty string, so AppendWebParam then adds only its separator.
        /// </summary>
        static string GetPublicWebParam()
        {
            try
            {
                StringBuilder value = new StringBuilder(255);
                APIWraper.GetMachineType(value, value.Capacity);
                string mt = value.ToString();
                string st = LoginManager.GetInstance().GetST();
                string mac = EvritraBusiness.GetMac();
                string ssn = GetLUDPMacAddress();
                string sn = GetSN();
                string uid = LoginManager.GetInstance().GetUserId();
                string ver = GetPCMVersion();
                value.Length = 0;
                value.Append("mt=").Append(mt);
                value.Append("&mac=").Append(mac);
                value.Append("&uid=").Append(uid);
                value.Append("&sn=").Append(sn);
                value.Append("&ssn=").Append(ssn);
                value.Append("&st=").Append(st);
                value.Append("&version=").Append(ver);
                return value.ToString();


            }


            catch (Exception ex)
            {
                LogHelper.WriteLog("GetWebParam" + ex.Message);
            }
            return "";
        }



        /// <summary>
        /// Parses the channel JSON the same way as IsWidgetDefaultMode, except that a '*' entry
        /// enables hot words for every channel. For example, a channelInfo of ['*'] returns true
        /// even when the channel lookup returned an empty string.
        /// </summary>
        internal static bool HotWordIsAvailable()
        {
            bool r = false;
            string currentChannel = GetAppChannel();

            LogHelper.WriteLog("Hot word currentChannel  " + currentChannel);

            try
            {
                StringBuilder sb = new StringBuilder(1000);
                if (APIWraper.GetHotWordChannel(sb, sb.Capacity) == 0)
                {
                    if (string.IsNullOrEmpty(sb.ToString()))
                    {
                        return false;
                    }
                    JObject root = null;
                    try
                    {
                        root = JObject.Parse(sb.ToString());
                    }
                    catch (System.Exception ex)
                    {
                        LogHelper.WriteLog("json Parse err:" + ex.Message, null);
                        return false;
                    }
                    if (root == null)
                    {
                        return false;
                    }
                    LogHelper.WriteLog("root != null");
                    JArray arr = (JArray)root["channelInfo"];
                    if (arr == null)
                    {
                        return false;
                    }

                    foreach (var row in arr)
                    {

                        if (row.ToString() == "*" || row.ToString() == currentChannel)
                        {
                            r = true;
                            break;
                        }
                    }

                    if (r)
                    {
                        LogHelper.WriteLog("HotWord Available " + currentChannel);
                    }
                    else
                    {
                        LogHelper.WriteLog("HotWord Not Available " + currentChannel);
                    }
                    return r;
                }
            }
            catch (System.Exception ex)
            {
                LogHelper.WriteLog(ex.Message);
            }
            return false;

        }
    }
}
