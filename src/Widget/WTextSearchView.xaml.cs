/*
 * Drives a search window that is either tied to MainWindow and shown on hover (Normal pattern) or
 * embedded in the desktop (Widget pattern), hosting a text input, a result list and a CEF browser
 * pane. Showing and hiding run through a state field: DelayShow queues ShowWithForceInput, which
 * sets Showing and starts the show storyboard, whose completion sets Show; leave, focus-loss and
 * close paths go through stateReadyForHide to ShowPreviewHide, a queued AnimatHide sets Hiding,
 * and the hide storyboard's completion sets Hide. Pending show and hide work sits in DelayWorker,
 * so CancelHiding and CancelShow work by removing queued delegates. Mouse and focus callbacks from
 * the browser pane store flags under locks and hand their work to the dispatcher. Pinning, earlier
 * user input (hasWorked) and the Widget pattern each suppress some of the hide paths.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using SpeedBall.Common;
using SpeedBall.Controls;

namespace SpeedBall.Widget
{
    /// <summary>
    /// WTextSearchView.xaml 的交互逻辑
    /// </summary>
    public partial class WTextSearchView : System.Windows.Window, ISkin, IUIPinup, IExecute
    {
        /// <summary>
        /// Read in OnSourceInitialized; when true the window is put into the desktop and the
        /// pattern is switched to Widget before Loaded runs.
        /// </summary>
        public bool RealPinDesk { get; internal set; }
        /// <summary>
        /// Native handle captured in OnSourceInitialized; zero until then.
        /// </summary>
        public IntPtr Handle { get; internal set; }
        /// <summary>
        /// Set by CancelShow(true); while true the show storyboard's completion and MakeInputForce
        /// skip focusing the input. WindowShow_Init sets it back to false on the next show.
        /// </summary>
        public bool isCancelShowing = false;
        /// <summary>
        /// Written both on the UI thread and from the browser pane's callbacks, so writes go
        /// through isMouseInWndLock; Uccefbrowser_OnMouseUIEnter compares against it to drop
        /// enter/leave calls that a newer one has overtaken.
        /// </summary>
        private bool isMouseInWnd = false;//mouse is  move into Window's rect
        object isMouseInWndLock = new object();
        /// <summary>
        /// Last known activation of this window or the browser pane, written under
        /// isWndowActiveLock by Window_Activated, Window_Deactivated and the browser callback;
        /// DealwithDeactive reads it to skip a focus loss that a new activation has already
        /// overtaken.
        /// </summary>
        private bool isWndowActive = false;
        object isWndowActiveLock = new object();
        /// <summary>
        /// ShowMentor2 runs only while this is true and clears it, so each setting through
        /// IsTryShowMentor opens the mentor at most once.
        /// </summary>
        private bool isTryShowMentor = false;
        static private WTextSearchView _instance;
        /// <summary>
        /// True once the user has typed or clicked in the window; it stops mouse-leave hides while
        /// the window is active. WindowShow_Init resets it on each show and after each hide.
        /// </summary>
        public bool hasWorked;
        /// <summary>
        /// Reason of the most recently scheduled hide; SbWindowHide_Completed passes it to the
        /// browser pane.
        /// </summary>
        EmHideReason lastReason;
        DateTime lastActiveTime;
        DateTime lastShowTime;
        bool isPined;
        /// <summary>
        /// Level from the last SetPinup call; while it is MentorShow, UnSetPinup refuses lower
        /// levels.
        /// </summary>
        EmPinLevel pinlevel;
        /// <summary>
        /// Taken from the input control; started when a show completes with empty input and
        /// finished when the hide animation starts.
        /// </summary>
        ConversationUtility conversationInput;
        Storyboard sbWindowShow;
        Storyboard sbWindowHide;
        /// <summary>
        /// Delays in milliseconds for DelayWorker: 150 for focus-loss (Force) hides and 0 for
        /// close-button and Immediately hides, which still go through the queue instead of running
        /// inline.
        /// </summary>
        const int TIME_FOCUS_WINDOWN_HIDE = 150;
        const int TIME_BTNCLOSE_WINDOWN_HIDE = 0;

        /// <summary>
        /// Starts with Topmost off and the border at opacity 0, so IsWindowsHide reads true until a
        /// show runs; Window_Loaded turns Topmost on.
        /// </summary>
        public WTextSearchView()
        {
            InitializeComponent();
            conversationInput = ucTextInput.ConversationUti;
            this.Topmost = false;
            this.Unloaded += WTextSearchView_Unloaded;
            nineGridsBorder.Opacity = 0;
        }

        /// <summary>
        /// Runs once the native window exists, so the handle, the popup style and desktop insertion
        /// can be applied here; the style is set before base runs. Alt+F4 is blocked through a
        /// message hook, and the CEF browser window is created against this window with a fixed
        /// initial rect.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
         
            Handle = new WindowInteropHelper(this).Handle;
            WndHelper.SetExPopupStyle(this);
            base.OnSourceInitialized(e);
            if (RealPinDesk)
            {
                WndHelper.InsertToDesktop(this);
                // Because cur_ui_Pattern already equals Widget here, the ViewSwitchTo(Widget) call
                // in Window_Loaded returns at its first check.
                AppContext.GetInstance().UIPattern = cur_ui_Pattern = EmUIPattern.Widget;
            }
            DisableAltF4(this);
            

            CefWindow.GetInstance().CreateBrowserWindow(this, new Rect(1000 * 100, 0, 400, 300));
        }

        /// <summary>
        /// Installs a window-procedure hook on this window's HwndSource and returns an action that
        /// removes the same hook. HwndSource.FromHwnd needs an existing handle, so this is only
        /// usable from OnSourceInitialized onward.
        /// </summary>
        static internal Action DisableAltF4(Window window)
        {
            var hwnd = HwndSource.FromHwnd(new WindowInteropHelper(window).Handle);
            // Capture hwnd
            hwnd.AddHook(DisableAltF4WndHookProc);
            var result = new Action(
                () =>
                {
                    hwnd.RemoveHook(DisableAltF4WndHookProc);
                });
            return result;
        }

        /// <summary>
        /// Marks WM_SYSKEYDOWN with VK_F4 in wParam, i.e. Alt+F4, as handled, so WPF and the
        /// default window procedure never process it and the window is not closed; every other
        /// message passes through with handled left false.
        /// </summary>
        static IntPtr DisableAltF4WndHookProc(IntPtr hwnd, int msg,
            IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            const int WM_SYSKEYDOWN = 0x0104;
            const int VK_F4 = 0x73;

            if ((msg == WM_SYSKEYDOWN) && (wParam.ToInt32() == VK_F4))
            {
                handled = true;
            }

            return (IntPtr.Zero);
        }
        /// <summary>
        /// Ticks every 10 seconds once SetHotwordTimer has run; started on show when UseHotWord is
        /// set and stopped when the hide animation starts.
        /// </summary>
        DispatcherTimer hotwordTimer = new DispatcherTimer();
        /// <summary>
        /// Each call adds another Tick subscription; Window_Loaded calls it once.
        /// </summary>
        void SetHotwordTimer()
        {
            hotwordTimer.Interval = TimeSpan.FromSeconds(10); 
            hotwordTimer.Tick += HotwordTimer_Tick;
        }
        /// <summary>
        /// Stop followed by Start restarts the 10 second countdown from zero; with UseHotWord off
        /// the timer is left as it is.
        /// </summary>
        public void RestartTimer()
        {
            if (AppContext.GetInstance().UseHotWord)
            {
                hotwordTimer?.Stop();
                hotwordTimer?.Start();
            }
        }

        /// <summary>
        /// Each tick asks the input control to refresh its hot words, queued on the application
        /// dispatcher rather than run inside the tick.
        /// </summary>
        private void HotwordTimer_Tick(object sender, EventArgs e)
        {
            //hotwordTimer 走在当前UI线程。 否则报错
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                ucTextInput.UpdateHotword();
            }), null);

        }

        /// <summary>
        /// Order matters here: sizes are reset first, SetingWebStatus chooses cur_frame_layout
        /// before ViewInit reads it, SetHost sets uihost before any show completion pins it, and
        /// ViewSwitchTo runs after ViewInit.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            
            SetHotwordTimer();
            ResetScreenSize();
            // Starts the remembered height from the default height of the pattern AppContext
            // reports.
            layout_lastwell_hight = LayoutManager.GetInstance().GetDefaultSize_TextSearchView(AppContext.GetInstance().UIPattern).Height;

            this.Topmost = true;
            SetingWebStatus();
            SetHost(MainWindow.GetInstance());
            LogHelper.Debug("wtextsearch|OnLoaded");
            ViewInit();
            ViewSwitchTo(AppContext.GetInstance().UIPattern);
            if (AppContext.GetInstance().UIPattern == EmUIPattern.Widget)
            {
                // Widget setup and LVAResiteLocation are posted to the dispatcher, so they run
                // after the rest of this handler.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Window_Load_Widget();
                    AppManager.GetInstance().LVAResiteLocation();
                }), null);
                
            }  
            // Storyboards come from the window resources; the null checks keep a repeated Loaded
            // from attaching their Completed handlers twice.
            if (sbWindowShow == null)
            {
                sbWindowShow = this.Resources["Storyboard_FormShow"] as Storyboard;
                sbWindowShow.Completed += SbWindowShow_Completed;
            }
            if (sbWindowHide == null)
            {
                sbWindowHide = this.Resources["Storyboard_FormHide"] as Storyboard;
                sbWindowHide.Completed += SbWindowHide_Completed;
            }

            // The browser-pane handlers check or post to the dispatcher themselves before touching
            // UI state.
            ucTextInput.OnTextChanged += UcTextInput_OnTextChanged;
            ucTextInput.OnResultSearched += UcTextInput_OnResultSearched;
            uccefbrowser.OnWinActivedThread += Uccefbrowser_UnActived;
            uccefbrowser.OnMouseEnterThread += Uccefbrowser_OnMouseUIEnter;
            this.MouseMove += WTextSearchView_MouseMove;
            this.MouseEnter += Window_MouseEnter;
            this.MouseLeave += Window_MouseLeave;
            this.Activated += Window_Activated;
            this.Deactivated += Window_Deactivated;
            ckWebExt.Checked += ckWebExt_Checked;
            ckWebExt.Unchecked += ckWebExt_Unchecked;

            // SkinManager, Accelerater and LayoutManager keep these handlers until
            // WTextSearchView_Unloaded removes them.
            SkinManager.GetInstance().RegistListen(this);

            Accelerater.GetInstance().OnCleanStart += WTextSearchView_OnCleanStart;
            Accelerater.GetInstance().OnCleanComplate += WTextSearchView_OnCleanComplate;

            ucSearchList.SetExecuteHost(this);
            ucTextInput.SetUIHost(this);

            LayoutManager.GetInstance().OnScreenSizeChanged += WTextSearchView_OnScreenSizeChanged;

        }
        /// <summary>
        /// Maps the policy from GetXiangxiuPolicy onto cur_frame_layout: Allclose gives
        /// Suspend_Less, Allopen gives Suspend_More, NewMethod decides from AppContext, and any
        /// other value leaves the initial Suspend_Normal.
        /// </summary>
        private void SetingWebStatus()
        {
            switch(EvritraBusiness.GetXiangxiuPolicy())
            {
                case (int)EvritraBusiness.XiangxiuPolicyEnum.Allclose: CloseWeb();break;
                case (int)EvritraBusiness.XiangxiuPolicyEnum.Allopen: OpenWeb();break;
                case (int)EvritraBusiness.XiangxiuPolicyEnum.NewMethod: SetingWebStatusNewMethod();break;
                default: break;
            }
            
        }
        private void OpenWeb()
        {
            cur_frame_layout = emFrameLayout.Suspend_More;
        }
        private void CloseWeb()
        {
            cur_frame_layout = emFrameLayout.Suspend_Less;
        }
        /// <summary>
        /// Acts only when IsShowWebView is set. With IsUsingXiangxiu at Nodata, IsShowXiangxiuPlanA
        /// picks More or Less; Opened and Closed map directly; any other value keeps the current
        /// layout.
        /// </summary>
        private void SetingWebStatusNewMethod()
        {
            if (AppContext.GetInstance().IsShowWebView)
            {
                if (AppContext.GetInstance().IsUsingXiangxiu == (int)EmXiangxiuPolicyNewMethod.Nodata)
                {
                    if (AppContext.GetInstance().IsShowXiangxiuPlanA)
                        cur_frame_layout = emFrameLayout.Suspend_More;
                    else
                        cur_frame_layout = emFrameLayout.Suspend_Less;
                }
                else if (AppContext.GetInstance().IsUsingXiangxiu == (int)EmXiangxiuPolicyNewMethod.Opened)
                    cur_frame_layout = emFrameLayout.Suspend_More;
                else if (AppContext.GetInstance().IsUsingXiangxiu == (int)EmXiangxiuPolicyNewMethod.Closed)
                    cur_frame_layout = emFrameLayout.Suspend_Less;
               
            
            }
        }
        /// <summary>
        /// Widget first-run path: sets the browser pane's visibility from web_isextend and, if the
        /// mentor has not been shown, opens MentorWindows after 800 ms, marks it shown and reports
        /// an event.
        /// </summary>
        private void Window_Load_Widget()
        {
           
            Update_WebbrowserVisible(web_isextend);
            if (!EvritraBusiness.Mentors2HasShow())
            {
              
                DelayWorker.DelayInvoke(800, new Action(() =>
                {
                    MentorWindows mentors = new MentorWindows();
                    mentors.SetHost(this);
                    mentors.AnimatShow();
                    EvritraBusiness.Mentors2SetShow();
                }));
                Evritra.BigData.BigDataMethod.reportEvent("S0053", null, null, null, null, null, null);
            }
        }
        /// <summary>
        /// Normal-pattern mentor path, only while the mentor has not been shown: if the CEF browser
        /// has not loaded yet, ShowMentor2 waits for its OnLoaded event; otherwise it runs at once.
        /// </summary>
        private void Window_FirstShow_Suspend()
        {
            if (AppContext.GetInstance().UIPattern == EmUIPattern.Normal && !EvritraBusiness.Mentors2HasShow())
            {
                if (!CefWindow.GetInstance().IsLoaded)
                {
                    
                    CefWindow.GetInstance().OnLoaded += WTextSearchView_OnCefLoaded;
                }
                else
                {
                   
                    ShowMentor2();
                }
            }
        }
        /// <summary>
        /// Opens the mentor owned by this window, then 800 ms later animates it in and records it
        /// as shown. isTryShowMentor is cleared at once, so a second call before the delay fires
        /// returns early.
        /// </summary>
        private void ShowMentor2()
        {
            LogHelper.Info("首次锁定 pin");
            if (!isTryShowMentor) return;
            Evritra.BigData.BigDataMethod.reportEvent("S0048", null, null, null, null, null, null);
            MentorWindows mentors = new MentorWindows();
            mentors.Owner = this;
            mentors.SetHost(this);
            DelayWorker.DelayInvoke(800, new Action(() =>
            {
                mentors.AnimatShow();
                EvritraBusiness.Mentors2SetShow();
            }));
            isTryShowMentor = false;
        }

        /// <summary>
        /// Routes the OnLoaded callback through the dispatcher before the mentor window is created.
        /// </summary>
        private void WTextSearchView_OnCefLoaded(int obj)
        {
            this.Dispatcher.BeginInvoke(new Action(() => { ShowMentor2(); }), null);
        }
        /// <summary>
        /// Removes the subscriptions made in Window_Loaded on the long-lived managers.
        /// </summary>
        private void WTextSearchView_Unloaded(object sender, RoutedEventArgs e)
        {
            SkinManager.GetInstance().UnRegistListen(this);
            Accelerater.GetInstance().OnCleanStart -= WTextSearchView_OnCleanStart;
            Accelerater.GetInstance().OnCleanComplate -= WTextSearchView_OnCleanComplate;
            LayoutManager.GetInstance().OnScreenSizeChanged -= WTextSearchView_OnScreenSizeChanged;
        }
        /// <summary>
        /// Waits one second after a screen-size change, then re-applies the default size and
        /// top-right position.
        /// </summary>
        private void WTextSearchView_OnScreenSizeChanged(Size arg1, Size arg2)
        {
            DelayWorker.DelayInvoke(1000, new Action(() => { ResetScreenSize(); }));
        }

        /// <summary>
        /// Applies the default size for the current pattern and docks the window 10 px from the
        /// right edge of the primary screen and 10 px from the top; e.g. a 1920 px screen and a
        /// width of 400 give Left 1510. BeginInit/EndInit batch the changes, the browser pane is
        /// re-laid out afterwards, and failures are only logged.
        /// </summary>
        private void ResetScreenSize()
        {
            try
            {
                Size sSize = LayoutManager.GetInstance().GetDefaultSize_TextSearchView(cur_ui_Pattern);
                this.BeginInit();
                this.Width = this.MinWidth = sSize.Width;
                this.Height = this.MinHeight = sSize.Height;
                layout_lastwell_hight = sSize.Height;

                // MinHeight was just set to the default height; it is lowered to layout_min_height
                // so the Suspend_Less layout can still shrink the window.
                this.MinHeight = layout_min_height;
                Left = ((int)SystemParameters.PrimaryScreenWidth - (int)this.Width) - 10;
                Top = 10;
                this.EndInit();
                this.uccefbrowser.UpdateUILayout();
            }
            catch (Exception ex)
            {
                LogHelper.Info(ex.Message);
            }           
        }
        /// <summary>
        /// Hotkey handler, subscribed only while in Widget pattern: toggles this window and the
        /// message view together between Hidden and Visible; a Collapsed window is left untouched.
        /// </summary>
        private void WTextSearchView_ShortcutEvent()
        {
            if (AppContext.GetInstance().UIPattern != EmUIPattern.Widget)
                return;
            if (this.Visibility == Visibility.Hidden)
            {
                this.Visibility = Visibility.Visible;
                WMessageView.GetInstance().Visibility = Visibility.Visible;
            }
            else if (this.Visibility == Visibility.Visible)
            {
                this.Visibility = Visibility.Hidden;
                WMessageView.GetInstance().Visibility = Visibility.Hidden;
            }
        }
        /// <summary>
        /// Acts only for clean runs from the SuspendView accelerator: one second after completion
        /// it queues a show with no further delay.
        /// </summary>
        private void WTextSearchView_OnCleanComplate(EmAccelerater acc, ulong obj)
        {
            LogHelper.Debug("悬窗 加速完成");

            if (acc != EmAccelerater.SuspendView)
                return;

            DelayWorker.DelayInvoke(1000, new Action(() => { DelayShow(0); }));
        }

        /// <summary>
        /// Any clean start pushes the window toward hiding with a Force delay of 150 ms, unless it
        /// is already hidden or pinned for the mentor.
        /// </summary>
        private void WTextSearchView_OnCleanStart(EmAccelerater acc)
        {
            if (currentState == EmUIState.Hide)
                return;
            if (this.pinlevel == EmPinLevel.MentorShow)
                return;

            stateReadyForHide(EmHideReason.Force);
        }

        internal void SetWorked(bool v)
        {
            hasWorked = true;
        }

        /// <summary>
        /// Text snapshot of the state and the cancel flag, used in log lines.
        /// </summary>
        public string DebugState
        {
            get
            {
                return "wtextview state :" + currentState.ToString() + " iscanel:" + isCancelShowing.ToString();
            }
        }

        /// <summary>
        /// On a non-UI thread it stores the newest enter/leave value under the lock and re-posts
        /// itself; on the UI thread a call whose value no longer matches the stored one is dropped.
        /// For example, an enter followed quickly by a leave stores true then false, so the queued
        /// enter sees false and returns, and only the leave reaches OnCusMouseLeave.
        /// </summary>
        private void Uccefbrowser_OnMouseUIEnter(bool isenter)
        {
            LogHelper.Debug("Uccefbrowser_OnMouseUIEnter " + isenter.ToString());
            if (!this.Dispatcher.CheckAccess())
            {
                lock (isMouseInWndLock)
                {
                    isMouseInWnd = isenter;
                }
                this.Dispatcher.BeginInvoke(new Action<bool>(Uccefbrowser_OnMouseUIEnter), isenter);
                return;
            }

            if (isMouseInWnd != isenter)
            {
                LogHelper.Debug("线程冲突,当前已变为 {0} -> {1}", isenter, isMouseInWnd);
                return;
            }

            if (isenter)
                OnCusMouseEnter("****************************webenter");
            else
                OnCusMouseLeave("****************************webleaver");
        }
        /// <summary>
        /// Foreground window seen by MakeInputForce before this window took focus, kept for
        /// TryRetriveLastWindow; zero when none is recorded.
        /// </summary>
        IntPtr itr_last_window = IntPtr.Zero;

        /// <summary>
        /// Setting true through this property also forgets itr_last_window; the handlers in this
        /// file assign the field hasWorked directly, which leaves it in place.
        /// </summary>
        private bool HasWorked
        {
            get { return hasWorked; }
            set
            {
                if (value)
                {
                    itr_last_window = IntPtr.Zero;
                }
                hasWorked = value;
            }
        }

        public string GetInputText()
        {
            return ucTextInput.Text;
        }

        /// <summary>
        /// Hide storyboard finished: collapses the window, sets Hide, releases the TextSearchBlock
        /// pin on the host, hides the browser pane with lastReason and stamps time_lastShow.
        /// WindowShow_Init is queued 150 ms later to reset input and layout while the state is
        /// Hide, so the window stays collapsed.
        /// </summary>
        private void SbWindowHide_Completed(object sender, EventArgs e)
        {
            LogHelper.Info("动画隐藏完成 SbWindowHide_Completed");

            this.Visibility = Visibility.Collapsed;

            currentState = EmUIState.Hide;
            uihost.UnSetPinup(EmPinLevel.TextSearchBlock);
            LogHelper.Debug("动画隐藏完成 SbWindowHide_Completed2");
            Action makeHandle = WindowShow_Init;
            DelayWorker.DelayInvoke(TIME_FOCUS_WINDOWN_HIDE, makeHandle);

            LogHelper.Debug("动画隐藏完成 SbWindowHide_Completed3");

            uccefbrowser.CefHide(this.lastReason);

            time_lastShow = DateTime.Now;
        }

        /// <summary>
        /// Browser-pane layout: Suspend_Less keeps the pane out and lets the Normal layout shrink
        /// to layout_min_height; Suspend_More and Suspend_Less show the ckWebExt check box; the
        /// initial Suspend_Normal shows the pane without the check box.
        /// </summary>
        emFrameLayout cur_frame_layout = emFrameLayout.Suspend_Normal;

        /// <summary>
        /// Show storyboard finished: the state becomes Show and the host is pinned with
        /// TextSearchBlock until the hide completes. Unless CancelShow(true) ran during the
        /// animation, the input is focused now and once more 100 ms later; the browser pane is
        /// shown for every layout but Suspend_Less.
        /// </summary>
        private void SbWindowShow_Completed(object sender, EventArgs e)
        {
            LogHelper.WriteLog("SbWindowShow_Completed " + DebugState);
            currentState = EmUIState.Show;
            if (ucTextInput.Text.Length == 0) {
                conversationInput?.ConversationStart();
            }

            if (!isCancelShowing)
            {
                Update_WebbrowserVisible(web_isextend);
                uccefbrowser.UpdateUILayout();
                MakeInputForce();

                AsyncMakeInputForce();
            }

            // The show report carries whether the pane is extended and the A/B flag taken from
            // IsShowXiangxiuPlanA.
            Evritra.BigData.BigDataMethod.clickEvent(
                Evritra.BigData.BigDataEvritraWelcomePageEvent.搜索框展示,
                "content",
                "",
                "xiangxiu",
                web_isextend ? "1" : "0",
                "AB",
                AppContext.GetInstance().IsShowXiangxiuPlanA ? "A" : "B");

            if (AppContext.GetInstance().IsShowXiangxiuPlanA)
                Evritra.BigData.BigDataMethod.hoverEvent(Evritra.BigData.BigDataEvritraWelcomePageEvent.想秀内容展示, null, null, null, null, null, null);

            if (cur_frame_layout != emFrameLayout.Suspend_Less)
                uccefbrowser.CefShow();

            uihost.SetPinup(EmPinLevel.TextSearchBlock);

            LogHelper.WriteLog("SbWindowShow_Completed " + currentState.ToString());
          
            LayoutManager.GetInstance().FireWindowPoped(EMWindowType.TextSearchView);

            // The mentor is tried only when IsTryShowMentor was set and the window is in Normal
            // pattern.
            if (isTryShowMentor && cur_ui_Pattern == EmUIPattern.Normal)
                Window_FirstShow_Suspend();

        }
        /// <summary>
        /// Queues MakeInputForce after 100 ms.
        /// </summary>
        public void AsyncMakeInputForce()
        {
            Action ac = MakeInputForce;
            DelayWorker.DelayInvoke(100, ac);
        }

        /// <summary>
        /// Records the current foreground window into itr_last_window when it is not this window,
        /// then in Normal pattern activates this window both through Win32 and WPF before focusing
        /// the text box; in Widget pattern only the text box gets focus. Skipped while
        /// isCancelShowing is true.
        /// </summary>
        private void MakeInputForce()
        {
            LogHelper.WriteLog("MakeInputForce  is Cancel?" + isCancelShowing.ToString());
            if (isCancelShowing)
                return;
            WindowInteropHelper hp = new WindowInteropHelper(this);
            IntPtr old = WindowsHelper.GetForegroundWindow();
            LogHelper.WriteLog(string.Format("old window = {0}", old.ToInt32()));

            if (old != hp.Handle)
                itr_last_window = old;

            if (cur_ui_Pattern == EmUIPattern.Normal)
            {
                WindowsHelper.ActivateWindow(hp.Handle);
                this.Activate();
            }
            ucTextInput.txtInput.Focus();

            IntPtr current = WindowsHelper.GetForegroundWindow();
            LogHelper.WriteLog(string.Format("得到焦点 force {0}-> {1}", hp.Handle.ToInt32(), current.ToInt32()));
        }

        /// <summary>
        /// Browser-pane activation callback: stores the flag under the lock, then on deactivation
        /// queues DealwithDeactive and on activation queues CancelHiding, both through the
        /// dispatcher so they run on the UI thread.
        /// </summary>
        private void Uccefbrowser_UnActived(bool isactive)
        {
            LogHelper.Debug("浏览器焦点 cef ative " + isactive.ToString());
            lock (isWndowActiveLock)
            {
                isWndowActive = isactive;
            }

            if (!isactive)
            {
                this.Dispatcher.BeginInvoke(new Action<String>(DealwithDeactive), "浏览器焦点 cef unative ");
            }
            else
            {
                this.Dispatcher.BeginInvoke(new Action(() => {
                    CancelHiding("悬窗取消激活.");
                }));
            }
        }

        /// <summary>
        /// Typing marks the window as worked and cancels a queued hide; when the text becomes empty
        /// the input is refocused through the dispatcher.
        /// </summary>
        private void UcTextInput_OnTextChanged()
        {
            hasWorked = true;
            CancelHiding("文字输入");
            if (ucTextInput.Text.Length == 0)
            {
                this.Dispatcher.BeginInvoke(new Action(() => { MakeInputForce(); }), null);
            }
        }

        /// <summary>
        /// New results replace the list and the layout is recomputed, which swaps the browser pane
        /// for the list once text is present.
        /// </summary>
        private void UcTextInput_OnResultSearched(string cate, List<SearchItem> data)
        {
            ucSearchList.SetResult(cate, data);
            UI_Layout_Data_New();
        }

        /// <summary>
        /// DragMove returns only when the mouse button is released, so dragmoveBegin and
        /// dragmoveEnd bracket the whole drag.
        /// </summary>
        private void DragGrid_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                dragmoveBegin();
                this.DragMove();
                dragmoveEnd();
            }
        }
        /// <summary>
        /// In Widget pattern the window leaves the desktop for the drag and is put back in
        /// dragmoveEnd; current_Mode marks the drag so Window_PreviewMouseLeftButtonUp runs
        /// CheckPosition.
        /// </summary>
        protected virtual void dragmoveBegin()
        {
            if (cur_ui_Pattern == EmUIPattern.Widget)
                SetWidget(false);
            current_Mode = EmBallMode.Draging;
        }

        protected virtual void dragmoveEnd()
        {
            if (cur_ui_Pattern == EmUIPattern.Widget)
                SetWidget(true);
            current_Mode = EmBallMode.Normal;
            AppManager.GetInstance().LVAResiteLocation();
        }
        /// <summary>
        /// Host set in Window_Loaded through SetHost (MainWindow); pinned with TextSearchBlock
        /// while this window is shown.
        /// </summary>
        IUIPinup uihost;
        /// <summary>
        /// Draging between dragmoveBegin and dragmoveEnd, Normal otherwise.
        /// </summary>
        protected EmBallMode current_Mode = EmBallMode.Normal;
        /// <summary>
        /// Pattern this window is laid out for; changed by ViewSwitchTo and OnSourceInitialized and
        /// mirrored into AppContext.UIPattern.
        /// </summary>
        protected EmUIPattern cur_ui_Pattern;
        /// <summary>
        /// Show/hide state: Null before the first show, then Showing (storyboard running), Show,
        /// ShowPreviewHide (hide queued), Hiding (hide storyboard running) and Hide.
        /// </summary>
        EmUIState currentState;
        public EmUIState CurrentState
        {
            get
            {
                return currentState;
            }
            set
            {
                this.currentState = value;
            }
        }
        /// <summary>
        /// Set on the first mouse move after entering so that move is logged once; cleared on mouse
        /// leave.
        /// </summary>
        bool tranct = false;
        private void WTextSearchView_MouseMove(object sender, MouseEventArgs e)
        {
            if (!tranct)
            {
                this.tranct = true;
                LogHelper.Debug("MOVE BEGIN");
            } 
        }

        /// <summary>
        /// WPF mouse enter on the window itself: records the flag under the lock and runs the
        /// shared enter logic with source textsearch.
        /// </summary>
        private void Window_MouseEnter(object sender, MouseEventArgs e)
        {
            LogHelper.Debug("ENTER");
            
            lock (isMouseInWndLock)
            {
                isMouseInWnd = true;
            }

            OnCusMouseEnter("textsearch");
        }

        /// <summary>
        /// Leaving does not hide the window when it is pinned, after user input, in Widget pattern
        /// or while already Hiding; otherwise the shared leave logic decides.
        /// </summary>
        private void Window_MouseLeave(object sender, MouseEventArgs e)
        {
            LogHelper.Debug("LEAVE");
            lock (isMouseInWndLock)
            {
                isMouseInWnd = false;
            }

            tranct = false;
            LogHelper.WriteLog("鼠标离开悬窗 + >>" + currentState.ToString());
            LogHelper.WriteLog("is mouse pos1 " + Mouse.GetPosition(this).ToString());

            if (isPined || hasWorked || cur_ui_Pattern == EmUIPattern.Widget || currentState == EmUIState.Hiding)
            { LogHelper.Info("有操作了 不再隐藏 + pin:{0} work:{1} s:{2}", pinlevel, hasWorked, currentState); return; }

            OnCusMouseLeave("textsearch");
        }

        private void WrapCheckRealMouseLeaved()
        {
            LogHelper.Debug("WrapCheckRealMouseLeaved");
            OnCusMouseLeave("textsearch");
        }
        int t_cnt = 0;
        private void WrapCheckRealMouseLeaved_Again()
        {
            t_cnt++;
            OnCusMouseLeave("textsearch");
        }
        /// <summary>
        /// Whether the browser pane may show when the input is empty; read by
        /// Update_WebbrowserVisible and sent in the show report.
        /// </summary>
        protected bool web_isextend = true;
        /// <summary>
        /// Check box on: back to the default height, layout Suspend_More, the choice is saved and
        /// the layout recomputed so the browser pane returns.
        /// </summary>
        private void ckWebExt_Checked(object sender, RoutedEventArgs e)
        {
            Evritra.BigData.BigDataMethod.clickEvent("S4444", null, null, null, null, null, null);

            this.layout_lastwell_hight = LayoutManager.GetInstance().GetDefaultSize_TextSearchView(cur_ui_Pattern).Height;
            cur_frame_layout = emFrameLayout.Suspend_More;
            EvritraBusiness.SaveUsingXiangXiuMode(true);
            this.UI_Layout_Data_New();
        }

        /// <summary>
        /// Check box off: layout Suspend_Less, saved; with empty input the recomputed Normal layout
        /// shrinks the window to layout_min_height (165).
        /// </summary>
        private void ckWebExt_Unchecked(object sender, RoutedEventArgs e)
        {
            Evritra.BigData.BigDataMethod.clickEvent("S6666", null, null, null, null, null, null);
            cur_frame_layout = emFrameLayout.Suspend_Less;
            EvritraBusiness.SaveUsingXiangXiuMode(false);
            this.UI_Layout_Data_New();
        }
        /// <summary>
        /// Calls Show directly, without the storyboard or state changes; Show creates the native
        /// window and raises Loaded, which runs the setup in Window_Loaded.
        /// </summary>
        internal void PreloadShow()
        {
            this.Show();
        }

        /// <summary>
        /// This is the only way into the delayed hide. Null and Hiding (already fading out) are
        /// ignored. From Show or Showing, AnimatHide is queued with a delay that depends on the
        /// reason, and the state moves to ShowPreviewHide. From ShowPreviewHide, the hide is
        /// rescheduled with the new reason. Hide passes the assert but then throws, so callers
        /// check the state first (ForceShrank does).
        /// </summary>
        private void stateReadyForHide(EmHideReason reason)
        {
           
            LogHelper.Debug("stateReadyForHide  : " + reason + " [ " + DebugState + " ]");

            if (currentState == EmUIState.Null || currentState == EmUIState.Hiding)
                return;

            GlobleVeriable.Assert(currentState == EmUIState.Show
                || currentState == EmUIState.ShowPreviewHide
                || currentState == EmUIState.Showing || currentState == EmUIState.Hide);
            Action<EmHideReason> action = AnimatHide;
            if (currentState == EmUIState.Show || currentState == EmUIState.Showing)
            {
                if (reason == EmHideReason.Force)
                    DelayWorker.DelayInvoke(TIME_FOCUS_WINDOWN_HIDE, action, EmHideReason.Force);
                else if (reason == EmHideReason.MouseLeave)
                    DelayWorker.DelayInvoke(ConfigFacade.BALL_LEAVE_TEXTVIEW_HIDE_TIME, action, EmHideReason.MouseLeave);
                else if (reason == EmHideReason.CloseBtn)
                    DelayWorker.DelayInvoke(TIME_BTNCLOSE_WINDOWN_HIDE, action, EmHideReason.CloseBtn);
                else if (reason == EmHideReason.Immediately)
                    DelayWorker.DelayInvoke(TIME_BTNCLOSE_WINDOWN_HIDE, action, EmHideReason.Immediately);
                else
                    GlobleVeriable.Assert(false);

                // lastReason is written only when a hide is actually queued, so CefHide receives
                // the reason of the latest scheduled hide.
                lastReason = reason;
                currentState = EmUIState.ShowPreviewHide;
            }
            else if (currentState == EmUIState.ShowPreviewHide)
            {
                stateReadyForHide_UpdateTime(reason);
            }
            else
            {
                throw new Exception("not support");
            }
        }

        /// <summary>
        /// Used once a hide is already queued. Force waits 150 ms and MouseLeave waits
        /// BALL_LEAVE_TEXTVIEW_HIDE_TIME; any other reason waits 0 ms and is queued as CloseBtn,
        /// while lastReason keeps the reason passed in.
        /// </summary>
        private void stateReadyForHide_UpdateTime(EmHideReason reason)
        {
            LogHelper.Debug("stateReadyForHide_UpdateTime  : " + reason);

            Action<EmHideReason> action = AnimatHide;
            if (reason == EmHideReason.Force)
            {
                LogHelper.Debug("****************Force(((((");
                DelayWorker.DelayInvoke(TIME_FOCUS_WINDOWN_HIDE, action, EmHideReason.Force);
            }
            else if (reason == EmHideReason.MouseLeave)
            {
                DelayWorker.DelayInvoke(ConfigFacade.BALL_LEAVE_TEXTVIEW_HIDE_TIME, action, EmHideReason.MouseLeave);
            }
            else
            {
                DelayWorker.DelayInvoke(TIME_BTNCLOSE_WINDOWN_HIDE, action, EmHideReason.CloseBtn);
            }
            lastReason = reason;
        }

        /// <summary>
        /// Returns the element's layout slot in relativeTo's coordinates, or Rect.Empty when the
        /// element is not a descendant or the transform fails; Rect.Empty contains no point, so hit
        /// tests against it fail.
        /// </summary>
        public static Rect BoundsRelativeTo(FrameworkElement element,
                                    Visual relativeTo)
        {
            if (!relativeTo.IsAncestorOf(element))
            { return Rect.Empty; }
            try
            {
                GeneralTransform xform = element.TransformToVisual(relativeTo);
                return xform.TransformBounds(
                  LayoutInformation.GetLayoutSlot(element));
            }
            catch (Exception ex) { LogHelper.Error(ex); return Rect.Empty; }
        }

        /// <summary>
        /// True only when the cursor lies inside both the window's render area and the tabFavDock
        /// element. GetCursorPos gives screen pixels, converted with PointFromScreen; that
        /// conversion throws without a PresentationSource, so the method returns false first.
        /// </summary>
        private bool IsMouseInWindows()
        {
            //1 使用屏幕坐标点  2 使用容器元素代替悬窗的本身 大部分问题不会在这里出现  直接检查 鼠标消息就好
            POINT p;
            WindowsHelper.GetCursorPos(out p);
            LogHelper.Debug("is mouse realpoint " + p.x.ToString() + "," + p.y.ToString());
            Point scr = new Point(p.x, p.y);

            if (PresentationSource.FromVisual(this) == null)
            {
                LogHelper.Debug("is mouse mapipoint 1.5 ");
                return false;
            }

            Point mapipoint = this.PointFromScreen(scr);

            Rect loadrect = new Rect(this.RenderSize);
            LogHelper.Debug("is mouse mapipoint2 " + mapipoint.ToString()
                + "(" + loadrect.ToString() + " )" +
                loadrect.Contains(mapipoint));

            // An empty RenderSize skips this test and leaves the decision to the tabFavDock
            // bounds.
            if (!loadrect.IsEmpty && !loadrect.Contains(mapipoint))
            {
                LogHelper.Debug("not contain mapipoint2 ");
                return false;
            }

            Rect rect = BoundsRelativeTo(tabFavDock, this);
            LogHelper.Debug("is mouse mapipoint3 " + mapipoint.ToString()
                + "(" + rect.ToString() + " )" +
              rect.Contains(mapipoint));
            if (rect.Contains(mapipoint))
            {
                // The mouse is inside the visual
                return true;
            }
            else
            {
                // The mouse is outside the visual
                return false;
            }

        }

        private void DealwithMouseLeave()
        {
            if (!hasWorked)
            {
                emActive winActive = getWinActiveType();
                if (winActive == emActive.WebBrowser) return;

                POINT p;
                WindowsHelper.GetCursorPos(out p);
                LogHelper.WriteLog("is mouse point2 " + p.x.ToString() + "," + p.y.ToString());
                Point scr = new Point(p.x, p.y);
                Point docpoint = this.PointFromScreen(scr);
                LogHelper.WriteLog("is mouse innerp " + docpoint.ToString() + new Rect(this.RenderSize).Contains(docpoint).ToString());

                if (new Rect(this.RenderSize).Contains(docpoint))
                {
                    return;
                }
                LogHelper.WriteLog("鼠标离开飘窗,2s后消失 " + winActive.ToString());
                LogHelper.WriteLog("is mouse pos " + Mouse.GetPosition(this).ToString());
                LogHelper.WriteLog("is RenderSize " + new Rect(this.RenderSize).ToString()
                    + new Rect(this.RenderSize).Contains(Mouse.GetPosition(this)));
                LogHelper.WriteLog("is front wind " + WindowsHelper.GetForegroundWindow().ToInt32().ToString("X"));

                var action = new Action<EmHideReason>(AnimatHide);
                DelayWorker.DelayInvoke(ConfigFacade.BALL_LEAVE_TEXTVIEW_HIDE_TIME, action, EmHideReason.MouseLeave);
            }
            else
                LogHelper.Debug("已经有过工作 不隐藏? 进入准备离开状态, 2");
        }

        /// <summary>
        /// Records activation under the lock so a queued DealwithDeactive can see it was overtaken,
        /// and stamps the activation time.
        /// </summary>
        [Obsolete]
        private void Window_Activated(object sender, EventArgs e)
        {
            LogHelper.Debug("★text search Window_Activated \t[" + currentState.ToString());

            lock (isWndowActiveLock)
            {
                isWndowActive = true;
            }

            isquickActive = true;
            lastActiveTime = DateTime.Now;
        }

        /// <summary>
        /// DealwithDeactive is queued at Send, the highest dispatcher priority, so it runs ahead of
        /// other pending work.
        /// </summary>
        private void Window_Deactivated(object sender, EventArgs e)
        {
            LogHelper.Debug("☆text search Window_Deactivated \t[" + currentState.ToString());

            lock (isWndowActiveLock)
            {
                isWndowActive = false;
            }

            this.Dispatcher.BeginInvoke(new Action<String>(DealwithDeactive),
                System.Windows.Threading.DispatcherPriority.Send,
                "☆text search Window_Deactivated");
        }

        /// <summary>
        /// Any mouse press inside marks the window as worked and cancels a queued hide.
        /// </summary>
        private void Window_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            hasWorked = true;
            CancelHiding("窗体点击");
        }

        /// <summary>
        /// Decides whether losing focus hides the window; ignored in Widget pattern. It stops when
        /// the flag shows a newer activation, when the cursor is still over tabFavDock, or when
        /// pinned. In Show or ShowPreviewHide a Force hide is queued only if neither this window
        /// nor the browser pane is active, because focus may have moved between the two.
        /// </summary>
        private void DealwithDeactive(String info)
        {
            if (AppContext.GetInstance().UIPattern == EmUIPattern.Widget)
            {
              
                return;
            }

            if (isWndowActive)
            {
                LogHelper.Debug("线程冲突~ 悬窗已经处于激活态");
                return;
            }

            LogHelper.Debug("悬窗失焦DD......" + info + DebugState);
            if (IsMouseInWindows())
            {
                LogHelper.Debug("悬窗失焦...但是光标还在... 继续处理");
                return;
            }

            if (isPined)
            {
                
                return;
            }
            if (currentState == EmUIState.Show
                    || currentState == EmUIState.ShowPreviewHide)
            {
                if (isPined)//上面的两个判断已经足够 因为  同一线程保护 不太可能是时序问题 除非下层有锁  包括wnd的
                {
                    return;
                }
                var type = getWinActiveType();
                if (type == emActive.None)
                {
                    stateReadyForHide(EmHideReason.Force);
                }
                else
                {
                    LogHelper.Info("悬窗还有残留焦点 在" + type.ToString());
                }
            }
            else if (currentState == EmUIState.ShowPreviewHide)
            {
                stateReadyForHide(EmHideReason.Force);
            }
        }



        /// <summary>
        /// True when either this window or the browser pane is active.
        /// </summary>
        private bool isWindowActived()
        {
            var type = getWinActiveType();
            return type != emActive.None;
        }
        /// <summary>
        /// This window is checked first, so when both report active the result is SearchView.
        /// </summary>
        internal emActive getWinActiveType()
        {
            if (WindowsHelper.IsActive(this))
            {
                return emActive.SearchView;
            }
            else if (uccefbrowser.IsWndActived())
            {
                return emActive.WebBrowser;
            }
            else
            {
                return emActive.None;
            }
        }

        /// <summary>
        /// Escape clears a non-empty input and keeps focus; pressed on an empty input in Normal
        /// pattern it queues a Force hide after 100 ms.
        /// </summary>
        private void TextSearchView_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                if (ucTextInput.Text.Length > 0)
                {
                    ucTextInput.Clear();
                    ucTextInput.txtInput.Focus();
                }
                else
                {
                    if (cur_ui_Pattern == EmUIPattern.Normal)
                        DelayWorker.DelayInvoke(100, new Action<EmHideReason>(AnimatHide), EmHideReason.Force);
                }
            }
        }

        /// <summary>
        /// Enter runs the selected result; with none selected it searches the web for the text.
        /// </summary>
        public void SearchContentKeyEnter(string text)
        {
            if (!ucSearchList.RunSelected())
            {
                ucTextInput.EnterPressed();
            }
        }

        /// <summary>
        /// Moves the result list's selection forward or back.
        /// </summary>
        internal void SearchContentMoveNext(bool next)
        {
            ucSearchList.MoveNext(next);
        }
        /// <summary>
        /// Returns foreground to the window recorded by MakeInputForce, if any, and logs the class
        /// name of whatever window is in front afterwards.
        /// </summary>
        void TryRetriveLastWindow()
        {
            if (itr_last_window != IntPtr.Zero)
            {
                WindowsHelper.SetForegroundWindow(itr_last_window);

                LogHelper.Info("恢复上个窗体 old window {0:x}", itr_last_window.ToInt32());

                StringBuilder sb = new StringBuilder(256);

                WindowsHelper.GetClassName(WindowsHelper.GetForegroundWindow(), sb, 256);
                LogHelper.Debug(sb.ToString());
            }
        }

        /// <summary>
        /// Ignored in Widget pattern. Without force only the queued ShowWithForceInput is removed.
        /// With force, a running show storyboard is stopped, the state jumps straight to Hide, and
        /// isCancelShowing keeps a completion from focusing the input.
        /// </summary>
        internal void CancelShow(bool force = false)
        {
            LogHelper.WriteLog("这里需要取消显示" + currentState.ToString());
            if (cur_ui_Pattern == EmUIPattern.Widget)
                return;

            if (force)
            {
                if (currentState == EmUIState.Showing)
                {
                    sbWindowShow.Stop();
                    LogHelper.WriteLog("停止动画: " + false.ToString());
                    currentState = EmUIState.Hide;
                }

                isCancelShowing = true;
            }


            DelayWorker.CancelInvoke(new Action(ShowWithForceInput));
        }

        /// <summary>
        /// Reads hidden-ness from nineGridsBorder's opacity: exactly 0 counts as hidden, anything
        /// else as shown. Setting true writes 0 and false writes 1.
        /// </summary>
        public bool IsWindowsHide
        {
            get { return nineGridsBorder.Opacity == 0; }
            set
            {
                nineGridsBorder.Opacity = value ? 0 : 1;
            }
        }

        public bool IsPined
        {
            get
            {
                return isPined;
            }
        }
        public bool IsTryShowMentor
        {
            get { return isTryShowMentor; }
            set { isTryShowMentor = value; }
        }
        /// <summary>
        /// Reports the show with the check box state (true when the box is not visible), cancels a
        /// queued hide if the window is shown, then queues ShowWithForceInput after time ms.
        /// </summary>
        public void DelayShow(int time)
        {
            if (ckWebExt.Visibility == Visibility.Collapsed || ckWebExt.Visibility == Visibility.Hidden)
                ucSpeed.BigDataOnShow(true);
            else
                ucSpeed.BigDataOnShow((bool)ckWebExt.IsChecked);
            LogHelper.Debug("^^^悬窗准备显示 by时间 {0}", time);
            if (!IsWindowsHide)
            {
                CancelHiding("悬窗准备显示");
            }

            DelayWorker.DelayInvoke(time, new Action(ShowWithForceInput));
        }

        /// <summary>
        /// Queues a LongIdle hide after time ms unless pinned, already hidden, or the input holds
        /// text.
        /// </summary>
        internal void DelayHide(int time)
        {
            if (isPined)
                return;
            if (IsWindowsHide)
                return;
            if (ucTextInput.Text.Length > 0)
                return;

           

            LogHelper.Debug("***延迟隐藏 by时间 {0}", time);

            var action = new Action<EmHideReason>(AnimatHide);
            DelayWorker.DelayInvoke(time, action, EmHideReason.LongIdle);
        }

        /// <summary>
        /// Height restored whenever the full layout is shown; updated by ResetScreenSize,
        /// ckWebExt_Checked, ViewSwitchTo and the vertical resize thumb. layout_min_height is the
        /// Normal height with empty input under Suspend_Less.
        /// </summary>
        double layout_lastwell_hight = 570;
        double layout_min_height = 165;

        private void WindowShow_PreviewInit()
        {
            layout_lastwell_hight = LayoutManager.GetInstance().GetDefaultSize_TextSearchView(cur_ui_Pattern).Height;
            WindowShow_Init();
        }

        /// <summary>
        /// Prepares the next show: hasWorked and isCancelShowing go false, the input text survives
        /// only if the last hide finished within SEARCH_RESERVE_TIME ms, and the layout is
        /// recomputed. Visibility follows the state, Collapsed for Hide and Visible otherwise, so
        /// the call queued after a hide keeps the window collapsed.
        /// </summary>
        private void WindowShow_Init()
        {
            LogHelper.WriteLog("初始化窗口信息");
            hasWorked = false;

            if ((DateTime.Now - time_lastShow).TotalMilliseconds > ConfigFacade.SEARCH_RESERVE_TIME)
            {
                ucTextInput.Clear();
            }
            UI_Layout_Data_New();

            isCancelShowing = false;
            if (currentState == EmUIState.Hide)
                this.Visibility = Visibility.Collapsed;
            else
                this.Visibility = Visibility.Visible;
        }

    
        /// <summary>
        /// Stamped when the hide storyboard completes; WindowShow_Init measures text retention from
        /// it.
        /// </summary>
        DateTime time_lastShow = DateTime.Now;
        protected bool isquickActive = true;
        /// <summary>
        /// Margins for CheckPosition: the screen rectangle is widened by 300 on the left and right
        /// and 400 on the top and bottom.
        /// </summary>
        double ExternalXValue_ExpensionArea = 300;
        double ExternalYValue_ExpensionArea = 400;


        /// <summary>
        /// Entry point of every show. Calls within 500 ms of the previous attempt are dropped, e.g.
        /// a second hover 200 ms after the first does nothing; the stamp is taken before the other
        /// checks, so a rejected attempt still starts a new 500 ms window. It also returns when the
        /// window already counts as shown or MainWindow is dragging, tied to an edge or animating.
        /// </summary>
        public void ShowWithForceInput()
        {
            LogHelper.WriteLog("ShowWithForceInput");
            TimeSpan time_distance = DateTime.Now - lastShowTime;
            if (time_distance.TotalMilliseconds > 0 &&
                time_distance.TotalMilliseconds < 500)
                return;

            lastShowTime = DateTime.Now;

            if (!IsWindowsHide)
                return;
            if (MainWindow.GetInstance().GetCurrentMode() == EmBallMode.Draging
                || MainWindow.GetInstance().GetCurrentMode() == EmBallMode.Tie_Top
                || MainWindow.GetInstance().GetCurrentMode() == EmBallMode.Tie_Left
                || MainWindow.GetInstance().GetCurrentMode() == EmBallMode.Tie_Rigth
                || MainWindow.GetInstance().IsAnimating)
                return;

            // In Normal pattern the window is positioned against MainWindow before it is shown.
            if (AppContext.GetInstance().UIPattern == EmUIPattern.Normal)
                WndHelper.TieWnd(this, MainWindow.GetInstance(), true);
            UI_Layout_Data_New();
            Show();
            // The border is set to opacity 0 before the storyboard begins.
            IsWindowsHide = true;

            if (sbWindowShow != null)
            {
                LogHelper.WriteLog("sbWindowShow.Begin from current state" + currentState.ToString());

                // These states are only logged; the show goes ahead.
                if (currentState == EmUIState.Hiding
                    || currentState == EmUIState.Showing || currentState == EmUIState.Show)
                    LogHelper.WriteLog("Error state" + currentState.ToString());

                // Showing is set before WindowShow_Init so that its Visibility choice is Visible.
                currentState = EmUIState.Showing;

                WindowShow_Init();

                sbWindowShow.Begin();

                if (AppContext.GetInstance().UseHotWord)
                {
                    hotwordTimer?.Start();
                }
                ucTextInput.UpdateHotword();
            }
        }

        /// <summary>
        /// Removes a queued AnimatHide whatever its reason and reports whether one was found. The
        /// state is left as it is, so a ShowPreviewHide window stays there and its next hide
        /// request goes through stateReadyForHide_UpdateTime.
        /// </summary>
        public bool CancelHiding(String strReason)
        {
            var task = DelayWorker.CancelInvoke(new Action<EmHideReason>(AnimatHide));
            if (task != null)
            {
                LogHelper.Debug("... 取消隐藏任务 [" + task.msecond.ToString() + "]" + strReason);

                return true;
            }
            else
            {
                LogHelper.Debug(strReason + "... 取消隐藏 ");

                return false;
            }
        }

        /// <summary>
        /// Runs queued hides; ignored in Widget pattern or when the window already counts as
        /// hidden. Another queued hide is removed first, the browser pane is hidden at once, the
        /// state becomes Hiding and the storyboard starts; its completion sets Hide.
        /// </summary>
        public virtual void AnimatHide(EmHideReason reason)
        {
            LogHelper.WriteLog("AnimatHide|\tparam  :  " + reason.ToString());
            if (cur_ui_Pattern == EmUIPattern.Widget)
                return;
            if (IsWindowsHide)
                return;
            CancelHiding("执行隐藏动画");

            uccefbrowser.Visibility = Visibility.Hidden;
            
            if (sbWindowHide != null)
            {
                LogHelper.WriteLog("sbWindowHide.Begin ---- " + reason.ToString());
                currentState = EmUIState.Hiding;
                conversationInput?.ConversationFinish();
                sbWindowHide.Begin();
                if (hotwordTimer.IsEnabled)
                {
                    hotwordTimer?.Stop();
                }
            }
        }
        /// <summary>
        /// The browser pane shows only when extension is wanted and the input is empty.
        /// </summary>
        protected void Update_WebbrowserVisible(bool webshowextend)
        {
            if (webshowextend && ucTextInput.txtInput.Text.Length == 0)
            {
                uccefbrowser.Visibility = Visibility.Visible;
            }
            else
            {
                uccefbrowser.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Recomputes which pane is shown and the height, only in Showing, Show or ShowPreviewHide.
        /// With text, the list replaces the browser in both patterns. In Normal pattern, empty
        /// input under Suspend_Less gives 165 and leaves the browser as it was; otherwise the
        /// height is layout_lastwell_hight. E.g. unchecking ckWebExt on an empty input gives 165,
        /// and typing one letter restores the remembered height.
        /// </summary>
        private void UI_Layout_Data_New()
        {
            if (currentState == EmUIState.Show || currentState == EmUIState.ShowPreviewHide
                || currentState == EmUIState.Showing)
            {
                if (cur_ui_Pattern == EmUIPattern.Widget)
                {
                    if (ucTextInput.Text.Length == 0)
                    {
                        uccefbrowser.Visibility = Visibility.Visible;
                        ucSearchList.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        uccefbrowser.Visibility = Visibility.Collapsed;
                        ucSearchList.Visibility = Visibility.Visible;
                    }
                    if (cur_frame_layout == emFrameLayout.Suspend_Less)
                    {
                        this.Height = layout_lastwell_hight;
                    }
                }
                else
                {
                    if (ucTextInput.Text.Length == 0)
                    {
                        if (cur_frame_layout != emFrameLayout.Suspend_Less)
                            uccefbrowser.Visibility = Visibility.Visible;

                        ucSearchList.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        uccefbrowser.Visibility = Visibility.Collapsed;
                        ucSearchList.Visibility = Visibility.Visible;
                    }

                    if (ucTextInput.Text.Length == 0 && cur_frame_layout == emFrameLayout.Suspend_Less)
                        this.Height = layout_min_height;
                    else
                        this.Height = layout_lastwell_hight;

                    // The check box is offered only on an empty input and only for the More and
                    // Less layouts.
                    if (ucTextInput.Text.Length == 0
                         && (cur_frame_layout == emFrameLayout.Suspend_More|| cur_frame_layout == emFrameLayout.Suspend_Less))
                        ckWebExt.Visibility = Visibility.Visible;
                    else
                        ckWebExt.Visibility = Visibility.Collapsed;
                }

            }
        }

        /// <summary>
        /// Vertical resize: a change that would reach MinHeight is ignored, e.g. Height 300,
        /// MinHeight 165 and a change of -140 would give 160, so nothing moves; at or under
        /// MinHeight the height grows by 1 to get off the limit. The result is remembered in
        /// layout_lastwell_hight.
        /// </summary>
        private void Thumb_DragDelta_NS(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            if (this.Height > this.MinHeight)
            {
                if (this.Height + e.VerticalChange > this.MinHeight)
                    this.Height += e.VerticalChange;
            }
            else
                this.Height += 1;

            layout_lastwell_hight = this.Height;
            Console.WriteLine($"Width-{this.Width},Height-{this.Height}");
        }

        /// <summary>
        /// Corner resize: same rule in both directions, except that a width at or under MinWidth is
        /// set to MinWidth + 1. This thumb does not update layout_lastwell_hight.
        /// </summary>
        private void Thumb_DragDelta_SE(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            if (this.Width > this.MinWidth)
            {
                if (this.Width + e.HorizontalChange > this.MinWidth)
                    this.Width += e.HorizontalChange;
            }
            else
                this.Width = this.MinWidth + 1;

            if (this.Height > this.MinHeight)
            {
                if (this.Height + e.VerticalChange > this.MinHeight)
                    this.Height += e.VerticalChange;
            }
            else
                this.Height += 1;
        }

        /// <summary>
        /// Normal pattern: releases the SelfClose pin and queues a CloseBtn hide with no delay.
        /// Widget pattern: opens a modal exit dialog; CloseWin sets Normal and quits the
        /// application, BackToBall switches to Normal and hides at once, and any other result does
        /// nothing.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {

            if (cur_ui_Pattern == EmUIPattern.Normal)
                Evritra.BigData.BigDataMethod.clickEvent("S0013", null, null, null, null, null, null);
            else
                Evritra.BigData.BigDataMethod.clickEvent("S0016", null, null, null, null, null, null);

            if (AppContext.GetInstance().UIPattern == EmUIPattern.Normal)
            {
                UnSetPinup(EmPinLevel.SelfClose);
                this.stateReadyForHide(EmHideReason.CloseBtn);
            }
            else
            {
                WExitAlert exit = new WExitAlert();
                exit.Owner = this;
                exit.ShowDialog();
                if (exit.ExitReason == WExitAlert.EmExitReason.CloseWin)
                {
                    AppContext.GetInstance().UIPattern = EmUIPattern.Normal;
                    EvritraBusiness.ApplicationQuit();
                }
                else if (exit.ExitReason == WExitAlert.EmExitReason.BackToBall)
                {
                    this.ViewSwitchTo(EmUIPattern.Normal);
                    stateReadyForHide( EmHideReason.Immediately);
                }
            }

        }
        /// <summary>
        /// Reports the click and opens the WRightMenu window.
        /// </summary>
        private void btnMenu_Click(object sender, RoutedEventArgs e)
        {

            Evritra.BigData.BigDataMethod.clickEvent("S0015", null, null, null, null, null, null);

            WndHelper.ShowWindow<WRightMenu>();
        }
        /// <summary>
        /// Toggles between Normal and Widget after cancelling queued hide and show work and
        /// restarting the hot-word timer; the input's visual brush is refreshed when it holds no
        /// word.
        /// </summary>
        private void btnSwitch_Click(object sender, RoutedEventArgs e)
        {
            if (cur_ui_Pattern == EmUIPattern.Normal)
                Evritra.BigData.BigDataMethod.clickEvent("S0012", null, null, null, null, null, null);

            CancelHiding("切换/widget风格");
            CancelShow();
            RestartTimer();
            this.ViewSwitchTo(cur_ui_Pattern == EmUIPattern.Widget ? EmUIPattern.Normal : EmUIPattern.Widget);
            if(!ucTextInput.HasWord)
                ucTextInput.UpdateVisualBrush();
        }
        public void UpdateVisualBrush(string value)
        {
            ucTextInput.UpdateVisualBrush(value);
        }

        /// <summary>
        /// Normal pattern only: sets ckWebExt's visibility and checked state from cur_frame_layout.
        /// Window_Loaded calls this before attaching the Checked/Unchecked handlers, so setting
        /// IsChecked here neither saves nor relays out.
        /// </summary>
        private void ViewInit()
        {
            if(cur_ui_Pattern != EmUIPattern.Widget)
            {
                if(cur_frame_layout ==emFrameLayout.Suspend_More|| cur_frame_layout == emFrameLayout.Suspend_Less)
                    this.ckWebExt.Visibility = Visibility.Visible;
                else
                    this.ckWebExt.Visibility = Visibility.Collapsed;
                if(cur_frame_layout == emFrameLayout.Suspend_Less)
                    ckWebExt.IsChecked = false;
                else
                    ckWebExt.IsChecked = true;
            }
        }
        /// <summary>
        /// Switches back to Normal after 350 ms; returns at once if already Normal.
        /// </summary>
        public void ShowSuspendView()
        {
            if (cur_ui_Pattern == EmUIPattern.Normal) return;//already suspend view
            DelayWorker.DelayInvoke(350, new Action(() =>
            {
                this.ViewSwitchTo(EmUIPattern.Normal);
            }));
        }
        /// <summary>
        /// Shows the window if needed, then switches to Widget. From Hide or Null the show is
        /// queued at 0 ms and the switch at 350 ms; from Hiding the show waits 300 ms; from Show or
        /// ShowPreviewHide the switch is queued at 0 ms; from Showing only the switch is queued, at
        /// 350 ms.
        /// </summary>
        public void ShowWidgetView()
        {
            if (cur_ui_Pattern == EmUIPattern.Widget) return;//already widget view
            int showdelay = 350;
            if (currentState == EmUIState.Hide || currentState == EmUIState.Null)
                DelayShow(0);
            else if (currentState == EmUIState.Showing)
            {
            }
            else if (currentState == EmUIState.Show || currentState == EmUIState.ShowPreviewHide)
            {
                showdelay = 0;
            }
            else if (currentState == EmUIState.Hiding)
                DelayShow(300);

            DelayWorker.DelayInvoke(showdelay, new Action(() =>
            {
                this.ViewSwitchTo(EmUIPattern.Widget);
            }));
        }
        /// <summary>
        /// Nothing happens when the pattern is unchanged. Widget hides MainWindow, docks this
        /// window at the top right, embeds it in the desktop and subscribes the hotkey toggle;
        /// Normal shows MainWindow, releases the embedding, queues a hide after 30 ms and
        /// unsubscribes the hotkey. Both apply the pattern's skin, browser mode and default height,
        /// save the location and write the pattern to AppContext.
        /// </summary>
        private void ViewSwitchTo(EmUIPattern emUIPattern)
        {
            if (cur_ui_Pattern == emUIPattern) return;
            cur_ui_Pattern = emUIPattern;
            if (cur_ui_Pattern == EmUIPattern.Widget)
            {
                LogHelper.WriteLog("切换到Widget模式");
                MainWindow.GetInstance()?.Hide();

                // E.g. a 1920 px wide screen and a width of 400 give WidgetX 1510 and WidgetY 10.
                AppContext.GetInstance().WidgetX = ((int)SystemParameters.PrimaryScreenWidth - (int)this.Width) - 10;
                AppContext.GetInstance().WidgetY = 10;
                Left = AppContext.GetInstance().WidgetX;
                Top = AppContext.GetInstance().WidgetY;

                ucSpeed.Visibility = Visibility.Collapsed;
                ucLogo.Visibility = Visibility.Visible;
                btnMenu.Visibility = Visibility.Visible;
                SetWidget(true);
                btnSwitch.Visibility = Visibility.Collapsed;
                btnSwitchPin.Visibility = Visibility.Visible;
                WMessageView.GetInstance().OnSetPattern(cur_ui_Pattern);
                // Added here and removed in the Normal branch; the early return on an unchanged
                // pattern keeps the two alternating, so at most one subscription stands.
                HotKeyManger.GetInstance().ShortcutEvent += WTextSearchView_ShortcutEvent;
                SkinManager.GetInstance().SwitchStyle(cur_ui_Pattern);
                AppContext.GetInstance().UIPattern = cur_ui_Pattern;
                this.uccefbrowser.CefRefreshMode();
                AppManager.GetInstance().SwitchPattern(cur_ui_Pattern);
                Size sSize = LayoutManager.GetInstance().GetDefaultSize_TextSearchView(cur_ui_Pattern);
                this.Height = this.layout_lastwell_hight = sSize.Height;
                ckWebExt.Visibility = Visibility.Collapsed;
                EvritraBusiness.SaveLocation();
            }
            else
            {
                LogHelper.WriteLog("切换到Normal模式");
                MainWindow.GetInstance()?.Show();

                SetWidget(false);
                DelayHide(30);
                btnSwitch.Visibility = Visibility.Visible;
                btnSwitchPin.Visibility = Visibility.Collapsed;
                WMessageView.GetInstance().OnSetPattern(cur_ui_Pattern);
                HotKeyManger.GetInstance().ShortcutEvent -= WTextSearchView_ShortcutEvent;
                ucSpeed.Visibility = Visibility.Visible;
                ucLogo.Visibility = Visibility.Collapsed;
                btnMenu.Visibility = Visibility.Collapsed;
                AppContext.GetInstance().UIPattern = cur_ui_Pattern;
                SkinManager.GetInstance().SwitchStyle(cur_ui_Pattern);
                this.uccefbrowser.CefRefreshMode();
                Size sSize = LayoutManager.GetInstance().GetDefaultSize_TextSearchView(cur_ui_Pattern);
                this.Height = this.layout_lastwell_hight = sSize.Height;
                AppManager.GetInstance().SwitchPattern(cur_ui_Pattern);

                EvritraBusiness.SaveLocation();
            }
            AppContext.GetInstance().UIPattern = cur_ui_Pattern;
        }

        /// <summary>
        /// true: MainWindow leaves topmost, this window and the browser pane are embedded in the
        /// desktop and Topmost goes off. false undoes each of these steps.
        /// </summary>
        internal void SetWidget(bool widget)
        {
            if (widget)
            {
                MainWindow.GetInstance()?.SetTopMostMode(false);

                WndHelper.InsertToDesktop(this);

                uccefbrowser.InsertToDesktop(true);
                this.Topmost = false;

            }
            else
            {
                this.Topmost = true;
                MainWindow.GetInstance()?.SetTopMostMode(true);
                uccefbrowser.InsertToDesktop(false);

                WndHelper.UnInsertToDesktop(this);
            }
        }

        /// <summary>
        /// The CEF browser window created in OnSourceInitialized is moved along with this one; in
        /// Widget pattern the message view follows too.
        /// </summary>
        private void Window_LocationChanged(object sender, EventArgs e)
        {
            uccefbrowser.ResiteLocation();
            if (AppContext.GetInstance().UIPattern == EmUIPattern.Widget)
                WMessageView.GetInstance().ResiteLocation();
        }

        private void ResiteLocation()
        {
        }

        /// <summary>
        /// Skin change from SkinManager: the browser pane refreshes its skin.
        /// </summary>
        public void OnSkinChanged(EmSkin skin)
        {
            RefreshSkin();
        }
        private void RefreshSkin()
        {
            if (AppContext.GetInstance().UIPattern == EmUIPattern.Widget
                || AppContext.GetInstance().CurrentSkin == EmSkin.DrariBex
                || AppContext.GetInstance().CurrentSkin == EmSkin.Rescuer)
            {
                uccefbrowser.CefRefreshSkin();

            }
            else
            {
                uccefbrowser.CefRefreshSkin();
            }
        }



        /// <summary>
        /// Creates the instance on first call; TryGetInstance returns null until then.
        /// </summary>
        public static WTextSearchView GetInstance()
        {
            if (_instance == null)
            {
                _instance = new WTextSearchView();
            }
            return _instance;
        }
        public static WTextSearchView TryGetInstance()
        {
            return _instance;
        }
        /// <summary>
        /// Size requested for the singleton: 0 or -1 leaves a dimension unchanged, other values are
        /// padded, e.g. 400 x 300 gives 410 x 330. Both 0 resets the default size through
        /// LayoutManager.
        /// </summary>
        internal void CefSetSize(int width, int height)
        {
            if (width != 0 && width != -1)
                WTextSearchView.GetInstance().Width = width + 10;
            if (height != 0 && height != -1)
                WTextSearchView.GetInstance().Height = height + 30;

            if (height == 0 && width == 0)
            {
                LayoutManager.GetInstance().ResetTextSearchSize(this);
            }
        }

        /// <summary>
        /// Pins the window; the latest level replaces the previous one.
        /// </summary>
        public void SetPinup(EmPinLevel reason)
        {
            LogHelper.Info("pin = " + reason.ToString());
            isPined = true;
            pinlevel = reason;
        }

        /// <summary>
        /// A MentorShow pin is released only by a level whose value is at least MentorShow; lower
        /// ones are refused. Releasing clears isPined but keeps pinlevel, and releasing from
        /// MentorShow activates the window.
        /// </summary>
        public void UnSetPinup(EmPinLevel reason)
        {
            LogHelper.Info("unpin = " + reason.ToString());
            if(pinlevel == EmPinLevel.MentorShow && reason < pinlevel)
            {
                LogHelper.Debug("unpin = failed" + reason.ToString());
                return;
            }
            isPined = false;
            if (pinlevel == EmPinLevel.MentorShow)
                WindowsHelper.ActivateWindow(this);
           
        }

        /// <summary>
        /// Unregisters the skin listener here as well as on Unloaded.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            SkinManager.GetInstance().UnRegistListen(this);
        }

        //切换样式
        private void btnSwitchPin_Click(object sender, RoutedEventArgs e)
        {
            if (cur_ui_Pattern == EmUIPattern.Widget)
                Evritra.BigData.BigDataMethod.clickEvent("S0014", null, null, null, null, null, null);

            CancelHiding("切换样式");
            CancelShow();
            // isWidget is read before ViewSwitchTo changes cur_ui_Pattern; when leaving Widget the
            // window releases the SelfClose pin and hides at once.
            var isWidget = cur_ui_Pattern == EmUIPattern.Widget;
            this.ViewSwitchTo(cur_ui_Pattern == EmUIPattern.Widget ? EmUIPattern.Normal : EmUIPattern.Widget);
            if (isWidget)
            {
                UnSetPinup(EmPinLevel.SelfClose);
                stateReadyForHide(EmHideReason.Immediately);
            }
                
        }

        /// <summary>
        /// Shared enter logic for the window, the browser pane and other callers such as mainball;
        /// ignored in Widget pattern. A window in Hide or Null gets a show queued after
        /// BALL_HOVER_SEARCHVIEW ms, and Showing is left to finish. A shown window cancels its
        /// queued hide, and an enter from mainball also activates it.
        /// </summary>
        internal void OnCusMouseEnter(string type)
        {
            if (EmUIPattern.Widget == AppContext.GetInstance().UIPattern)
                return;

            LogHelper.Debug("鼠标进入悬窗 " + currentState.ToString() + " from:" + type + " state:" + DebugState);
            if (IsWindowsHide)
            {
                LogHelper.Debug("悬窗处于隐藏态,需要弹出 " + currentState.ToString());

                GlobleVeriable.Assert(currentState == EmUIState.Null || currentState == EmUIState.Hide
                    || currentState == EmUIState.Showing || currentState == EmUIState.ShowPreviewHide);
                if (currentState == EmUIState.Hide || currentState == EmUIState.Null)
                {
                    DelayShow(ConfigFacade.BALL_HOVER_SEARCHVIEW);
                   
                }
                return;
            }

            if (currentState == EmUIState.Hide || currentState == EmUIState.Null)
            {
                DelayShow(ConfigFacade.BALL_HOVER_SEARCHVIEW);
                return;
            }

            if (currentState == EmUIState.Show || currentState == EmUIState.ShowPreviewHide)
            {
                CancelHiding("鼠标进入悬窗");

                if (type == "mainball")
                {

                    WindowsHelper.ActivateWindow(new WindowInteropHelper(this).Handle);
                }
          
            }
        }

        /// <summary>
        /// Shared leave logic; ignored in Widget pattern. In Show or ShowPreviewHide a pin keeps
        /// the window; with neither it nor the browser pane active a Force hide (150 ms) is queued;
        /// when active without user input a MouseLeave hide is queued; after input it stays. In
        /// Hide or Null the pending show is cancelled; in Showing the animation continues.
        /// </summary>
        internal void OnCusMouseLeave(string type)
        {
            if (cur_ui_Pattern == EmUIPattern.Widget)
                return;

            LogHelper.Debug("OnCusMouseLeave " + type + " state" + DebugState);
            LogHelper.Debug("鼠标离开事件: real=" + IsMouseInWindows().ToString());
            if (currentState == EmUIState.Show || currentState == EmUIState.ShowPreviewHide)
            {
                if (isPined)
                    return;
                if (!isWindowActived())
                {
                    LogHelper.Debug("no actived 离开发现也没焦点-立刻隐藏");
                    stateReadyForHide(EmHideReason.Force);
                    return;
                }
                if (!hasWorked)
                {
                    stateReadyForHide(EmHideReason.MouseLeave);
                }
                else
                {
                    LogHelper.Debug("HasWorked  保留悬窗");
                }
            }
            else if (currentState == EmUIState.Hide || currentState == EmUIState.Null)
            {
                LogHelper.Debug("不要显示" + type);
                CancelShow(true);
                return;
            }
            else if (currentState == EmUIState.Showing)
            {
                LogHelper.Debug("鼠标离开主球 展示继续");
            }
        }

        /// <summary>
        /// Keeps the message view placed next to this window in Widget pattern.
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (AppContext.GetInstance().UIPattern == EmUIPattern.Widget)
                WMessageView.GetInstance().ResiteLocation();
        }

        private void SetHost(IUIPinup host)
        {
            this.uihost = host;
        }
        /// <summary>
        /// Values of cur_frame_layout.
        /// </summary>
        enum emFrameLayout
        {
            Suspend_Normal = 0,
            Suspend_Less = 1,
            Suspend_More = 2,
            Widget_Normal = 3,
        }
        /// <summary>
        /// Appends keyword to each configured search URL and runs each as a web command, then
        /// shrinks; an empty list opens nothing but the window still hides.
        /// </summary>
        public void OpenSearch(string keyword)
        {
            var list = ConfigFacade.GetInstance().GetUnionSearchUrlList();
            foreach (var model in list)
            {
                string url = model.Url + keyword;
                EvritraBusiness.RunCommand("cmd_web", url);
            }
            ForceShrank();
        }

        /// <summary>
        /// Each of these open calls runs its command first and then hides the window with no delay.
        /// </summary>
        public void OpenWeb(string url)
        {
            EvritraBusiness.RunCommand("cmd_web", url);
            ForceShrank();
        }
        public void OpenFile(string url)
        {
            EvritraBusiness.RunCommand("cmd_app", url);
            ForceShrank();
        }
        public void OpenDirectory(string filepath)
        {
            EvritraBusiness.OpenExplore(filepath);
            ForceShrank();
        }

        /// <summary>
        /// Queues an Immediately hide, which waits 0 ms.
        /// </summary>
        private void ForceShrank()
        {
            if (currentState != EmUIState.Hide)
            {
                stateReadyForHide(EmHideReason.Immediately);
            }
        }

        /// <summary>
        /// After a drag, while current_Mode is still Draging, snaps the window toward an edge it
        /// went too far past.
        /// </summary>
        private void Window_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (current_Mode == EmBallMode.Draging)
            {
                CheckPosition();
            }
        }

        /// <summary>
        /// Tests the window against the screen widened by the margins, e.g. a 1920 x 1040 area
        /// becomes (-300, -400, 2520, 1840). IsOutSide's int is cast to Position: left results move
        /// Left so a precentageHide share of the width lies past the left edge, right results
        /// likewise past the right edge, and bottom moves Top so that share of the height lies
        /// below; inside and unmatched values leave it alone.
        /// </summary>
        private void CheckPosition()
        {
            Rect source = new Rect(Left, Top, this.Width, this.Height);
            double sWidth = SystemParameters.PrimaryScreenWidth;
            double sHeight = SystemParameters.WorkArea.Height;
            Rect show = new Rect(-ExternalXValue_ExpensionArea, -ExternalYValue_ExpensionArea, sWidth + ExternalXValue_ExpensionArea * 2, sHeight + ExternalYValue_ExpensionArea * 2);
            int PositionValue = WndHelper.IsOutSide(source, show);

            Position pos = (Position)PositionValue;
            Console.WriteLine($"value {PositionValue} enum{pos.ToString()}");

            switch (pos)
            {
                case Position.left:
                    Left = -this.Width * WndHelper.precentageHide;
                    break;
                case Position.topleft:
                    Left = -this.Width * WndHelper.precentageHide;
                    break;
                case Position.bottomleft:
                    Left = -this.Width * WndHelper.precentageHide;
                    break;
                case Position.right:
                    Left = sWidth - this.Width * (1 - WndHelper.precentageHide);
                    break;
                case Position.topright:
                    Left = sWidth - this.Width * (1 - WndHelper.precentageHide);
                    break;
                case Position.bottomright:
                    Left = sWidth - this.Width * (1 - WndHelper.precentageHide);
                    break;
                case Position.bottom:
                    Top = sHeight - this.Height * (1 - WndHelper.precentageHide);
                    break;
                case Position.inside:

                default:
                    break; 

            }
        }
        /// <summary>
        /// Result codes of WndHelper.IsOutSide as cast in CheckPosition; any other code falls to
        /// the default case.
        /// </summary>
        enum Position
        { /// <summary>
          /// 正常显示
          /// </summary>
            inside = 0x0,
            /// <summary>
            /// 向左自动隐藏
            /// </summary>
            left = 0x1000,
            /// <summary>
            /// 向左下自动隐藏
            /// </summary>
            bottomleft = 0x1001,
            /// <summary>
            /// 向左上自动隐藏
            /// </summary>
            topleft = 0x1100,
            /// <summary>
            /// 向右自动隐藏
            /// </summary>
            right = 0x10,
            /// <summary>
            /// 向右下自动隐藏
            /// </summary>
            bottomright = 0x11,
            /// <summary>
            /// 向右上自动隐藏
            /// </summary>
            topright = 0x110,
            /// <summary>
            /// 向下自动隐藏
            /// </summary>
            bottom = 0x1
        };

        private void SwitchSearch(int Model)
        {
            if (Model == 0)
            {
                AppContext.GetInstance().IsBallShowSearch = false;
                EvritraBusiness.SaveUsingSearchModel(false);
            }
            else
            {
                AppContext.GetInstance().IsBallShowSearch = true;
                EvritraBusiness.SaveUsingSearchModel(true);
            }
        }
    }

}
