/*
 * A singleton popup window that plays the "Storyboard_Show" resource on load, starts a close timer
 * once that animation completes, and plays "Storyboard_Hide" when the timer fires or a button asks
 * it to leave. The hide animation's completion closes the window and clears the shared instance.
 * While shown, it asks the host given to SetHost to pin at the OtherViewShow level, and each close
 * path releases that pin. The "not remind" action also turns the reminder setting off and sleeps
 * the office watcher.
 */
using Evritra.BigData;
using SpeedBall.Common;
using System;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Media.Animation;

namespace SpeedBall.SearchView
{
    /// <summary>
    /// OfficeReminder.xaml 的交互逻辑
    /// </summary>
    public partial class OfficeReminder : Window
    {
        /// <summary>
        /// Shared static window; GetInstance builds it lazily, while QueryInstance only reads it
        /// and returns null when none is open.
        /// </summary>
        private static OfficeReminder _instance;
        private Storyboard showWindow_Animation;
        private Storyboard hideWindow_Animation;
        private IUIPinup uihost;

        public static OfficeReminder GetInstance()
        {
            if (_instance == null)
            {
                _instance = new OfficeReminder();
            }
            return _instance;
        }

        internal static OfficeReminder QueryInstance()
        {
            return OfficeReminder._instance;
        }

        /// <summary>
        /// The 10 second value is only a field default; the constructor always replaces it.
        /// </summary>
        private TimeSpan timeInterval = TimeSpan.FromSeconds(10);
        private DispatcherTimer timer_CloseWindow = new DispatcherTimer();

        public OfficeReminder()
        {
            this.InitializeComponent();

            // ConfigFacade.MSG_DISPLAY_TIMEOUT is in minutes and replaces the 10 second default.
            timeInterval = TimeSpan.FromMinutes(ConfigFacade.MSG_DISPLAY_TIMEOUT);
            // For example, MSG_DISPLAY_TIMEOUT of 2 keeps the window up two minutes after the show
            // animation ends before auto-hiding.
            timer_CloseWindow.Interval = timeInterval;
            timer_CloseWindow.Tick += Timer_CloseWindow_Tick;
        }

        private void Timer_CloseWindow_Tick(object sender, EventArgs e)
        {
            BigDataMethod.reportEvent(BigDataEvritraWelcomePageEvent.消息提醒自动消失, null, null, null, null, null, null);
            hideWindow_Animation.Begin();
            timer_CloseWindow.Stop();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            WndHelper.TieWnd(this, MainWindow.GetInstance(), true);

            if (uihost != null)
            {
                uihost.SetPinup(EmPinLevel.OtherViewShow);
            }

            // Storyboards are looked up and their Completed handlers attached only once, so a
            // repeated Loaded does not subscribe twice.
            if (showWindow_Animation == null)
            {
                showWindow_Animation = this.Resources["Storyboard_Show"] as Storyboard;
                showWindow_Animation.Completed += ShowWindow_Animation_Completed;
            }

            if (hideWindow_Animation == null)
            {
                hideWindow_Animation = this.Resources["Storyboard_Hide"] as Storyboard;
                hideWindow_Animation.Completed += HideWindow_Animation_Completed;
            }

            showWindow_Animation.Begin();
        }

        private void HideWindow_Animation_Completed(object sender, EventArgs e)
        {
            uihost?.UnSetPinup(EmPinLevel.OtherViewShow);
            this.Close();
            // Clearing the static after Close lets the next GetInstance build a fresh window,
            // since a closed WPF Window cannot be shown again.
            _instance = null;
        }

        private void ShowWindow_Animation_Completed(object sender, EventArgs e)
        {
            timer_CloseWindow.Start();
        }

        private void Close_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            BigDataMethod.clickEvent(BigDataEvritraWelcomePageEvent.点击关闭, null, null, null, null, null, null);

            // Stopping the timer first keeps Tick from starting the hide animation a second time
            // during the fade.
            timer_CloseWindow.Stop();

            if (uihost != null)
            {
                uihost.UnSetPinup(EmPinLevel.OtherViewShow);
            }

            hideWindow_Animation.Begin();
        }
        internal void SetHost(IUIPinup host)
        {
            uihost = host;
        }

        internal void HideWindow()
        {
            // Closes at once without the hide animation.
            uihost.UnSetPinup(EmPinLevel.OtherViewShow);
            this.Close();
            _instance = null;
        }

        private void CloseWindow(bool usingAnimation, bool clearInstance, bool unSetPinup = true)
        {
            // With animation, the hide storyboard's completion handler later unpins, closes and
            // clears the instance as well.
            if (usingAnimation)
            {
                hideWindow_Animation?.Begin();
            }
            else
            {
                this.Close();
            }

            if (unSetPinup)
            {
                uihost.UnSetPinup(EmPinLevel.OtherViewShow);
            }

            if (clearInstance)
            {
                _instance = null;
            }
        }

        private void NotRemind_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            BigDataMethod.clickEvent(BigDataEvritraWelcomePageEvent.点击不再提醒, null, null, null, null, null, null);

            timer_CloseWindow.Stop();

            AppContext.GetInstance().ShowOfficeReminder = false;
            EvritraBusiness.SetOfficeReminderActiveMode(false);
            // 240 minutes is four hours.
            WatcherOffice.GetInstance().SleepMinutes(240);
            hideWindow_Animation.Begin();
        }

        private void ShowSearch_Click(object sender, RoutedEventArgs e)
        {
            BigDataMethod.clickEvent(BigDataEvritraWelcomePageEvent.点击立即查找, null, null, null, null, null, null);

            timer_CloseWindow.Stop();

            if (uihost != null)
            {
                uihost.UnSetPinup(EmPinLevel.OtherViewShow);
            }

            // Closes directly, skipping the hide animation.
            this.Close();
            _instance = null;
        }
    }
}
