/*
 * Single, lazily created window that, once its native handle exists, is made a child of the text
 * search view's window and hosts a browser created by CefWindow. Creating the singleton does not
 * show it; HostCef shows it, and that first Show raises OnSourceInitialized.
 */
namespace SpeedBall.Widget
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;

    public partial class WCefWinWrap : System.Windows.Window
    {
        private static WCefWinWrap instance;

        private WCefWinWrap()
        {
            this.InitializeComponent();
        }

        internal static WCefWinWrap GetInstance()
        {
            if (instance == null)
            {
                instance = new WCefWinWrap();
            }
            return instance;
        }

        internal void HostCef()
        {
            base.Show();
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            // The handle is captured first because the style and parenting calls below need it,
            // and a WPF window has its native handle only from OnSourceInitialized onward.
            this.Handle = new System.Windows.Interop.WindowInteropHelper(this).Handle;
            WndHelper.SetExPopupStyle(this);
            base.OnSourceInitialized(e);
            WndHelper.SetParent(this.Handle, WTextSearchView.GetInstance().Handle);
            SpeedBall.Controls.CefWindow instance = SpeedBall.Controls.CefWindow.GetInstance();
            // The browser is placed in a fixed rectangle at x 1000, y 0, 400 wide and 300 high.
            instance.CreateBrowserWindow(Window.GetWindow(this), new System.Windows.Rect(1000.0, 0.0, 400.0, 300.0));
            WndHelper.SetExStyle(this.Handle, WindowsStyleAPI.ExtendedWindowStyles.WS_EX_NOACTIVATE);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        public IntPtr Handle {
            get;
            internal set;
        }
    }
}
