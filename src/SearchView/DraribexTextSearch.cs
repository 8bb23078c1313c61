/*
 * Shows the text search window docked at the top of the primary screen, where it slides away into
 * a strip and slides back out when the strip is hovered or a window message asks for a search. A
 * Win32 message hook installed on the window handle forwards two messages to static handlers
 * through the dispatcher, and those reach the window through the static instance. Two storyboards,
 * built once after load, animate the root panel's vertical offset and switch which of
 * nineGridsBorder and GridTieTop is visible. IsAnimating and current_Mode are shared by the hover,
 * drag, deactivation and startup paths and decide which animation may start. OnSourceInitialized
 * must run before OnCustomLoaded and before any hooked message, since both rely on instance and
 * the storyboards.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Interop;
using SpeedBall.Common;
using System.Windows.Input;
using Application = System.Windows.Application;
using System.Windows.Threading;

namespace SpeedBall.SearchView
{
    public  class DraribexTextSearch : TextSearchView
    {





        /// <summary>
        /// Fraction of the primary screen width used for the window's left edge; for a 1920-pixel
        /// screen, 1920 × 0.618 = 1186.56, rounded to 1187.
        /// </summary>
        const double PREFECTNUMBER = 0.618;
        /// <summary>
        /// Set in OnSourceInitialized; OnStartupByParam reads it, so it must not run before the
        /// window has a handle.
        /// </summary>
        static DraribexTextSearch instance = null;
        /// <summary>
        /// Kept as static delegates so the static hook procedure can pass them to
        /// Dispatcher.BeginInvoke on each message.
        /// </summary>
        static Action DelegateOnSendCloseMsg = OnSendCloseMsg;
        static Action DelegateOnStartupByParam = OnStartupByParam;
        /// <summary>
        /// Stops hovering from starting the restore animation while either animation runs. It is
        /// set when each begins and cleared in both Completed handlers.
        /// </summary>
        bool IsAnimating = false;
        /// <summary>
        /// Both storyboards are created in OnCustomLoaded, and every path that calls Begin on them
        /// depends on that having run first.
        /// </summary>
        Storyboard sbTieTop;
        Storyboard sbTopRecover;


        /// <summary>
        /// 窗口句柄Hook
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            //先继承下去
            base.OnSourceInitialized(e);

           

            // The handle exists from this point, so the hook can be added here and not earlier.
            instance = this;
            HookWindowsMessage(this);
            Topmost = true;//确定是顶层窗口
            ShowInTaskbar = false;
            AppContext.GetInstance().IsShowXiangxiuPlanA = false;

            


        }
        //这个是基类的虚函数
        protected override void OnCustomLoaded()
        {

            // The docked panel never fades in, so it is made opaque once loaded.
            IsWindowsHide = false;
            // Storyboards are built and their Completed handlers attached before checkTiePostion,
            // which may begin the tie animation at once.
            GridTieTop.MouseEnter += GridTieTop_MouseEnter;
            GridTieTop.MouseLeave += GridTieTop_MouseLeave;
            sbTieTop = LoadAnimatTiePop();
            sbTieTop.Completed += SbTieTop_Completed;
            sbTopRecover = LoadAnimatTopRestore();
            sbTopRecover.Completed += SbTopRecover_Completed;

            //初始化位置在顶部
            Top = 0;
            //在右侧
            Left = Math.Round(SystemParameters.PrimaryScreenWidth * PREFECTNUMBER);
            //顶部检测
            checkTiePostion();
            // Top was just set to 0, so checkTiePostion always docks at load; this call then
            // restores the window if a parameter search was flagged before load.
            OnStartupByParam();
        }

        /// <summary>
        /// Does nothing for any reason value, so hide requests leave this docked window as it is.
        /// </summary>
        public override void AnimatHide(EmHideReason reason)
        {
           
            

        }


        /// <summary>
        /// Draging holds for the whole drag; dragmoveEnd returns to Normal and docks only if the
        /// drag ended at or above the top edge.
        /// </summary>
        protected override void dragmoveBegin()
        {
            SwitchView(EmBallMode.Draging);

        }

        protected override void dragmoveEnd()
        {
            SwitchView(EmBallMode.Normal);
            checkTiePostion();
        }
        /// <summary>
        /// Docks when focus is lost within 5 pixels of the top; unlike checkTiePostion, Top is not
        /// reset to 0 and IsAnimating is not checked first.
        /// </summary>
        protected override void On_Window_Deactivated()
        {
            //窗口准备停靠在顶上
            if (Top < 5)
            {
                SwitchView(EmBallMode.Tie_Top);
                RefreshUIForTie(true);
                IsAnimating = true;
                sbTieTop.Begin();
            }
        }


        //内部调用函数
        internal static Action HookWindowsMessage(Window window)
        {
            // Adds DisableAltF4WndHookProc to the window's message chain; the returned action
            // removes that hook again.
            var source = HwndSource.FromHwnd(new WindowInteropHelper(window).Handle);
            source.AddHook(DisableAltF4WndHookProc);
         
            return () => source.RemoveHook(DisableAltF4WndHookProc);


        }



        /// <summary>
        /// Both handled messages only queue work on the dispatcher, so the hook returns at once;
        /// handled is never set and zero is returned, so every message still goes on to normal
        /// processing.
        /// </summary>
        private static IntPtr DisableAltF4WndHookProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {



            switch (msg)
            {



                case 18257:
                    {
                        Application.Current.Dispatcher.BeginInvoke(DelegateOnSendCloseMsg);
                        break;
                    }


                case App.WM_SHOWSEARCH:
                    {

                        // The flag is set before the dispatch, so OnStartupByParam sees it true
                        // when it runs.
                        AppContext.GetInstance().StartupByParamSearch = true;
                        LogHelper.WriteLog("MSG_SHOW");
                        Application.Current.Dispatcher.BeginInvoke(DelegateOnStartupByParam);
                        break;
                    }

            }
            return IntPtr.Zero;



        }


        //窗口收起动画
        Storyboard LoadAnimatTiePop()
        {
            // Tie timeline: offset 0 → -150 by 0.2 s on this spline, → -20 at 0.3 s, → 0 at 0.5 s;
            // nineGridsBorder collapses at 0.2 s and GridTieTop shows from 0.3 s.
            var spline = new KeySpline(0.52, 0.95, 0.86, 1);

            Storyboard panelAnimate = new Storyboard();
            DoubleAnimationUsingKeyFrames doubleAnimate = new DoubleAnimationUsingKeyFrames();
            panelAnimate.Children.Add(doubleAnimate);
            SplineDoubleKeyFrame key1 = new SplineDoubleKeyFrame();
            key1.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0));
            key1.Value = 0;
            doubleAnimate.KeyFrames.Add(key1);
            //侧滑
            SplineDoubleKeyFrame key2 = new SplineDoubleKeyFrame();
            key2.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.2));
            key2.Value = -150;
            key2.KeySpline = spline;  //加载自定义曲线

            doubleAnimate.KeyFrames.Add(key2);
            //回弹
            SplineDoubleKeyFrame key3 = new SplineDoubleKeyFrame();
            key3.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.3));
            key3.Value = -20;
            doubleAnimate.KeyFrames.Add(key3);
            //恢复
            SplineDoubleKeyFrame key4 = new SplineDoubleKeyFrame();
            key4.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.5));
            key4.Value = 0;
            doubleAnimate.KeyFrames.Add(key4);
            // The root's RenderTransform must be a TransformGroup whose child at index 3 is a
            // TranslateTransform, or the storyboard cannot resolve this path.
            Storyboard.SetTargetProperty(doubleAnimate, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[3].(TranslateTransform.Y)"));
            Storyboard.SetTarget(doubleAnimate, root);

            ObjectAnimationUsingKeyFrames objAnimate1 = new ObjectAnimationUsingKeyFrames();

            panelAnimate.Children.Add(objAnimate1);


            DiscreteObjectKeyFrame key5 = new DiscreteObjectKeyFrame();
            key5.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0));
            key5.Value = Visibility.Visible;
            objAnimate1.KeyFrames.Add(key5);
            DiscreteObjectKeyFrame key6 = new DiscreteObjectKeyFrame();
            key6.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.2));
            key6.Value = Visibility.Collapsed;
            objAnimate1.KeyFrames.Add(key6);
            Storyboard.SetTargetProperty(objAnimate1, new PropertyPath("(UIElement.Visibility)"));
            Storyboard.SetTarget(objAnimate1, nineGridsBorder);



            ObjectAnimationUsingKeyFrames objAnimate2 = new ObjectAnimationUsingKeyFrames();

            panelAnimate.Children.Add(objAnimate2);


            DiscreteObjectKeyFrame key7 = new DiscreteObjectKeyFrame();
            key7.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0));
            key7.Value = Visibility.Collapsed;
            objAnimate2.KeyFrames.Add(key7);
            DiscreteObjectKeyFrame key8 = new DiscreteObjectKeyFrame();
            key8.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.3));
            key8.Value = Visibility.Visible;
            objAnimate2.KeyFrames.Add(key8);
            Storyboard.SetTargetProperty(objAnimate2, new PropertyPath("(UIElement.Visibility)"));
            Storyboard.SetTarget(objAnimate2, GridTieTop);



            return panelAnimate;

        }

        Storyboard LoadAnimatTopRestore()
        {
            // Restore timeline runs the offset 0 → -20 by 0.2 s on the spline, → -150 at 0.3 s, →
            // 0 at 0.5 s; GridTieTop collapses at 0.2 s and nineGridsBorder shows from 0.3 s.
            var spline = new KeySpline(0.52, 0.95, 0.86, 1);

            Storyboard panelAnimate = new Storyboard();
            DoubleAnimationUsingKeyFrames doubleAnimate = new DoubleAnimationUsingKeyFrames();
            panelAnimate.Children.Add(doubleAnimate);
            SplineDoubleKeyFrame key1 = new SplineDoubleKeyFrame();
            key1.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0));
            key1.Value = 0;
            doubleAnimate.KeyFrames.Add(key1);
            //回弹
            SplineDoubleKeyFrame key2 = new SplineDoubleKeyFrame();
            key2.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.2));
            key2.Value = -20;
            key2.KeySpline = spline;  //加载自定义曲线

            doubleAnimate.KeyFrames.Add(key2);
            //侧滑
            SplineDoubleKeyFrame key3 = new SplineDoubleKeyFrame();
            key3.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.3));
            key3.Value = -150;
            doubleAnimate.KeyFrames.Add(key3);
            //恢复
            SplineDoubleKeyFrame key4 = new SplineDoubleKeyFrame();
            key4.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.5));
            key4.Value = 0;
            doubleAnimate.KeyFrames.Add(key4);
            Storyboard.SetTargetProperty(doubleAnimate, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[3].(TranslateTransform.Y)"));
            Storyboard.SetTarget(doubleAnimate, root);

            ObjectAnimationUsingKeyFrames objAnimate1 = new ObjectAnimationUsingKeyFrames();

            panelAnimate.Children.Add(objAnimate1);


            DiscreteObjectKeyFrame key5 = new DiscreteObjectKeyFrame();
            key5.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0));
            key5.Value = Visibility.Collapsed;
            objAnimate1.KeyFrames.Add(key5);
            DiscreteObjectKeyFrame key6 = new DiscreteObjectKeyFrame();
            key6.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.3));
            key6.Value = Visibility.Visible;
            objAnimate1.KeyFrames.Add(key6);
            Storyboard.SetTargetProperty(objAnimate1, new PropertyPath("(UIElement.Visibility)"));
            Storyboard.SetTarget(objAnimate1, nineGridsBorder);



            ObjectAnimationUsingKeyFrames objAnimate2 = new ObjectAnimationUsingKeyFrames();



            panelAnimate.Children.Add(objAnimate2);


            DiscreteObjectKeyFrame key7 = new DiscreteObjectKeyFrame();
            key7.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0));
            key7.Value = Visibility.Visible;
            objAnimate2.KeyFrames.Add(key7);
            DiscreteObjectKeyFrame key8 = new DiscreteObjectKeyFrame();
            key8.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.2));
            key8.Value = Visibility.Collapsed;
            objAnimate2.KeyFrames.Add(key8);
            Storyboard.SetTargetProperty(objAnimate2, new PropertyPath("(UIElement.Visibility)"));
            Storyboard.SetTarget(objAnimate2, GridTieTop);



            return panelAnimate;

        }



        /// <summary>
        /// The handle is activated through WindowsHelper and then through WPF before txtInput takes
        /// focus, so typing goes straight to the input; IsAnimating is cleared last.
        /// </summary>
        private void SbTopRecover_Completed(object sender, EventArgs e)
        {

            //顶起来之后应该立刻聚焦，否则体验很差
            WindowInteropHelper wih = new WindowInteropHelper(this);
           WindowsHelper.ActivateWindow(wih.Handle);

            Activate();



            RefreshUIForTie(false);
            txtInput.Focus();
            IsAnimating = false;
        }

        /// <summary>
        /// Clearing the text on docking means a restored window starts with an empty input.
        /// </summary>
        private void SbTieTop_Completed(object sender, EventArgs e)
        {
            IsAnimating = false;
            txtInput.Text = string.Empty;
          

        }


        /// <summary>
        /// Repeating the current mode does nothing, and the mode is mirrored into AppContext; only
        /// Tie_Top sets GridTieTop visible here, while other modes leave visibility to the
        /// storyboards.
        /// </summary>
        void SwitchView(EmBallMode mode)
        {
            if (current_Mode == mode)
                return;
            current_Mode = mode;
            AppContext.GetInstance().BollMode = mode;
            if (mode == EmBallMode.Tie_Top)
            {
                GridTieTop.Visibility = Visibility.Visible;
            }
        }

       
        /// <summary>
        /// A Top at or above the edge, including negative values from dragging off screen, is
        /// clamped to 0 and docked; any Top above 0 leaves the window in place.
        /// </summary>
        private void checkTiePostion()
        {

            if (Top <= 0)
            {
                Top = 0;
                Animat_TopTie();

            }

        }

        private void Animat_TopTie()
        {

            SwitchView(EmBallMode.Tie_Top);


            RefreshUIForTie(true);


            IsAnimating = true;
            sbTieTop.Begin();

        }
        /// <summary>
        /// Acts only while web_isextend holds: docking shrinks the data area and hides the browser,
        /// and restoring brings both back.
        /// </summary>
        void RefreshUIForTie(bool isTieing)
        {
            if (isTieing)
            {
                if (web_isextend)
                {
                    UI_Layout_Data_Height(false);
                    Update_WebbrowserVisible(false);
                    
                }


            }
            else
            {
                if (web_isextend)
                {
                    UI_Layout_Data_Height(true);
                    Update_WebbrowserVisible(true);

                }

            }
        }



        public static void OnSendCloseMsg()
        {
            EvritraBusiness.SearchPanelQuit();
        }

        /// <summary>
        /// The flag is cleared once handled, whatever the mode, so each show message restores at
        /// most once; a window that is not docked just stays as it is.
        /// </summary>
        public static void OnStartupByParam()
        {
            LogHelper.WriteLog("OnStartupByParam SearchPanel State " + instance.current_Mode.ToString());
            if (AppContext.GetInstance().StartupByParamSearch == true)
            { 
                if (instance.current_Mode == EmBallMode.Tie_Top)
                {
                    instance.Animat_TopRecover();

                }
                AppContext.GetInstance().StartupByParamSearch = false;
            }

           

        }

        /// <summary>
        /// The guard stops hovering from restarting the restore while either storyboard is running.
        /// </summary>
        private void GridTieTop_MouseEnter(object sender, MouseEventArgs e)
        {
            if (IsAnimating == false)
            {
                Animat_TopRecover();
            }
        }



        void Animat_TopRecover()
        {
            // Mode switches to Normal before the storyboard begins, so a second request sees the
            // new mode at once.
            SwitchView(EmBallMode.Normal);
            IsAnimating = true;
            sbTopRecover.Begin();

        }

        /// <summary>
        /// Leaving the strip does not dock again; docking happens only on deactivation or a drag to
        /// the top.
        /// </summary>
        private void GridTieTop_MouseLeave(object sender, MouseEventArgs e)
        {

        }
    }
}
