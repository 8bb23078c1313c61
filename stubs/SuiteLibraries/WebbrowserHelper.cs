// Stand-in for the maker's WebbrowserHelper library, which hooks the IE WebBrowser control's
// COM host interfaces and events. Those are Windows-only: this stand-in keeps the settings and
// reads the screen's DPI scale; it raises no events and does not zoom.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Controls;

namespace WebbrowserHelper
{
    public class WebBrowserHostUIHandler
    {
        public WebBrowserHostUIHandler(WebBrowser browser)
        {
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

    public class WebBrowserHelper
    {
        public WebBrowserHelper(WebBrowser browser)
        {
        }

        public event EventHandler<CancelEventArgs> NewWindow;

        public event EventHandler<WebBrowserNavigateErrorEventArgs> OnWebError;
    }

    public static class WebBrowserZoomInvoker
    {
        /// <summary>The screen's DPI as a multiple of 96 on each axis.</summary>
        public static PointF GetCurrentDIPScale()
        {
            using (Graphics screen = Graphics.FromHwnd(IntPtr.Zero))
            {
                return new PointF(screen.DpiX / 96f, screen.DpiY / 96f);
            }
        }

        public static void SetZoom(WebBrowser browser, int zoom)
        {
        }

        public static void AddZoomInvoker(WebBrowser browser)
        {
        }
    }
}
