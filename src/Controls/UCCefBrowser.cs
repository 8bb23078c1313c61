using System;
using System.Windows;
using System.Windows.Controls;

namespace SpeedBall.Controls
{
    /// <summary>
    /// The widget's web pane: a placeholder that keeps the shared CefWindow browser window over
    /// its own area of the screen, shows and hides it, and passes on its activation and mouse
    /// events, which arrive on the browser's thread.
    /// </summary>
    public class UCCefBrowser : UserControl
    {
        public UCCefBrowser()
        {
            CefWindow.GetInstance().OnActiveChanged += active => OnWinActivedThread?.Invoke(active);
            CefWindow.GetInstance().OnMouseEnter += enter => OnMouseEnterThread?.Invoke(enter);
            // Links the page opens go to the default browser.
            CefWindow.GetInstance().OnUrlOpen += url => Dispatcher.BeginInvoke(new Action(() => EvritraBusiness.RunCommand("cmd_web", url)));
            SizeChanged += (sender, e) => UpdateUILayout();
            // The browser is a separate native window: it follows this pane's visibility, and a
            // page that finishes loading while the pane is up is shown then.
            IsVisibleChanged += (sender, e) => ShowWeb();
            CefWindow.GetInstance().OnLoaded += code => Dispatcher.BeginInvoke(new Action(ShowWeb));
        }

        private void ShowWeb()
        {
            if (IsVisible)
            {
                CefShow();
            }
            else
            {
                CefHide(EmHideReason.Force);
            }
        }

        public event Action<bool> OnWinActivedThread;

        public event Action<bool> OnMouseEnterThread;

        /// <summary>Moves the browser window over this control, in screen pixels.</summary>
        public void UpdateUILayout()
        {
            if (PresentationSource.FromVisual(this) == null)
            {
                return;
            }
            Point topLeft = PointToScreen(new Point(0, 0));
            Point bottomRight = PointToScreen(new Point(ActualWidth, ActualHeight));
            CefWindow.GetInstance().SetLocation(new Rect(topLeft, bottomRight));
        }

        public void ResiteLocation()
        {
            UpdateUILayout();
        }

        public void CefShow()
        {
            UpdateUILayout();
            CefWindow.GetInstance().ShowWindow(true);
        }

        public void CefHide(EmHideReason reason)
        {
            CefWindow.GetInstance().ShowWindow(false);
        }

        public bool IsWndActived()
        {
            return CefWindow.GetInstance().IsWndActived();
        }

        /// <summary>The panel's size follows the pattern, so the browser is placed again.</summary>
        public void CefRefreshMode()
        {
            UpdateUILayout();
        }

        public void CefRefreshSkin()
        {
            UpdateUILayout();
        }

        /// <summary>Keeps the browser at the desktop's level with the widget, or releases it.</summary>
        public void InsertToDesktop(bool value)
        {
            if (value)
            {
                WndHelper.InsertToDesktop(CefWindow.GetInstance().Handle);
            }
            else
            {
                WndHelper.UnInsertToDesktop(CefWindow.GetInstance().Handle);
            }
        }
    }
}
