using System;
using System.Windows;
using Microsoft.Win32;

namespace SpeedBall.Common
{
    /// <summary>
    /// The default sizes of the search panel and the message panel. A screen lower than
    /// SMALL_SCREEN_HEIGHT takes the small style. OnScreenSizeChanged is raised with the old and
    /// the new screen size when the display settings change it.
    /// </summary>
    public class LayoutManager
    {
        public const double SMALL_SCREEN_HEIGHT = 900;

        private static LayoutManager _instance;

        private Size screen;

        internal LayoutManager(Size screen)
        {
            this.screen = screen;
        }

        public event Action<Size, Size> OnScreenSizeChanged;

        /// <summary>Raised when a window opens that others should make way for; the int is always 0.</summary>
        public event Action<EMWindowType, int> OnNewWindowPoped;

        public static LayoutManager GetInstance()
        {
            if (_instance == null)
            {
                _instance = new LayoutManager(PrimaryScreen());
                SystemEvents.DisplaySettingsChanged += (sender, e) => _instance.SetScreenSize(PrimaryScreen());
            }
            return _instance;
        }

        public bool IsSmallStyle
        {
            get { return screen.Height < SMALL_SCREEN_HEIGHT; }
        }

        /// <summary>The ball's panel is 400 x 570 (480 high in the small style); the widget is taller.</summary>
        public Size GetDefaultSize_TextSearchView(EmUIPattern pattern)
        {
            if (pattern == EmUIPattern.Widget)
            {
                return new Size(400, IsSmallStyle ? 520 : 640);
            }
            return new Size(400, IsSmallStyle ? 480 : 570);
        }

        /// <summary>The message panel under the widget, 15 px narrower on each side.</summary>
        public Size GetDefaultSize_MessageView()
        {
            return new Size(370, IsSmallStyle ? 120 : 150);
        }

        public Size GetMessagePanelSize()
        {
            return GetDefaultSize_MessageView();
        }

        public void ResetTextSearchSize(Window window)
        {
            Size size = GetDefaultSize_TextSearchView(AppContext.GetInstance().UIPattern);
            window.Width = size.Width;
            window.Height = size.Height;
        }

        public void FireWindowPoped(EMWindowType type)
        {
            OnNewWindowPoped?.Invoke(type, 0);
        }

        internal void SetScreenSize(Size size)
        {
            Size old = screen;
            if (old == size)
            {
                return;
            }
            screen = size;
            OnScreenSizeChanged?.Invoke(old, size);
        }

        private static Size PrimaryScreen()
        {
            return new Size(SystemParameters.PrimaryScreenWidth, SystemParameters.PrimaryScreenHeight);
        }
    }
}
