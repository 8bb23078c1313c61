using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace SpeedBall.Widget
{
    /// <summary>
    /// Base of the message and guide windows. AnimatShow pins the host at PinLevel and fades the
    /// window in; it closes itself (IsAutoClosed) after ConfigFacade.MSG_DISPLAY_TIMEOUT minutes.
    /// AnimatClose fades it out and closes it; however it closes, the host is released and
    /// OnHideCompleted raised. With no host, nothing is pinned.
    /// </summary>
    public class MsgWindow : Window
    {
        private readonly DispatcherTimer closeTimer = new DispatcherTimer();
        private IUIPinup host;
        private bool closing;

        public MsgWindow()
        {
            closeTimer.Interval = TimeSpan.FromMinutes(ConfigFacade.MSG_DISPLAY_TIMEOUT);
            closeTimer.Tick += (sender, e) =>
            {
                IsAutoClosed = true;
                AnimatClose();
            };
        }

        public event EventHandler OnShowCompleted;

        public event EventHandler OnHideCompleted;

        public EmPinLevel PinLevel { get; set; } = EmPinLevel.OtherViewShow;

        /// <summary>True when the window closed itself on its timer rather than by the user.</summary>
        public bool IsAutoClosed { get; private set; }

        public void SetHost(IUIPinup host)
        {
            this.host = host;
        }

        public void AnimatShow()
        {
            host?.SetPinup(PinLevel);
            Opacity = 0;
            Show();
            Fade(1, () =>
            {
                closeTimer.Start();
                OnShowCompleted?.Invoke(this, EventArgs.Empty);
            });
        }

        public void AnimatClose()
        {
            if (closing)
            {
                return;
            }
            closing = true;
            closeTimer.Stop();
            Fade(0, Close);
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            closeTimer.Stop();
            host?.UnSetPinup(PinLevel);
            OnHideCompleted?.Invoke(this, EventArgs.Empty);
        }

        private void Fade(double to, Action completed)
        {
            var animation = new DoubleAnimation(to, TimeSpan.FromSeconds(0.3));
            animation.Completed += (sender, e) => completed();
            BeginAnimation(OpacityProperty, animation);
        }
    }
}
