/*
 * Hosts a single WPF WebBrowser window that shows in-app web pages and sends links out to the
 * default browser. GetInstance builds the window once, and InitWindows attaches the script host,
 * the zoom invoker, the host UI handler settings and the new-window and error events. Nav loads a
 * URL unless a page of the same kind was loaded within the last minute. WebBrowser_LoadCompleted
 * then zooms the page to the screen DPI, clears IsLoadding and raises DocuemntLoaded. Navigation
 * errors become a WebErrorCode, and requests to open pages from links or script are passed to
 * RunCommand only for http and https addresses.
 */
using DReader.Util;
using Evritra.BigData;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;
using System.Windows.Threading;
using WebbrowserHelper;

namespace SpeedBall.Controls
{
    /// <summary>
    /// WebWindow.xaml 的交互逻辑
    /// </summary>
    public partial class WebWindow : Window
    {
        /// <summary>
        /// Declared here so the page document can be cast to the COM service provider and asked for
        /// the browser object that ZoomBrowser drives.
        /// </summary>
        [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("6d5140c1-7436-11ce-8034-00aa006009fa")]
        internal interface IServiceProvider
        {
            [return: MarshalAs(UnmanagedType.IUnknown)]
            object QueryService(ref Guid guidService, ref Guid riid);
        }

        /// <summary>
        /// Service id passed to QueryService in ZoomBrowser.
        /// </summary>
        private static readonly Guid SID_SWebBrowserApp = new Guid("0002DF05-0000-0000-C000-000000000046");

        private static WebWindow _webWindow = null;

        /// <summary>
        /// True from Nav until LoadCompleted runs or Nav decides not to navigate.
        /// </summary>
        public bool IsLoadding = false;
        public event Action DocuemntLoaded;
        private bool isWebErrored = false;

        private WebbrowserHelper.WebBrowserHostUIHandler webBrowserHostUIHandler;
        private WebBrowserHelper webBrowserHelper;

        /// <summary>
        /// Time of the last real navigation; together with timeSpanMinute, which is 1.0 minute, it
        /// decides whether Nav can skip a load.
        /// </summary>
        DateTime latestNavigateTime;
        double timeSpanMinute = 1.0;

        public event Action<WebErrorCode> WebNavigatErrored;
        /// <summary>
        /// Reset to None by each Nav and set by WebBrowserHelper_OnWebError.
        /// </summary>
        private WebErrorCode weberrorcode;
        public WebErrorCode WebErrorCode
        {
            get
            {
                return weberrorcode;
            }
            set
            {
                weberrorcode = value;
            }
        }
        /// <summary>
        /// The host UI handler is created here because InitWindows, which runs right after this in
        /// GetInstance, sets its script-error and context-menu options.
        /// </summary>
        private WebWindow()
        {
            InitializeComponent();
            webBrowser.LoadCompleted += WebBrowser_LoadCompleted;
            webBrowserHostUIHandler = new WebBrowserHostUIHandler(webBrowser);

            MouseEnter += WebWindow_MouseEnter;
            MouseLeave += WebWindow_MouseLeave;

            webBrowser.MouseEnter += WebBrowser_MouseEnter;
            webBrowser.MouseLeave += WebBrowser_MouseLeave;

            this.PreviewMouseMove += WebWindow_PreviewMouseMove;
        }


        private void WebBrowser_Navigating(object sender, NavigatingCancelEventArgs e)
        {
        }

        /// <summary>
        /// The window and its setup are created on the first call only; later calls return the same
        /// window.
        /// </summary>
        public static WebWindow GetInstance()
        {
            if (_webWindow == null)
            {
                _webWindow = new WebWindow();
                _webWindow.InitWindows();
            }

            return _webWindow;
        }

        public void InitWindows()
        {
            // Page script reaches this object through window.external. WPF accepts only a
            // COM-visible class here, which is why ScriptHost carries ComVisible.
            webBrowser.ObjectForScripting = new ScriptHost();

            WebBrowserDPISavior();

            WebBrowserContextMenuDisabled();

            DepressScriptErrors();

            // The NewWindow and OnWebError events from this helper drive link redirection and
            // error recording.
            webBrowserHelper = new WebBrowserHelper(this.webBrowser);
            webBrowserHelper.NewWindow += WebBrowserHelper_NewWindow;
            webBrowserHelper.OnWebError += WebBrowserHelper_OnWebError;
        }

        /// <summary>
        /// Calls a global script function by name with the given arguments. Any exception, such as
        /// no document being loaded or no such function existing, is logged and the call returns
        /// without a result.
        /// </summary>
        public void CallMethod(string name, params object[] parms)
        {
            try
            {
                webBrowser.InvokeScript(name, parms);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(String.Format("web browser CallMethod {0}{1}", name, ex.Message));
            }
        }

        private void WebWindow_PreviewMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }

        private void WebBrowser_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }

        private void WebBrowser_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }

        private void WebWindow_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }

        private void WebWindow_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }

        //禁用 弹出提示的js
        private void DisableJsElement(WebBrowser browser)
        {
            // Replaces alert with a no-op and hides the share, back and data-source elements by
            // id, all in one script that execScript runs in the page's global scope.
            string JScript = "window.alert = function () { };document.getElementById('btn-share').style.display = 'none';document.getElementById('link-back').style.display = 'none';document.getElementById('ct-links').style.display='none';";
            browser.InvokeScript("execScript", new Object[] { JScript, "JavaScript" });
        }

        //禁用 弹出提示的js
        private void DisableJsAlert(WebBrowser browser)
        {
            string JScript = "window.alert = function () { }";
            browser.InvokeScript("execScript", new Object[] { JScript, "JavaScript" });

        }        
        
        private void DisableScrollBar(WebBrowser browser)
        {
            // Hides the page's scroll bars by setting overflow to hidden on the body.
            string JScript = "document.body.style.overflow='hidden'";
            browser.InvokeScript("execScript", new Object[] { JScript, "JavaScript" });

        }

        private void DisableShareIcon(WebBrowser browser)
        {
            //btn-share
            string JScript = "document.getElementById('btn-share').style.display='none'";
            browser.InvokeScript("execScript", new Object[] { JScript, "JavaScript" });

        }

        private void DisableBackIcon(WebBrowser browser)
        {
            //link-back
            string JScript = "document.getElementById('link-back').style.display='none'";
            browser.InvokeScript("execScript", new Object[] { JScript, "JavaScript" });

        }

        private void DisableDataSource(WebBrowser browser)
        {
            string JScript = "document.getElementById('ct-links').style.display='none'";
            browser.InvokeScript("execScript", new Object[] { JScript, "JavaScript" });

        }

        /// <summary>
        /// Returns the main window's horizontal DPI as a percentage of 96: 96 gives 100, 120 gives
        /// 125 and 144 gives 150.
        /// </summary>
        private double GetDPI()
        {
            using (var graphics = System.Drawing.Graphics.FromHwnd(new System.Windows.Interop.WindowInteropHelper(MainWindow.GetInstance()).Handle))
            {
                return graphics.DpiX / 96 * 100;
            }
        }

        /// <summary>
        /// Sets optical zoom as a percentage through IWebBrowser2.ExecWB, which is reached by
        /// querying the current document's service provider, so a loaded document is needed.
        /// </summary>
        private void ZoomBrowser(WebBrowser webBrowser, int zoomValue)
        {
            IServiceProvider serviceProvider = null;
            if (webBrowser.Document != null)
            {
                serviceProvider = (IServiceProvider)webBrowser.Document;
            }

            Guid serviceGuid = WebWindow.SID_SWebBrowserApp;
            Guid iid = new Guid("D30C1661-CDAF-11D0-8A3E-00C04FC9E26E"); // IWebBrowser2, reached late-bound
            object value = zoomValue;
            // dynamic makes ExecWB bind at run time through the COM object's dispatch interface.
            dynamic webBrower = serviceProvider.QueryService(ref serviceGuid, ref iid);
            // 缩放
            int cmdID = 63; // OLECMDID_OPTICAL_ZOOM
            int cmdExecOpt = 2; // OLECMDEXECOPT_DONTPROMPTUSER
            Object pIn = IntPtr.Zero;
            webBrower.ExecWB(cmdID, cmdExecOpt, ref value, ref pIn);



        }
        /// <summary>
        /// The weather page, matched by exact URL, gets a zoom scaled from GetDPI: 96 DPI gives 100
        /// and, in the last branch, 96; 120 DPI gives 125 and 125 × 0.85 = 106; 168 DPI gives 175
        /// and 210; 192 DPI gives 200 and 240. Every other page gets SetZoom with X × Y × 100 from
        /// the current scale; for example, 1.25 and 1.25 give 156.
        /// </summary>
        private void WebBrowser_LoadCompleted(object sender, NavigationEventArgs e)
        {
            LogHelper.WriteLog("LoadCompleted:" + e.Uri.ToString());
            if (e.Uri.ToString() == EvritraBusiness.URL_Weather)
            {
                WebBrowser browser = sender as WebBrowser;
                DisableJsElement(browser);

                // Only logged here; the zoom below uses GetDPI.
                System.Drawing.PointF dpiScaleUI = WebbrowserHelper.WebBrowserZoomInvoker.GetCurrentDIPScale();
                int dpi = (int)GetDPI();
                LogHelper.WriteLog("DPI GetDPI :" + dpi.ToString());
                LogHelper.WriteLog("DPI scaleUI.X :" + (dpiScaleUI.X * 100).ToString());
                if (dpi >= 200)
                {
                    ZoomBrowser(browser, (int)(GetDPI() * 1.2));
                }
                else if (dpi >= 175)
                {
                    ZoomBrowser(browser, (int)(GetDPI() * 1.2));
                }
                else if (dpi > 100)
                {
                    ZoomBrowser(browser, (int)(GetDPI() * 0.85));
                }
                else
                {
                    ZoomBrowser(browser, (int)(GetDPI() * 0.96));
                }
            }
            else
            {
                var dpiScaleUI = WebbrowserHelper.WebBrowserZoomInvoker.GetCurrentDIPScale();
                LogHelper.WriteLog(string.Format("SetZoom: x:{0}  y:{1}", dpiScaleUI.X, dpiScaleUI.Y));
                WebbrowserHelper.WebBrowserZoomInvoker.SetZoom(sender as WebBrowser, (int)(dpiScaleUI.X * dpiScaleUI.Y * 100));
            }
            // Reached for every page after zooming, so DocuemntLoaded subscribers see the final
            // zoom.
            IsLoadding = false;
            if (DocuemntLoaded != null)
                DocuemntLoaded();
        }

        #region 公共方法

        /// <summary>
        /// 获取浏览器句柄
        /// </summary>
        public IntPtr GetBrowserWnd()
        {
            return webBrowser.Handle;
        }

        /// <summary>
        /// 获取窗口句柄
        /// </summary>
        /// <returns></returns>
        public IntPtr GetWndHandle()
        {
            return new System.Windows.Interop.WindowInteropHelper(this).Handle;
        }

        /// <summary>
        /// If the current and new URLs are of the same kind and the last real navigation was at
        /// most a minute ago, the load is skipped. Example: on a calendar page loaded 30 seconds
        /// ago, Nav to another calendar URL does nothing, while after 90 seconds it navigates. Two
        /// URLs that match none of the known kinds both count as None and are also skipped. Skipped
        /// calls do not update latestNavigateTime.
        /// </summary>
        internal void Nav(String url)
        {
            IsLoadding = true;
            weberrorcode = WebErrorCode.None;
            // When there is no source yet, Nav always navigates, so the first call always loads.
            if (webBrowser.Source != null)
            {
                WebExtType oldtype = GetUrlType(webBrowser.Source.ToString());
                WebExtType newtype = GetUrlType(url);

                TimeSpan timeSpan = DateTime.Now - latestNavigateTime;
                if (oldtype == newtype && timeSpan.TotalMinutes <= timeSpanMinute)
                {
                    // No LoadCompleted follows, so the page counts as loaded.
                    IsLoadding = false;
                    return;
                }


            }
            webBrowser.Navigate(new Uri(url));
            latestNavigateTime = DateTime.Now;
        }

        /// <summary>
        /// Checks the known addresses as substrings in a fixed order, so the first one that url
        /// contains decides the kind.
        /// </summary>
        private WebExtType GetUrlType(string url)
        {
            WebExtType type = WebExtType.None;
            if (url.Contains(EvritraBusiness.URL_xiangxiu))
            {
                type = WebExtType.Xiangxiu;
            }
            else if (url.Contains(EvritraBusiness.URL_Calender))
            {
                type = WebExtType.Calender;
            }
            else if (url.Contains(EvritraBusiness.URL_Weather))
            {
                type = WebExtType.Weather;
            }
            return type;
        }

        /// <summary>
        /// 点击后打开默认浏览器
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WebBrowserHelper_NewWindow(object sender, CancelEventArgs e)
        {
            LogHelper.WriteLog("Link NewWindow");
            var browser = sender as WebBrowser;
            try
            {
                if (browser != null)
                {
                    String url = String.Empty;
                    if (e is UrlCancelEventArgs)
                    {
                        url = (e as UrlCancelEventArgs).Url;
                    }
                    if (String.IsNullOrEmpty(url))
                    {
                        var active = ReflectionService.ReflectGetProperty(browser.Document, "activeElement");
                        string typeName = active.GetType().ToString();
                        if (typeName == "mshtml.HTMLAnchorElementClass")
                        {
                            url = ReflectionService.ReflectGetProperty(active, "IHTMLAnchorElement_href").ToString();
                        }
                        else
                        {
                            object node = active;
                            typeName = node.GetType().ToString();
                            // Climbs parentNode until it reaches an anchor element, then reads
                            // that anchor's href.
                            while (typeName != "mshtml.HTMLAnchorElementClass")
                            {
                                node = ReflectionService.ReflectGetProperty(node, "IHTMLDOMNode_parentNode");
                                typeName = node.GetType().ToString();
                            }
                            url = ReflectionService.ReflectGetProperty(node, "IHTMLAnchorElement_href").ToString();
                        }

                    }
                    // Any non-empty URL cancels the embedded window, but only absolute http or
                    // https addresses are handed to RunCommand; other addresses are logged and
                    // dropped.
                    if (url != string.Empty)
                    {
                        Uri target;
                        if (Uri.TryCreate(url, UriKind.Absolute, out target)
                            && (target.Scheme == Uri.UriSchemeHttp || target.Scheme == Uri.UriSchemeHttps))
                        {
                            BigDataMethod.clickEvent(Evritra.BigData.BigDataEvritraWelcomePageEvent.点击想秀内容);
                            EvritraBusiness.RunCommand("cmd_web", target.AbsoluteUri);
                        }
                        else
                        {
                            LogHelper.WriteLog("Link NewWindow ignored non-web url");
                        }
                        e.Cancel = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception anywhere, including during the DOM walk, is logged and leaves
                // e.Cancel as it was.
                LogHelper.WriteLog(ex.Message);
            }
        }

        /// <summary>
        /// Maps the status code: 404 becomes PageNotFound, -2146697211 becomes NetDisconnect, and
        /// any other code, such as 500, becomes Other. WebNavigatErrored subscribers receive the
        /// same value that the WebErrorCode property returns until the next Nav resets it.
        /// </summary>
        private void WebBrowserHelper_OnWebError(object sender, WebBrowserNavigateErrorEventArgs args)
        {
            try
            {
                LogHelper.WriteLog("web browser on error " + args.statusCode);
                isWebErrored = true;
                weberrorcode = WebErrorCode.Other;
                if (args.statusCode == 404)
                {
                    weberrorcode = WebErrorCode.PageNotFound;
                }
                else if (args.statusCode == -2146697211)
                {
                    weberrorcode = WebErrorCode.NetDisconnect;
                }
                if (this.WebNavigatErrored != null)
                {
                    this.WebNavigatErrored(weberrorcode);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex.ToString());
            }
        }

        private void Window_Deactivated(object sender, EventArgs e)
        {
        }

        private void DepressScriptErrors()
        {
            // This setting and the context-menu one are applied from InitWindows and rely on the
            // handler created in the constructor.
            webBrowserHostUIHandler.ScriptErrorsSuppressed = true;
        }

        private void WebBrowserContextMenuDisabled()
        {
            webBrowserHostUIHandler.IsWebBrowserContextMenuEnabled = false;
        }

        private void WebBrowserDPISavior()
        {
            WebbrowserHelper.WebBrowserZoomInvoker.AddZoomInvoker(webBrowser);
        }
        #endregion
    }

    /// <summary>
    /// COM-visible so it can serve as ObjectForScripting; its public methods are what page script
    /// can call.
    /// </summary>
    [ComVisible(true)]
    public class ScriptHost
    {
        /// <summary>
        /// Set by whoever wants page messages; SendMessage drops messages while it is null.
        /// </summary>
        public Action<string> ProcMessage;
        public void SendMessage(string msg)
        {
            if (ProcMessage != null)
            {
                ProcMessage(msg);
            }
        }

        /// <summary>
        /// Same check as the new-window handler: only absolute http or https addresses reach
        /// RunCommand, and anything else is logged and ignored.
        /// </summary>
        public void OpenUrl(string url)
        {
            Uri target;
            if (!Uri.TryCreate(url, UriKind.Absolute, out target)
                || (target.Scheme != Uri.UriSchemeHttp && target.Scheme != Uri.UriSchemeHttps))
            {
                LogHelper.WriteLog("OpenUrl ignored non-web url");
                return;
            }
            EvritraBusiness.RunCommand("cmd_web", target.AbsoluteUri);
        }
    }
}
