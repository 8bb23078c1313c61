// Stand-in for the maker's WebbrowserHelper library, which works on the IE WebBrowser control's
// ActiveX browser: it silences script errors and the page's context menu, raises the browser's
// NewWindow3 and NavigateError events (through its DWebBrowserEvents2 connection point), zooms
// pages with ExecWB's optical zoom and reads the screen's DPI scale. Only what WebWindow calls.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Controls;

namespace WebbrowserHelper
{
    public class WebBrowserHostUIHandler
    {
        public WebBrowserHostUIHandler(WebBrowser browser)
        {
            // The ActiveX browser's Silent flag keeps script error dialogs away from each page.
            browser.Navigating += (sender, e) => WebBrowserZoomInvoker.ActiveXOf(browser).Silent = ScriptErrorsSuppressed;
            browser.LoadCompleted += (sender, e) =>
            {
                try
                {
                    if (!IsWebBrowserContextMenuEnabled)
                    {
                        browser.InvokeScript("eval", "document.oncontextmenu=function(){return false;}");
                    }
                }
                catch (COMException)
                {
                    // A page without script (an error page, say) keeps its menu.
                }
            };
        }

        public bool ScriptErrorsSuppressed { get; set; }

        public bool IsWebBrowserContextMenuEnabled { get; set; } = true;
    }

    public class WebBrowserNavigateErrorEventArgs : EventArgs
    {
        public int statusCode;
    }

    public class UrlCancelEventArgs : CancelEventArgs
    {
        public string Url { get; set; }
    }

    /// <summary>The two events of the ActiveX browser's DWebBrowserEvents2 that are passed on.</summary>
    [ComImport, Guid("34A715A0-6587-11D0-924A-0020AFC7AC4D"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface DWebBrowserEvents2
    {
        [DispId(271)]
        void NavigateError([MarshalAs(UnmanagedType.IDispatch)] object pDisp, ref object url, ref object frame, ref object statusCode, ref bool cancel);

        [DispId(273)]
        void NewWindow3([MarshalAs(UnmanagedType.IDispatch)] ref object ppDisp, ref bool cancel, uint flags, [MarshalAs(UnmanagedType.BStr)] string urlContext, [MarshalAs(UnmanagedType.BStr)] string url);
    }

    public class WebBrowserHelper
    {
        private readonly WebBrowser browser;
        private EventSink sink;

        public WebBrowserHelper(WebBrowser browser)
        {
            this.browser = browser;
            // The ActiveX browser exists once a navigation starts; its events are joined then.
            browser.Navigating += (sender, e) => Connect();
        }

        public event EventHandler<CancelEventArgs> NewWindow;

        public event EventHandler<WebBrowserNavigateErrorEventArgs> OnWebError;

        private void Connect()
        {
            if (sink != null)
            {
                return;
            }
            sink = new EventSink(this);
            var container = (IConnectionPointContainer)(object)WebBrowserZoomInvoker.ActiveXOf(browser);
            Guid events = typeof(DWebBrowserEvents2).GUID;
            container.FindConnectionPoint(ref events, out IConnectionPoint point);
            point.Advise(sink, out int cookie);
        }

        [ComVisible(true), ClassInterface(ClassInterfaceType.None)]
        public sealed class EventSink : DWebBrowserEvents2
        {
            private readonly WebBrowserHelper helper;

            internal EventSink(WebBrowserHelper helper)
            {
                this.helper = helper;
            }

            public void NavigateError(object pDisp, ref object url, ref object frame, ref object statusCode, ref bool cancel)
            {
                helper.OnWebError?.Invoke(helper.browser, new WebBrowserNavigateErrorEventArgs { statusCode = Convert.ToInt32(statusCode) });
            }

            public void NewWindow3(ref object ppDisp, ref bool cancel, uint flags, string urlContext, string url)
            {
                var args = new UrlCancelEventArgs { Url = url };
                helper.NewWindow?.Invoke(helper.browser, args);
                cancel = args.Cancel;
            }
        }
    }

    public static class WebBrowserZoomInvoker
    {
        /// <summary>The WPF WebBrowser's ActiveX browser (IWebBrowser2), reached late-bound.</summary>
        internal static dynamic ActiveXOf(WebBrowser browser)
        {
            return typeof(WebBrowser).GetProperty("AxIWebBrowser2", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(browser);
        }

        /// <summary>The screen's DPI as a multiple of 96 on each axis.</summary>
        public static PointF GetCurrentDIPScale()
        {
            using (Graphics screen = Graphics.FromHwnd(IntPtr.Zero))
            {
                return new PointF(screen.DpiX / 96f, screen.DpiY / 96f);
            }
        }

        /// <summary>Zooms the page to zoom percent (OLECMDID_OPTICAL_ZOOM, without prompting).</summary>
        public static void SetZoom(WebBrowser browser, int zoom)
        {
            object value = zoom;
            object unused = IntPtr.Zero;
            ActiveXOf(browser).ExecWB(63, 2, ref value, ref unused);
        }

        /// <summary>
        /// Zooms each page the browser loads to the screen's scale as soon as it arrives, before
        /// the owner's own LoadCompleted zoom.
        /// </summary>
        public static void AddZoomInvoker(WebBrowser browser)
        {
            browser.Navigated += (sender, e) =>
            {
                try
                {
                    PointF scale = GetCurrentDIPScale();
                    SetZoom(browser, (int)(scale.X * scale.Y * 100));
                }
                catch (COMException)
                {
                    // A document that cannot zoom yet is zoomed by the owner once loaded.
                }
            };
        }
    }
}
