/*
 * A popup panel tied to the search widget window that shows a status text, a memory clean ("speed
 * up") control and, where supported, a game setting button. GetInstance hands out a single
 * instance, which hides in ball mode, shows and repositions in widget mode, and hides while a
 * WMessageBubble carries an incoming message. Pressing speed up starts a looping rocket animation
 * and a clean through Accelerater. One second after the clean-complete event the panel stops the
 * animation, shows the freed amount and picks the normal or deep speed-up button by comparing the
 * memory ratio with 65.
 */
using Evritra.BigData;
using SpeedBall.Common;
using SpeedBall.Model;
using SpeedBall.ViewModel;
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace SpeedBall.Widget
{
    /// <summary>
    /// WMessageView.xaml 的交互逻辑
    /// </summary>
    public partial class WMessageView : Window, IMessage
    {
        /// <summary>
        /// Wait between the clean-complete event and showing the result.
        /// </summary>
        const int DelayMilliSeconds = 1000;
        /// <summary>
        /// Wait before a finished panel returns to its idle state when memory is at or below the
        /// threshold.
        /// </summary>
        const int recoverMilliSeconds = 1000;
        /// <summary>
        /// After a clean, a memory ratio above this offers the deep speed-up button instead of the
        /// normal one.
        /// </summary>
        const int MemoryThreshole = 65;
        /// <summary>
        /// Backing field for GetInstance; button_Click clears it, so the next call builds a new
        /// window.
        /// </summary>
        static WMessageView _instance;

        [DllImport("user32.dll")]
        static extern bool InvalidateRect(IntPtr hWnd, IntPtr lpRect, bool bErase);
        /// <summary>
        /// 系统加速动画
        /// </summary>
        Storyboard sbSpeedUpAnimat = new Storyboard();

        /// <summary>
        /// Chooses which button MemorySwitch shows: OverValue shows only the deep speed-up button,
        /// UnderOrEqualValue only the normal one.
        /// </summary>
        enum MemoryValue
        {
            OverValue,
            UnderOrEqualValue
        }

        /// <summary>
        /// The three display states of the speed-up area that AccelerateSwitch moves between: idle,
        /// in progress and finished.
        /// </summary>
        enum AccelerateStatus
        {
            Accelerate,
            Accelerating,
            Accelerated,
        }


        /// <summary>
        /// Result of the last comparison in SelectButton; starts at UnderOrEqualValue.
        /// </summary>
        MemoryValue currentMemory = MemoryValue.UnderOrEqualValue;
       

        
        public WMessageView()
        {
            InitializeComponent();
            Loaded += WMessageView_Loaded;
            Unloaded += WMessageView_Unloaded;

        }



        /// <summary>
        /// Creates the panel on first use and returns that same instance afterwards until the close
        /// button resets it.
        /// </summary>
        public static WMessageView GetInstance()
        {
            if (_instance == null)
            {
                _instance = new WMessageView();
            }


            return _instance;
        }

        protected override void OnSourceInitialized(System.EventArgs e)
        {
            // The popup style is applied here because the window handle exists only from this
            // point on; the owner is the text search view.
            WndHelper.SetExPopupStyle(this);
            Owner = MainWindow.GetTextSearchView();
            base.OnSourceInitialized(e);
        }


        void SetGameButton()
        {
            if (AppContext.GetInstance().IsSupportGameSetting)
            {
                btnGame.Visibility = Visibility.Visible;
               
            }
           

        }
        private void WMessageView_Loaded(object sender, RoutedEventArgs e)
        {
            SetGameButton();
            var size = LayoutManager.GetInstance().GetDefaultSize_MessageView();

            Width = size.Width;
            Height = size.Height;
            // Runs after sizing, so the placement uses the final width and height.
            WndHelper.TieToWidgetWndForMessageView(this, WTextSearchView.GetInstance());
            LoadWaveAnimat();

            // Both subscriptions are removed in Unloaded, so a closed panel stops reacting to
            // cleans and screen changes.
            Accelerater.GetInstance().OnCleanComplate += WMessageView_OnCleanComplate;
            LayoutManager.GetInstance().OnScreenSizeChanged += WMessageView_OnScreenSizeChanged;
        }

        private void WMessageView_Unloaded(object sender, RoutedEventArgs e)
        {
            Accelerater.GetInstance().OnCleanComplate -= WMessageView_OnCleanComplate;
            LayoutManager.GetInstance().OnScreenSizeChanged -= WMessageView_OnScreenSizeChanged;
        }

        /// <summary>
        /// Uses GetMessagePanelSize, not the default size used on load, then re-ties the position
        /// to the widget window.
        /// </summary>
        private void WMessageView_OnScreenSizeChanged(System.Windows.Size arg1, System.Windows.Size arg2)
        {
            var size = LayoutManager.GetInstance().GetMessagePanelSize();

            Width = size.Width;
            Height = size.Height;
            ResiteLocation();
        }

        public void OnSetPattern(EmUIPattern pattern)
        {
            // Any pattern other than Ball is treated as widget mode.
            if (pattern == EmUIPattern.Ball)
            {
                Hide();
            }
            else//UIPattern == EmUIPattern.Widget
            {
                Show();
                ResiteLocation();
            }
        }

        public void SetInformation(string msg)
        {
            txtInfo.Text = msg;
        }

        public void ShowMessage()
        {
        }

        /// <summary>
        /// Each incoming message gets a new bubble; the panel hides while the bubble is up, and the
        /// bubble's Closing handler calls ShowBody to bring it back.
        /// </summary>
        public void ShowRevicedMsg(MessageViewModel mvm)
        {
            WMessageBubble winMsg = new WMessageBubble();
            winMsg.SetMsgData(mvm);
            winMsg.SetHost(this);

            HideBody();

            winMsg.AnimatShow();
        }

        internal void HideBody()
        {
            Visibility = Visibility.Hidden;
        }

        internal void ShowBody()
        {
            // In ball mode the panel stays hidden after a bubble closes, in line with OnSetPattern
            // hiding it there.
            if (AppContext.GetInstance().UIPattern == EmUIPattern.Widget)
            {
                Visibility = Visibility.Visible;
            }
            
                
        }

        void NoTopMost()
        {
            txtInfo.Text = "";
            this.Topmost = false;

        }

        private void button_Click(object sender, RoutedEventArgs e)
        {
            // A closed WPF window cannot be shown again, so clearing _instance lets GetInstance
            // create a fresh one.
            this.Close();
            _instance = null;
        }

        internal void ResiteLocation()
        {
            WndHelper.TieToWidgetWndForMessageView(this, WTextSearchView.GetInstance());
        }

        private void button_Copy_Click(object sender, RoutedEventArgs e)
        {

        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {

        }

        private void Button_Speedup(object sender, RoutedEventArgs e)
        {

            // Starts a clean without switching to the accelerating state or starting the
            // animation; the completion handler still stops the storyboard and shows the result.
            Accelerater.GetInstance().StartClear(EmAccelerater.MessageView);

        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {

        }

       
        private void WMessageView_OnCleanComplate(EmAccelerater acc, ulong obj)
        {
            LogHelper.WriteLog("Messagebox 加速完成");
            // Only a clean started from this panel shows its result here.
            if (acc != EmAccelerater.MessageView)
                return;
            //计算释放出的内存
            string memValue = CalcMemoryValue(obj);
            // The text is computed at once, but stopping the animation, the state change and the
            // result text wait one second on DelayWorker.
            DelayWorker.DelayInvoke(DelayMilliSeconds, new Action(() =>
                {
                    sbSpeedUpAnimat.Stop();
                    AccelerateSwitch(AccelerateStatus.Accelerated);

                    //恢复释放内存值的描述
                    SettingCleanMemoryValue(memValue);



                }));
        }

        /// <summary>
        /// Converts a freed byte count to text by whole-number division in the largest unit it
        /// strictly exceeds: 3,221,225,472 gives 3GB, 1,572,864 gives 1MB (1.5 truncated), 2,048
        /// gives 2KB, and exactly 1024 stays "1024 B".
        /// </summary>
        private string CalcMemoryValue(ulong result)
        {
            // A count above long.MaxValue turns negative in this cast and falls into the
            // zero-or-less branch.
            long memValue = (long)result;

            string memStr = string.Empty;
            if (memValue > 1024 * 1024 * 1024)
            {
                memStr = (memValue / 1024 / 1024 / 1024).ToString() + "GB";
            }
            else if (memValue > 1024 * 1024)
            {
                memStr = (memValue / 1024 / 1024).ToString() + "MB";
            }
            else if (memValue > 1024)
            {
                memStr = (memValue / 1024).ToString() + "KB";
            }
            else if (memValue <= 0)
            {
                // Zero or negative input gives a random whole number from 300 to 998 followed by
                // KB, because the upper bound of Next is exclusive.
                memStr = new System.Random().Next(300, 999).ToString() + "KB";
            }
            else
            {
                memStr = memValue.ToString() + " B";
            }

            LogHelper.WriteLog("Messagebox 清理掉内存" + memStr);

            return memStr;

        }

        private void RecoverUI()
        {
            //切换显示状态，将进度条变为加速按钮
            AccelerateSwitch(AccelerateStatus.Accelerate);
        }

        private void btnSpeed_Click(object sender, RoutedEventArgs e)
        {
            // The display switches and the animation starts before the clean is requested, so the
            // panel is already in its accelerating state when the completion event arrives.
            Speedup();
            Accelerater.GetInstance().StartClear(EmAccelerater.MessageView);
            BigDataMethod.clickEvent("S0009",
                "mode",
                EvritraBusiness.BigDataGetMode(), null, null, null, null);
        }

        private void LoadWaveAnimat()
        {

            // 设置加速动效
            sbSpeedUpAnimat.Completed += SbWaveAnimat_Completed;
            // Builds eleven keyframe animations for the images rocket_000 to rocket_010, each
            // setting rect2's Fill at i*40 ms, so frame 3 appears at 120 ms and the last at 400
            // ms.
            for (int i = 0; i < 11; i++)
            {
                var url = "pack://application:,,,/SkinImage/Speedup/rocket_0" + string.Format("{0:00}", i) + ".png";

                var logoUri = new Uri(url, UriKind.RelativeOrAbsolute);

                var frameAnimation = new ObjectAnimationUsingKeyFrames();
                ImageBrush ib = new ImageBrush();
                BitmapImage bmp = new BitmapImage(new Uri(url));
                ib.ImageSource = bmp;
                frameAnimation.KeyFrames.Add(new DiscreteObjectKeyFrame()
                {
                    KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(i * 40)),
                    Value = ib
                });

                Storyboard.SetTargetProperty(frameAnimation, new PropertyPath("(Rectangle.Fill)"));
                Storyboard.SetTarget(frameAnimation, rect2);
                this.sbSpeedUpAnimat.Children.Add(frameAnimation);
                // Forever makes the whole storyboard loop until the clean-complete handler stops
                // it; setting it inside the loop just reassigns the same value on each pass.
                sbSpeedUpAnimat.RepeatBehavior = RepeatBehavior.Forever;
            }

        }



        private void SbWaveAnimat_Completed(object sender, EventArgs e)
        {
        }

        private void Speedup()
        {
            AccelerateSwitch(AccelerateStatus.Accelerating);

            sbSpeedUpAnimat.Begin();
        }



        private void btnSpeedDeep_Click(object sender, RoutedEventArgs e)
        {
            LogHelper.WriteLog("Messsage win 点击深度加速");
            // Hands the deep clean to the cmd_deep command without waiting for it, then returns
            // straight to the idle state with the normal button showing.
            EvritraBusiness.RunCommand("cmd_deep", null);
            this.btnSpeedDeep.Visibility = Visibility.Hidden;
            this.btnSpeed.Visibility = Visibility.Visible;

            AccelerateSwitch(AccelerateStatus.Accelerate);


        }


        /// <summary>
        /// Each state shows exactly one of accelerate, accelecrating and accelecrated; only
        /// Accelerating also hides both speed-up buttons, and only Accelerated goes on to pick a
        /// button through SelectButton.
        /// </summary>
        private void AccelerateSwitch(AccelerateStatus status)
        {
            switch (status)
            {
                case AccelerateStatus.Accelerate:
                    accelerate.Visibility = Visibility.Visible;
                    accelecrating.Visibility = Visibility.Hidden;
                    accelecrated.Visibility = Visibility.Hidden;
                    break;
                case AccelerateStatus.Accelerating:
                    accelerate.Visibility = Visibility.Hidden;
                    accelecrating.Visibility = Visibility.Visible;
                    accelecrated.Visibility = Visibility.Hidden;
                    btnSpeed.Visibility = Visibility.Hidden;
                    btnSpeedDeep.Visibility = Visibility.Hidden;
                    break;
                case AccelerateStatus.Accelerated:
                    accelerate.Visibility = Visibility.Hidden;
                    accelecrating.Visibility = Visibility.Hidden;
                    accelecrated.Visibility = Visibility.Visible;
                    SelectButton();
                    break;
                default:
                    break;
            }
        }


        private void MemorySwitch(MemoryValue value)
        {
            switch (value)
            {
                case MemoryValue.OverValue:
                    btnSpeed.Visibility = Visibility.Hidden;
                    btnSpeedDeep.Visibility = Visibility.Visible;

                    break;
                case MemoryValue.UnderOrEqualValue:
                    btnSpeed.Visibility = Visibility.Visible;
                    btnSpeedDeep.Visibility = Visibility.Hidden;

                    break;
                default:
                    break;
            }
        }

        void SelectButton()
        {
            LogHelper.WriteLog("清理后的内存" + WraperData.GetInstance().MemoryRatio.ToString());
            // A ratio of 70 shows the deep button and the panel stays in the finished state; a
            // ratio of 65 or less shows the normal button and returns to idle after one second.
            if (WraperData.GetInstance().MemoryRatio > MemoryThreshole)
            {
                currentMemory = MemoryValue.OverValue;
            }
            else
            {
                currentMemory = MemoryValue.UnderOrEqualValue;
            }

            MemorySwitch(currentMemory);

            if (currentMemory== MemoryValue.UnderOrEqualValue)
            {
                DelayWorker.DelayInvoke(recoverMilliSeconds, new Action(() => { AccelerateSwitch(AccelerateStatus.Accelerate); }));
            }
            
        }

        /// <summary>
        /// 设置清理后的内存
        /// </summary>
        private void SettingCleanMemoryValue(string value)
        {
            // Fills the finished-state text with the freed amount that CalcMemoryValue formatted.
            result.Text = "清理掉" + value + "垃圾";
        }

        private void btnGame_Click(object sender, RoutedEventArgs e)
        {
            EvritraBusiness.GameSettingStart();
            BigDataMethod.clickEvent("S0010",
                 "mode",
                 EvritraBusiness.BigDataGetMode(), null, null, null, null);
        }
    }

}
