/*
 * Shows a memory bubble near a given point. The constructor stores the anchor; on load the window
 * positions itself, picks a message from p0 by the current memory ratio, reports a show event and
 * starts an auto-hide timer. Hovering stops the timer and leaving restarts it. On a tick the
 * bubble is hidden through the main window only if the window is active and the mouse is away. All
 * three buttons hide it through the main window and report a click, and two of them also call
 * CallPCM with different arguments.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Input;
using Evritra.BigData;

namespace SpeedBall.Widget
{
    /// <summary>
    /// wtips.xaml 的交互逻辑
    /// </summary>
    public partial class WTips : Window
    {
        string[] p1 = { "时常看看状态，电脑健康常在", "电脑设备状态好，管家首页能看到" };
        string[] p2 = { "电脑如何是好？进管家首页能知晓","电脑有问题？管家首页告诉你","设备状态有门路，电脑健康又提速"};
        string[] p3 = { "及时关注设备状态，让电脑飞起来！", "卡成这样你能忍？去首页优化不用等","卡到脑壳痛？去首页加速准能成","电脑问题不用慌，设备状态来帮忙"};
        string[] p0 = { "内存占用太高啦，"+Environment.NewLine+"看看哪些软件在占用内存！" , "电脑不堪重负啦，"+Environment.NewLine+"快来深度加速一下吧！", "想要电脑更流畅？"+Environment.NewLine+"释放系统内存来看看！", "内存占比过高？"+Environment.NewLine+"深度加速帮你轻松解决！", "电脑要跑不动了......"+Environment.NewLine+"快来深度加速一下！" };
        DispatcherTimer hideWin = null;

        /// <summary>
        /// Anchor point passed to the constructor; SetWinPostion places the window at offsets from
        /// it.
        /// </summary>
        double wtop = 0;
        double wleft = 0;
        public WTips(double _top, double _left)
        {
            InitializeComponent();
            wleft = _left;
            wtop = _top;
            Loaded += WTips_Loaded;
        }
        void SetWinPostion()
        {
            double scrWidth = SystemParameters.PrimaryScreenWidth;
            double scrHeight = SystemParameters.PrimaryScreenHeight;
            double left = 0;
            double top = 0;
            // The tip is placed 95 left of the anchor, or 20 right of it when the anchor is within
            // 20 of the left screen edge. For example, wleft 10 gives Left 30 and wleft 500 gives
            // 405.
            if (wleft + Width > scrWidth - 40)
            {
                Console.WriteLine("left66");
                left = wleft - 95;
            }
            else
            {
                left = wleft - 95;
                if (wleft < 20)
                {
                    left = wleft + 20;
                }
            }
            // If the window would come within 140 of the screen's bottom, it goes 90 above the
            // anchor; otherwise it goes 110 below, so wtop 300 gives Top 410.
            if (wtop + Height > scrHeight - 140)
            {
                Console.WriteLine("top 1");
                top = wtop - 90;
            }
            else
            {
                if (wtop < 20)
                {
                    top = wtop + 110;
                    if (wleft + Width > scrWidth - 40)
                    {
                        left = wleft - 95;
                    }
                    else if (wleft < 20)
                    {
                        left = wleft + 20;
                    }
                    else
                    {
                        left = wleft - 95;
                    }
                }
                else
                {
                    top = wtop + 110;
                }
                Console.WriteLine("top 2");
            }
            this.Left = left;
            this.Top = top;
        }
        private void WTips_Loaded(object sender, RoutedEventArgs e)
        {
            SetWinPostion();
            int ratio = SpeedBall.Model.WraperData.GetInstance().MemoryRatio;
            string tipsText = "";
            // For a non-negative ratio, % 5 stays within p0's five entries: a ratio of 73 picks
            // index 3.
            tipsText = p0[ratio % 5];
            tbx_tips.Text = tipsText;
            BigDataMethod.showEvent("S0100");//泡泡气泡大数据上报
            HideWinTimer();//关闭泡泡
        }
        public void UpdateText(string memoryStr)
        {
            // An empty string leaves the previous text; null does not equal "" and so is assigned.
            if (!"".Equals(memoryStr))
            {
                memoryNum.Text = memoryStr;
            }
        }
        private void btn_tj_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.GetInstance().Animat_DeepTipHide();
            BigDataMethod.clickEvent("S0103", "source = ", "2");//泡泡气泡大数据上报
            AppContext.GetInstance().CallPCM("--source=speedball --pcmsourcetab=sballpopbtn --pcmtabname=home --pcmtabpage=home/index --pcmtabparam=DeviceinfoMemory --pcmtabtype=speedball --pcmtabtimer=1");
        }
        private void btn_close_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.GetInstance().Animat_DeepTipHide();
            BigDataMethod.clickEvent("S0102");//泡泡关闭大数据上报
        }
        private void btn_tiptj_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.GetInstance().Animat_DeepTipHide();
            AppContext.GetInstance().CallPCM("--source=speedball --pcmsourcetab=sballpopicon --pcmtabname=home");
            BigDataMethod.clickEvent("S0103", "source = ", "1");//泡泡气泡大数据上报
        }
        #region 气泡弹窗
        void HideWinTimer()
        {
            // The old timer is stopped before it is replaced, so only the newest one can tick.
            if (hideWin != null)
            {
                hideWin.Stop();
            }
            hideWin = new DispatcherTimer();
            hideWin.Interval = TimeSpan.FromSeconds(ConfigFacade.GetInstance().display_time);
            hideWin.Tick += new EventHandler(HideWin_Tick);
            hideWin.Start();
        }
        void HideWin_Tick(object sender, EventArgs e)
        {
            // The timer stops after its first tick on every path, so it acts as a one-shot. While
            // the mouse is over the bubble nothing is hidden, and deepTip_MouseLeave restarts the
            // countdown.
            if (this.IsMouseOver)
            {
                if (hideWin != null)
                {
                    hideWin.Stop();
                }
            }
            else if (this.IsActive)
            {
                LogHelper.Info("加速球消失数据啊");
                BigDataMethod.reportEvent("S0101");//泡泡超时大数据上报
                MainWindow.GetInstance().Animat_DeepTipHide();
            }
            else
            {
                // When the window is not active, the tick only logs and the bubble is not hidden.
                LogHelper.Info("加速球已经关闭");
            }
            if (hideWin != null)
            {
                hideWin.Stop();
            }
        }
        private void deepTip_MouseLeave(object sender, MouseEventArgs e)
        {
            HideWinTimer();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Lets the user move the bubble by dragging it with the left button held.
            this.DragMove();
        }

        private void deepTip_MouseEnter(object sender, MouseEventArgs e)
        {
            // Stopping here keeps the bubble open for as long as the pointer stays over it.
            if (hideWin != null)
            {
                hideWin.Stop();
            }
        }
        #endregion
    }
}
