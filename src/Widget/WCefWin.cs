/*
 * Window that hosts a browser created through the CelWrap native wrapper for CEF. When loaded, it
 * starts a background STA thread that initializes CEF, registers a static callback, creates a
 * child browser inside this window and then runs the message loop. The id returned by creation is
 * kept in nBrowserId, which the buttons use to run script or call the devtool function, the size
 * handler uses to resize the browser, and the close button uses to post a close message. The
 * callback answers requests coming back from the native side.
 */
namespace SpeedBall.Widget
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Threading;
    using System.Web;
    using System.Windows;
    using System.Windows.Annotations;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Ink;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Effects;
    using System.Windows.Media.Media3D;
    using System.Windows.Media.TextFormatting;

    public partial class WCefWin : System.Windows.Window
    {
        /// <summary>
        /// The delegate is held in a static field so it stays reachable for the garbage collector
        /// while native code keeps its function pointer. A delegate held only in a local could be
        /// collected while CEF may still call it.
        /// </summary>
        public static CelWrap.delegate_fp_cef_wraper_callback static_callback;

        public WCefWin()
        {
            this.InitializeComponent();
        }

        private void button_Click(object sender, RoutedEventArgs e)
        {
            base.Title = "cef title";
            AnimationTimeline animation = new DoubleAnimation { From = 150.0, To = 320.0, Duration = TimeSpan.FromSeconds(5.0) };
            this.button.BeginAnimation(FrameworkElement.WidthProperty, animation);
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            CelWrap.cef_wraper_run_js(this.nBrowserId, "alert(123456);");
        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {
            CelWrap.cef_wraper_show_devtool(this.nBrowserId);
        }

        private void btnclose_Click(object sender, RoutedEventArgs e)
        {
            // Closing the browser ends its message loop, so the browser thread shuts CEF down.
            MessageHelper.PostMessage(new IntPtr(this.nBrowserId), (int)WM.CLOSE, IntPtr.Zero, IntPtr.Zero);
            base.Close();
        }

        /// <summary>
        /// For category 5 it writes a fixed reply into response and runs a script in the calling
        /// browser, yet still returns 0. For category 7 it opens content with the system's default
        /// handler only when content parses as an absolute http or https URI, and it returns 1
        /// whether or not anything was opened. Every other category returns 0.
        /// </summary>
        private static int cef_callback(int browserhandle, int category, string content, IntPtr response)
        {
            if (category == 5)
            {
                CelWrap.WriteResponse(response, "0000");
                CelWrap.cef_wraper_run_js(browserhandle, "alert(123)");
            }
            else if (category == 7)
            {
                Uri uri;
                if (Uri.TryCreate(content, UriKind.Absolute, out uri) && ((uri.Scheme == Uri.UriSchemeHttp) || (uri.Scheme == Uri.UriSchemeHttps)))
                {
                    Process.Start(uri.AbsoluteUri);
                }
                return 1;
            }
            return 0;
        }

        public IntPtr GetBrowserWnd()
        {
            return new IntPtr(this.nBrowserId);
        }

        public IntPtr GetWndHandle()
        {
            return new System.Windows.Interop.WindowInteropHelper(this).Handle;
        }

        public int nBrowserId { get; set; }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Window window = Window.GetWindow(this);
            IntPtr handle = new System.Windows.Interop.WindowInteropHelper(window).Handle;
            string loadUrl = "https://www.bilibili.com/";
            // Builds the JSON layout the wrapper reads, in which the browser starts 20 below the
            // top and is 50 shorter than the window. For example, an 800 by 600 window gives width
            // 800 and height 550. The doubled braces produce literal braces in string.Format.
            string windowparam = string.Format("{{\"x\":0, \"y\" : 20, \"width\" : {0}, \"height\" : {1}, \"style\" : {2}}}", (int) window.Width, ((int) window.Height) - 50, CelWrap.CEF_WRAPPER_WINDOW_STYLE_CHIILD);
            string cef_cmd = Environment.CommandLine + "  --multi_threaded_message_loop";
            // Init, callback registration and browser creation must run in this order on one
            // background thread, which then blocks in the message loop and shuts CEF down after it.
            Thread thread = new Thread(delegate () {
                CelWrap.cef_wraper_init(cef_cmd, "");
                static_callback = new CelWrap.delegate_fp_cef_wraper_callback(WCefWin.cef_callback);
                CelWrap.cef_wraper_set_callback(static_callback);
                this.nBrowserId = CelWrap.cef_wraper_create_browser(loadUrl, handle, windowparam);
                CelWrap.cef_wraper_run_messageloop();
                CelWrap.cef_wraper_run_shutdown();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Nothing to resize until the browser thread has created the browser.
            if (this.nBrowserId == 0)
            {
                return;
            }
            // Resizes the native browser window to the window's size, 50 shorter as when it was
            // created; its position is kept.
            WindowsHelper.SetWindowPos(new IntPtr(this.nBrowserId), IntPtr.Zero, 0, 0, (int) base.Width, ((int) base.Height) - 50, 0x42);
        }
    }
}
