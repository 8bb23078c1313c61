/*
 * Hosts a native browser window, driven through CelWrap calls, behind a lazily created singleton.
 * CreateBrowserWindow starts a background STA thread that initializes the browser, registers the
 * static callback, creates the browser and then blocks in the native message loop. Native events
 * come back through cef_callback as integer categories; it moves _innerState through None,
 * IsLoading, Loaded or Error and raises events on the object held in _instance. The callback only
 * reaches the object returned by GetInstance, so that object should be the one that creates the
 * browser. The browser id doubles as the window handle for every Win32 call here.
 */
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using Newtonsoft.Json.Linq;
using System;

namespace SpeedBall.Controls
{
    public class CefWindow
    {
        private static CefWindow _instance;
        public enum EmCefState { None = 0, IsLoading, Loaded, Error };
        /// <summary>
        /// Last active state reported by the browser; SetRealActive compares against it to drop
        /// repeated reports.
        /// </summary>
        public bool bActived = false;
        private EmCefState _innerState = EmCefState.None;
        public event Action<bool> OnActiveChanged;
        public event Action<bool> OnMouseEnter;
        public event Action<int> OnWebError;
        public event Action<int> OnLoaded;
        public event Action<string> OnUrlOpen;
        public event Func<string, string> OnAsyncQuery;
        /// <summary>
        /// One-shot re-check: SetRealActive starts it and its first tick stops it.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer check_timer;

        private int nBrowserId;
        /// <summary>
        /// The browser id is cast to a window handle for the parenting, showing, positioning,
        /// closing and foreground checks below.
        /// </summary>
        public IntPtr Handle { get => (IntPtr)nBrowserId; }
        public int BrowserId { get => nBrowserId; }

        /// <summary>
        /// Held in a static field so the delegate stays reachable for as long as the native side
        /// may call it.
        /// </summary>
        public static CelWrap.delegate_fp_cef_wraper_callback static_callback;
        private IntPtr parentHandle = IntPtr.Zero;
        /// <summary>
        /// Reusable 260-character buffer filled by IsWndActived with the foreground window's class
        /// name.
        /// </summary>
        System.Text.StringBuilder sbclassname = new System.Text.StringBuilder(260);
        public CefWindow()
        {
            check_timer = new System.Windows.Threading.DispatcherTimer();
            check_timer.Interval = TimeSpan.FromSeconds(1);
            check_timer.Tick += Check_timer_Tick;
        }

        /// <summary>
        /// Re-parents the browser window to the given window; it needs nBrowserId, which is set
        /// only once the browser thread has created the browser.
        /// </summary>
        internal void SetParentAgain(System.Windows.Window parentwindow)
        {
            parentHandle = new WindowInteropHelper(parentwindow).Handle;
            WndHelper.SetParent_GWL((IntPtr)nBrowserId, parentHandle);
        }
        /// <summary>
        /// Last position passed to SetLocation, truncated to whole pixels.
        /// </summary>
        int old_left;
        int old_top;
        bool isshow = false;
        internal void PreloadUrl(System.Windows.Window parent, System.Windows.Rect size)
        {
        }

        public static CefWindow GetInstance()
        {
            if (_instance == null)
            {
                _instance = new CefWindow();
            }
            return _instance;
        }
        public EmCefState CefState
        {
            get { return _innerState; }
        }

        public bool IsLoaded { get => _innerState == EmCefState.Loaded; }
        public bool IsError { get; set; }
        /// <summary>
        /// Turns true as soon as CreateBrowserWindow or NativeUrl runs, even before the page has
        /// loaded.
        /// </summary>
        public bool HasCreated { get => _innerState != EmCefState.None; }

        /// <summary>
        /// Commands starting with "Noti" get a guard so they run only if the page defines Notify,
        /// e.g. "Notify(1)" becomes "typeof Notify==='function'&amp;&amp;Notify(1)"; the native
        /// return value is passed through.
        /// </summary>
        public int RunJs(string cmd)
        {
            if (cmd.StartsWith("Noti"))
            {
                cmd = "typeof Notify==='function'&&" + cmd;
            }
            LogHelper.Info(cmd);
            return CelWrap.cef_wraper_run_js(nBrowserId, cmd);
        }

        /// <summary>
        /// Clears the error and sets IsLoading first, so the load and error callbacks for this URL
        /// are acted on again.
        /// </summary>
        public void NativeUrl(string url)
        {
            IsError = false;
            _innerState = EmCefState.IsLoading;
            CelWrap.cef_wraper_load_url(nBrowserId, url);
        }
        public bool IsShow => isshow;
        public static string CefGetDefaultUrl()
        {
            // Starts from the configured home URL; it is passed by ref so a local "url" setting
            // can replace it.
            var loadUrl = ConfigFacade.GetInstance().GetHomeUrl();

            EvritraBusiness.TryGetLocalConfig("url", ref loadUrl);

            return loadUrl;

        }
        internal void CreateBrowserWindow(Window parentWindow, Rect rectsize)
        {
            _innerState = EmCefState.IsLoading;
            LogHelper.Debug("CEF is creating windows");
            var parentHandle = new WindowInteropHelper(parentWindow).Handle;

            var testloadUrl = CefGetDefaultUrl();

            // Appends the multi-threaded message loop switch to this process's own command line,
            // which is handed to init.
            var newcmd = Environment.CommandLine + "  --multi_threaded_message_loop";

            // The window starts with the hidden popup style; the rectangle is truncated to whole
            // pixels before being sent.
            var windowparam = string.Format(@"{{""x"":{0}, ""y"" : {1}, ""width"" : {2}, ""height"" : {3}, ""style"" : {4}}}", (int)rectsize.Left, (int)rectsize.Top, (int)rectsize.Width, (int)rectsize.Height, CelWrap.CEF_WRAPPER_WINDOW_STYLE_POPWINDOW_HIDE);

            var threadAction = new ThreadStart(() =>
            {
                // Delays browser initialization by one second after the thread starts.
                Thread.Sleep(1000);

                // Settings go to the native init as one-line JSON: GPU flag, cache folder under
                // the app data path, and a fixed user agent.
                string settingjsonstr = new JObject()
                {
                    ["gpu"] = 1,
                    ["cache"] = GlobleVeriable.GetAppDataPath(),
                    ["useragent"] = "Mozilla/5.0 (Linux; Android 6.0; Nexus 5 Build/MRA58N) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/62.0.3202.94 Mobile Safari/537.36 SpeedBall/2.8.70.5131",
                }.ToString(Newtonsoft.Json.Formatting.None);

                CelWrap.cef_wraper_init(newcmd, settingjsonstr);
                static_callback = cef_callback;
                CelWrap.cef_wraper_set_callback(static_callback);

                // Assigned on the worker thread; until this returns, nBrowserId is 0, which
                // ShowWindow treats as not created.
                nBrowserId = CelWrap.cef_wraper_create_browser(
                    testloadUrl,
                    parentHandle,
                    windowparam);

                // Blocks this thread until the message loop ends; then shutdown runs and the whole
                // process exits with code 0.
                CelWrap.cef_wraper_run_messageloop();

                CelWrap.cef_wraper_run_shutdown();
                Environment.Exit(0);
            });

            Thread thread = new Thread(threadAction);
            thread.SetApartmentState(ApartmentState.STA);
            // Background so this thread alone does not keep the process alive.
            thread.IsBackground = true;
            thread.Start();
        }

        public bool IsWndActived()
        {
            // Active when the foreground window is the browser, or when its class name is
            // "default_class_name".
            bool r = (WindowsHelper.GetForegroundWindow().ToInt32() == nBrowserId);
            if (!r)
            {
                WindowsHelper.GetClassName(WindowsHelper.GetForegroundWindow(), sbclassname, 260);
                r = sbclassname.ToString() == "default_class_name";
            }

            LogHelper.Debug("检测cefbrowser 是否有焦点" + r.ToString());

            return r;
        }

        public void CloseWebWnd()
        {
            // Posts WM_CLOSE rather than sending it, so this returns without waiting for the
            // window to close.
            WndHelper.UnInsertToDesktopEX((IntPtr)nBrowserId);

            // 更科学的方式是发送一个关闭消息
            MessageHelper.PostMessage((IntPtr)nBrowserId, (int)WM.CLOSE, IntPtr.Zero, IntPtr.Zero);
        }

        /// <summary>
        /// Dispatches native events by category; returning 1 means handled (for category 5, a
        /// response was written), 0 otherwise, and unknown categories return 0.
        /// </summary>
        private static int cef_callback(int browserhandle, int category, string content, IntPtr response)
        {
            if (category == 5)
            {
                // Async queries without "request" in their content are declined and never reach
                // OnAsyncQuery.
                if (!content.Contains("request"))
                {
                    return 0;
                }

                if (_instance.OnAsyncQuery != null)
                {
                    string result = _instance.OnAsyncQuery(content);
                    // An empty handler result declines the query: nothing is written and 0 is
                    // returned.
                    if (result.Length > 0)
                    {
                        CelWrap.WriteResponse(response, result);
                        return 1;
                    }
                }
                return 0;
            }
            if (category == 7)
            {
                _instance.OnUrlOpen?.Invoke(content);
                return 1;
            }

            if (category == 8)
            {
                return 0;
            }
            if (category == 3)
            {
                LogHelper.WriteLog("Cef OnLoaded :" + content);
                // OnLoaded fires once per load: further load reports are ignored in Loaded, and in
                // Error, until NativeUrl sets IsLoading again.
                if (_instance._innerState != EmCefState.Error && _instance._innerState != EmCefState.Loaded)
                {
                    _instance._innerState = EmCefState.Loaded;
                    _instance.OnLoaded?.Invoke(0);
                }


                return 0;
            }
            if (category == 9)
            {
                return 0;
            }
            if (category == 11)
            {
                //google 网站总是会要求全屏 看片，且offline、离线的情形下退出不了这个状态，所以强制退出，但是需要用户操作会有问题
                CelWrap.cef_wraper_run_js(browserhandle, "document.webkitExitFullscreen()");

                return 0;

            }
            if (category == 4)
            {
                LogHelper.WriteLog("Cef OnError :" + content);
                // Non-numeric error content is only logged.
                if (int.TryParse(content, out int error))
                {
                    // 错误-106 代表没有网络链接
                    if (error == -106)
                    {
                        if (_instance._innerState == EmCefState.IsLoading)
                        {
                            _instance.IsError = true;
                            _instance._innerState = EmCefState.Error;
                            _instance.OnWebError?.Invoke(error);
                        }
                    }
                    else if (error == -105 || error == -109)
                    {
                        // These two codes, like -106, mark an error only while a load is still in
                        // progress; other codes are just logged.
                        if (_instance._innerState == EmCefState.IsLoading)
                        {
                            _instance.IsError = true;
                            _instance._innerState = EmCefState.Error;
                            _instance.OnWebError?.Invoke(error);
                        }
                    }
                }
                return 0;
            }
            if (category == 12)
            {
                // Content "1" means active; any other value means inactive.
                bool active = content == "1";

                LogHelper.Debug("active_cef_" + active.ToString());

                _instance.SetRealActive(active);
                return 0;
            }
            if (category == 13)
            {
                LogHelper.Info("enter");
                _instance.OnMouseEnter?.Invoke(true);
                return 0;
            }
            if (category == 14)
            {
                LogHelper.Info("leaver");

                _instance.OnMouseEnter?.Invoke(false);

                return 0;
            }

            return 0;
        }

        /// <summary>
        /// Raises OnActiveChanged only when the state changes, then arranges a second check one
        /// second later.
        /// </summary>
        private void SetRealActive(bool active)
        {
            if (bActived == active)
            {
                return;
            }
            bActived = active;

            OnActiveChanged?.Invoke(active);
            // The browser's report comes from its own thread; a second later the foreground is
            // checked again on the UI thread.
            check_timer.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(check_timer.Start));
        }

        private void Check_timer_Tick(object sender, EventArgs e)
        {
            // Stopping first makes each start of the timer yield one tick.
            check_timer.Stop();

            // Reports the real foreground state, which can differ from what the browser reported.
            OnActiveChanged?.Invoke(IsWndActived());
        }

        /// <summary>
        /// Returns false when there is no instance or no browser was ever started, and true once a
        /// close has been posted.
        /// </summary>
        public static bool GCloseWebWnd()
        {
            if (_instance != null)
            {
                if (_instance._innerState == EmCefState.None)
                    return false;
                _instance.CloseWebWnd();
                return true;
            }

            return false;
        }

        internal void SetLocation(Rect rect)
        {
            old_left = (int)rect.Left;
            old_top = (int)rect.Top;
            IntPtr hWndInsertAfter = IntPtr.Zero;
            // Coordinates are truncated to integers and the move does not activate the window.
            WindowsHelper.SetWindowPos((IntPtr)nBrowserId, hWndInsertAfter, (int)rect.Left, (int)rect.Top, (int)rect.Width, (int)rect.Height,
                  (uint)(WindowsHelper.SetWindowPosFlags.SWP_NOACTIVATE));
        }

        internal void ShowWindow(bool value)
        {
            // Ignored until the browser thread has created the browser.
            if (nBrowserId == 0)
            {
                return;
            }
            if (value == true)
            {
                // Showing is refused until the page has loaded and is only logged; hiding is never
                // refused.
                if (IsLoaded)
                {
                    LogHelper.WriteLog("CEF Show ");
                    WindowsHelper.ShowWindow((IntPtr)nBrowserId, (int)WindowsHelper.WindowShowStyle.ShowNoActivate);
                    isshow = true;

                }
                else
                {
                    LogHelper.WriteLog("CEF Show Error: " + _innerState.ToString());
                }

            }
            else
            {
                LogHelper.WriteLog("CEF Hide ");
                WindowsHelper.ShowWindow((IntPtr)nBrowserId, (int)WindowsHelper.WindowShowStyle.Hide);
                isshow = false;
            }
        }
    }

}
