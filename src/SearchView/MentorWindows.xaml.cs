/*
 * A single shared popup window, tied to the main window, that plays a show animation, waits, then
 * plays a hide animation and goes away. CreateInstance builds the instance on demand and
 * QueryInstance returns it or null. While shown it asks the host, given through SetHost, to hold
 * its pin level, and releases it on each way out. The mouse over the window pauses the countdown.
 * Closing only hides the window, unless HideWindow has dropped the shared reference first.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Media.Animation;

using SpeedBall.Common;

namespace SpeedBall.SearchView
{
    /// <summary>
    /// MentorWindows.xaml 的交互逻辑
    /// </summary>
    public partial class MentorWindows : Window
    {
        /// <summary>
        /// Stays null until SetHost; with no host no pin calls are made, and SetHost must come
        /// before Loaded for SetPinup to run.
        /// </summary>
        private IUIPinup uihost = null;
        /// <summary>
        /// Set by CreateInstance and cleared only by HideWindow; OnClosing compares against it to
        /// decide whether a close is only a hide.
        /// </summary>
        private static MentorWindows _instance = null;
        /// <summary>
        /// Created in Window_Loaded; the close paths call Stop on it directly, while the mouse
        /// handlers check for null first.
        /// </summary>
        private DispatcherTimer timer_CloseWindow = null;
        private Storyboard showWindow_Animation = null;
        private Storyboard hideWindow_Animation = null;
        /// <summary>
        /// MentorWindow窗口如果存在，则返回一个引用，否则，返回null
        /// 说明：LazyLoad未加载前，不存在该窗口，返回null，如果实例存在，返回实例的引用
        /// </summary>
        /// <returns>一个MentorWindow引用或者null</returns>
        public static MentorWindows QueryInstance()
        {
            return _instance;
        }
        /// <summary>
        /// MentorWindow窗口如果不存在，则创建一个窗口实例，否则，返回_instance.
        /// 说明：LazyLoad会新建一个实例，如果已经创建实例，直接返回该实例。
        /// </summary>
        /// <returns>一个MentorWindow引用</returns>
        public static MentorWindows CreateInstance()
        {
            if(_instance == null)
            {
                _instance = new MentorWindows();
            }
            return _instance;
        }

		/// <summary>
		/// Wait before the hide animation starts; once the mouse has left the window, the timer
		/// uses 5 seconds instead.
		/// </summary>
		private TimeSpan timeInterval = TimeSpan.FromSeconds(10);
        /// <summary>
        /// 构造函数
        /// </summary>
        protected MentorWindows()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Loaded事件的消息响应函数，关联到MainWindow界面
        /// 说明：MainWindow关联UI接口IUIPinup，即如果
        /// 此Window退出后，MainWindow要SetPinup调用；
        /// 此Window显示有显示动画，Loaded消息处理程序关联动画结束事件消息处理程序，动画结束事件消息处理程序，关联到一个Timer事件函数
        /// 到结束时间，关闭此Window，然后，MainWindow会UnSetPinup调用
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            WndHelper.TieWnd(this, MainWindow.GetInstance(), true);
            timer_CloseWindow = new DispatcherTimer();
            timer_CloseWindow.Interval = timeInterval;
            timer_CloseWindow.Tick += new EventHandler(Timer_CloseWindow_Tick);
            if(uihost != null)
            {
                uihost.SetPinup(EmPinLevel.OtherViewShow);
            }
            // The storyboards are looked up and their Completed handlers added only once, so a
            // repeated Loaded does not subscribe twice.
            if (showWindow_Animation == null)
            {
                showWindow_Animation = this.Resources["Storyboard_Show"] as Storyboard;
                showWindow_Animation.Completed += new EventHandler(ShowWindow_Animation_Completed);
            }
            if (hideWindow_Animation == null)
            {
                hideWindow_Animation = this.Resources["Storyboard_Hide"] as Storyboard;
                hideWindow_Animation.Completed += new EventHandler(HideWindow_Animation_Completed);
            }
            showWindow_Animation.Begin();
        }
        /// <summary>
        /// The automatic path: the close ends in a hide for the shared instance, and the pin level
        /// is released after it.
        /// </summary>
        private void HideWindow_Animation_Completed(object sender, EventArgs e)
        {
            Close();
            if (uihost != null)
            {
                uihost.UnSetPinup(EmPinLevel.OtherViewShow);
            }
        }
        private void ShowWindow_Animation_Completed(object sender, EventArgs e)
        {
            // The countdown begins only after the show animation ends.
            timer_CloseWindow.Start();
        }
        private void Timer_CloseWindow_Tick(object sender, EventArgs e)
        {
            // Stopped first so the tick fires once per countdown.
            timer_CloseWindow.Stop();
            hideWindow_Animation.Begin();
        }
        /// <summary>
        /// 提供给外部类设置接口IUIPinup
        /// </summary>
        /// <param name="host"></param>
        public void SetHost(IUIPinup host)
        {
            uihost = host;
        }
        /// <summary>
        /// 重载OnClosing事件，当调用Close方法时，隐藏Window，不退出
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Close only hides the shared instance, so it can be shown again. A window that
            // HideWindow has let go of really closes.
            e.Cancel = _instance == this;
            // Hide runs whether or not the close was cancelled.
            Hide();
        }
        /// <summary>
        /// 右上角关闭按钮
        /// 说明：关闭窗口，然后调用IUIPinup接口UnSetPinup
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Closes at once, skipping the hide animation, and stops the countdown so a later tick
            // cannot start that animation.
            timer_CloseWindow.Stop();
            Close();
            if (uihost != null)
            {
                uihost.UnSetPinup(EmPinLevel.OtherViewShow);
            }
        }
        /// <summary>
        /// 左键点击图片区域事件
        ///  说明：关闭窗口，然后调用IUIPinup接口UnSetPinup
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            timer_CloseWindow.Stop();
            Close();
            if (uihost != null)
            {
                uihost.UnSetPinup(EmPinLevel.OtherViewShow);
            }
        }
        /// <summary>
        /// 隐藏窗口
        /// </summary>
        public void HideWindow()
        {
            timer_CloseWindow.Stop();
            // Unlike the other paths, this first drops the shared reference, so the window really
            // closes and the next CreateInstance builds a new one.
            _instance = null;
            Close();
            if (uihost != null)
            {
                uihost.UnSetPinup(EmPinLevel.OtherViewShow);
            }
        }
        /// <summary>
        /// 鼠标进入界面事件响应函数
        /// </summary>
        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            if (timer_CloseWindow != null)
            {
                Console.WriteLine("MentorWin_MouseEnter");
                timer_CloseWindow.Stop();
            }
        }
        /// <summary>
        /// 鼠标离开界面事件响应函数
        /// </summary>
        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            if (timer_CloseWindow != null)
            {
                Console.WriteLine("MentorWin_MouseLeave");
                // Mouse leave restarts the countdown with 5 seconds, and the timer keeps that
                // interval for later starts.
                timer_CloseWindow.Interval = TimeSpan.FromSeconds(5);
                timer_CloseWindow.Start();
            }
        }
    }
}
