/*
 * Keeps the shared WebWindow over this control's area of its owner window: shown while the control
 * is visible, hidden otherwise. BindWebBrowser must be called first, since until owner is set
 * nothing is shown, hidden or placed. Deactivation of the web window is passed on as WinDeactived,
 * and the static Nav methods load pages into that same shared window.
 */
using System.Windows;
using System.Windows.Controls;

namespace SpeedBall.Controls
{
    /// <summary>
    /// The independent panel's web pane: a placeholder that keeps the IE WebWindow over its own
    /// area of the owner window while it is visible, and raises WinDeactived when that window
    /// loses activation.
    /// </summary>
    public class UCWebBrowser : UserControl
    {
        /// <summary>
        /// Null until BindWebBrowser.
        /// </summary>
        private Window owner;

        public UCWebBrowser()
        {
            IsVisibleChanged += (sender, e) => ShowWeb(IsVisible);
            SizeChanged += (sender, e) => ResiteLocation();
        }

        public event RoutedEventHandler WinDeactived;

        public void BindWebBrowser(Window owner)
        {
            this.owner = owner;
            WebWindow web = WebWindow.GetInstance();
            web.Owner = owner;
            web.ShowInTaskbar = false;
            web.WindowStyle = WindowStyle.None;
            web.Deactivated += (sender, e) => WinDeactived?.Invoke(this, new RoutedEventArgs());
        }

        public void ResiteLocation()
        {
            // Nothing is placed until the control is bound and connected to a presentation source.
            if (owner == null || PresentationSource.FromVisual(this) == null)
            {
                return;
            }
            // The control's offset inside owner is added to owner's position: with owner at (100,
            // 50) and an offset of (10, 40), the web window goes to (110, 90) at this control's
            // size.
            Point at = TranslatePoint(new Point(0, 0), owner);
            WebWindow web = WebWindow.GetInstance();
            web.Left = owner.Left + at.X;
            web.Top = owner.Top + at.Y;
            web.Width = ActualWidth;
            web.Height = ActualHeight;
        }

        public bool IsWebOver()
        {
            return WebWindow.GetInstance().IsMouseOver;
        }

        public bool IsWndActived()
        {
            return WebWindow.GetInstance().IsActive;
        }

        /// <summary>True when the web window or its browser has the foreground.</summary>
        public bool CheckWndFocused()
        {
            var foreground = WindowsHelper.GetForegroundWindow();
            // Either handle counts, so the panel reads as focused whether the outer window or its
            // browser holds the foreground.
            return foreground == WebWindow.GetInstance().GetWndHandle() || foreground == WebWindow.GetInstance().GetBrowserWnd();
        }

        /// <summary>Opens the home page inside the panel.</summary>
        public static void NavDefaultUrl()
        {
            WebWindow.GetInstance().Nav(EvritraBusiness.URL_xiangxiu);
        }

        public static void NavUrl_Calender()
        {
            WebWindow.GetInstance().Nav(EvritraBusiness.URL_Calender);
        }

        public static void NavUrl_Weather()
        {
            WebWindow.GetInstance().Nav(EvritraBusiness.URL_Weather);
        }

        private void ShowWeb(bool visible)
        {
            if (owner == null)
            {
                return;
            }
            if (visible)
            {
                // Placed before Show so the window appears at this control's current spot.
                ResiteLocation();
                WebWindow.GetInstance().Show();
            }
            else
            {
                WebWindow.GetInstance().Hide();
            }
        }
    }
}
