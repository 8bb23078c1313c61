using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace SpeedBall.Widget
{
    /// <summary>The tip that top-speed mode is on, beside the ball; it closes itself after three seconds.</summary>
    public class WSpeedModeTip : Window
    {
        private readonly DispatcherTimer closeTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(3) };

        public WSpeedModeTip()
        {
            WindowStyle = WindowStyle.None;
            AllowsTransparency = true;
            Background = Brushes.Transparent;
            ShowInTaskbar = false;
            Topmost = true;
            SizeToContent = SizeToContent.WidthAndHeight;
            Content = new Border
            {
                Background = Brushes.White,
                CornerRadius = new CornerRadius(4),
                Padding = new Thickness(10, 6, 10, 6),
                Child = new TextBlock { Text = "极速模式已开启" }
            };
            Loaded += (sender, e) =>
            {
                WndHelper.TieWnd(this, MainWindow.GetInstance());
                closeTimer.Start();
            };
            closeTimer.Tick += (sender, e) =>
            {
                closeTimer.Stop();
                Close();
            };
        }
    }
}
