/*
 * Runs a floating desktop "ball" window that shows memory use, starts a memory clean on click,
 * docks to the left, right or top screen edge, and handles window messages from other processes.
 * The constructor sets up the timers and subscribes to the cleaner's start and complete events.
 * Window_Loaded takes the dock storyboards from resources, builds the frame and pop-button
 * animations in code, restores the saved position and installs the display, power and skin
 * listeners. Every view change goes through SwitchView, which keeps current_Mode in step with
 * AppContext.BollMode; most mouse handlers and timers check that mode before acting. The static
 * mainWindow field, set by the constructor, is what the static hook procedure and the static
 * message handlers use, so they need a constructed window.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Windows.Threading;
using Evritra.BigData;
using Microsoft.Win32;
using SpeedBall.Common;
using SpeedBall.ViewModel;
using SpeedBall.Views;
using SpeedBall.Widget;
using SpeedBall.Model;

namespace SpeedBall
{
	public partial class MainWindow : Window, IUIPinup, ISkin
	{
		/// <summary>
		/// The instance the static members work on, assigned by the constructor; GetInstance,
		/// GetTextSearchView and the static message handlers dereference it, so calling them before
		/// a MainWindow exists throws a NullReferenceException.
		/// </summary>
		public static MainWindow mainWindow;

		/// <summary>
		/// Created on first use by RunTimer; its Tag holds the one Action the next tick runs.
		/// </summary>
		private DispatcherTimer timerTask;

		private DateTime dbClick_LastTime;

		/// <summary>
		/// The ball's current view state, written only by SwitchView, which also copies it into
		/// AppContext.BollMode. Because SwitchView returns early when asked for the mode it already
		/// holds, a first call with the field's default value changes nothing on screen.
		/// </summary>
		private EmBallMode current_Mode;

		/// <summary>
		/// Set to Normal in Window_Loaded and changed by OnSkinChanged and button2_Click; ShowSkin
		/// and SwitchCurrentMsgInfo choose which ball elements to show from it.
		/// </summary>
		private EmSkin current_skin;

		private EmMsgInfo current_MsgInfo;

		/// <summary>
		/// Copied from AppContext.InnerState on load and replaced by SetTopSpeed; ShowSkin shows
		/// the rocket layer only while this is TopSpeed.
		/// </summary>
		private EmInnerState innert_state;

		/// <summary>
		/// Written by ShowSkin: White for the Normal and Cloud skins, Black for DrariBex and
		/// Rescuer.
		/// </summary>
		private Color current_bg_color;

		/// <summary>
		/// Counts visible ticks of the 500 ms full-screen poll; CheckFullScreen compares the value
		/// before incrementing, so the clean is queued on the 62nd visible tick (old value 61 &gt;
		/// 60), roughly every 31 seconds.
		/// </summary>
		private int n_gc_clear = 0;

		/// <summary>
		/// One-shot delay after the mouse leaves or a recover animation ends; its tick shrinks the
		/// pop buttons and may dock the ball. Mouse enter and the deep tip stop it, so it only
		/// fires if the pointer stays away for the whole interval.
		/// </summary>
		private DispatcherTimer hidetimer = new DispatcherTimer();

		/// <summary>
		/// Separates single from double clicks; its Tag holds the click count as a boxed int (0, 1
		/// or 2), and when it fires after 200 ms without a second press MouseDBClick treats the
		/// click as single.
		/// </summary>
		private DispatcherTimer dbClickTimer = new DispatcherTimer();

		/// <summary>
		/// Polls CheckFullScreen every 500 ms; started as the last step of the constructor.
		/// </summary>
		private DispatcherTimer timeScreen = new DispatcherTimer();

		/// <summary>
		/// Together with time_hover_last_tag, suppresses repeated hover reports for the same pop
		/// button within one second.
		/// </summary>
		private DateTime time_hover_last_tick = DateTime.Now;

		/// <summary>
		/// Time of the last DragMove; DateTime.MinValue means no drag in the last second.
		/// gridBall_MouseEnter skips the hover report while a drag is this recent.
		/// </summary>
		private DateTime time_drag_last = DateTime.MinValue;

		private string time_hover_last_tag = string.Empty;

		/// <summary>
		/// True from the start of a dock or recover storyboard until its Completed handler runs;
		/// the edge-grid enter handlers and Window_MouseLeave do nothing while it is set, so a
		/// second storyboard cannot start over a running one.
		/// </summary>
		public bool IsAnimating { get; private set; }

		/// <summary>
		/// Primary screen size as last seen; displaySettingsChanged divides the old position by
		/// these to keep the ball at the same relative place, and then stores the new size.
		/// </summary>
		public double CurrentHorizonalResolution { get; set; }

		public double CurrentVerticalResolution { get; set; }

		private const int MEMORY_SCORE = 60;

		private const int DEEPTIE_LEAVE = 1000;

		private const int DEEPTIE_ENTER = 3600000;

		private const int DEEPTIE_SHOW = 4000;

		private const int TIME_HIDE_LEAVER = 2000;

		public const int WM_TestSearch_ID = 1000;

		/// <summary>
		/// Top position used above the screen: Animat_TopRecover starts from Top -40, and during a
		/// drag a Top at or above -40 shows the top dock preview.
		/// </summary>
		private double FLAG_RANGE_TOP = -40d;

		/// <summary>
		/// How far the ball may stick out past the right screen edge. The right dock threshold is
		/// screen width - Width + 60; with a 1920-wide screen and a 120-wide window that is 1860,
		/// so the window may run 60 units off the screen before docking.
		/// </summary>
		private const int OFFSET_RIGHT = 60;

		private double FLAG_RANGE_RIGHT;

		private double FLAG_RANGE_LEFT;

		private double FLAG_RANGE_BOTTOM;

		private Storyboard sbBallHover = new Storyboard();

		private Storyboard sbBallClick = new Storyboard();

		private Storyboard sbBallLight = new Storyboard();

		Storyboard sbAccTrun = new Storyboard();

		private Storyboard sbWaveAnimat = new Storyboard();

		private Storyboard sbRocketRapid = new Storyboard();

		/// <summary>
		/// The six dock and recover storyboards are taken from the window resources in
		/// Window_Loaded; each Completed handler clears IsAnimating and saves the location.
		/// </summary>
		private Storyboard sbRightRecover;

		private Storyboard sbRightTie;

		private Storyboard sbTieTop;

		private Storyboard sbTopRecover;

		private Storyboard sbLeftTie;

		private Storyboard sbLeftRecover;

		/// <summary>
		/// Replaced by LoadExtAnimatByPop and LoadShrAnimatByPop after load and whenever the pop
		/// button list changes, since each build fixes the buttons and their count at that time.
		/// </summary>
		private Storyboard sbExtPop;

		private Storyboard sbShrPop;

		private Storyboard sbExtPop_New = new Storyboard();

		private Storyboard sbShrPop_New = new Storyboard();

		/// <summary>
		/// Cached search view; GetTextSearchView refreshes it from the WTextSearchView singleton on
		/// every call, and OnClose closes it.
		/// </summary>
		private WTextSearchView searchView;

		/// <summary>
		/// Same singleton that AppContext.GetInstance() returns elsewhere in this class; reading
		/// BollMode here or through GetInstance gives the same value.
		/// </summary>
		private AppContext appContext = AppContext.GetInstance();

		/// <summary>
		/// While true, checkTiePostion snaps the ball to an edge without starting a dock animation;
		/// SetPinup sets it and UnSetPinup clears it.
		/// </summary>
		public bool isPined = false;

		public bool IsPined => isPined;

		/// <summary>
		/// Shows the search view at once (delay 0); the null-conditional skips the call if the
		/// singleton returns null.
		/// </summary>
		internal void ShowTextSearchView()
		{
			GetTextSearchView()?.DelayShow(0);
		}

		public static MainWindow GetInstance()
		{
			return mainWindow;
		}

		private DispatcherTimer dialogTimer = new DispatcherTimer();

		/// <summary>
		/// Win32 call returning a message id for a string; any process that registers the same
		/// string gets the same id, which is how another process can send speed values that the
		/// hook recognises.
		/// </summary>
		[DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Auto)] //消息
		private static extern uint RegisterWindowMessage(string lpString);

		private static DateTime beforeShow = DateTime.Now;

		private static DateTime afterShow = DateTime.Now;

		/// <summary>
		/// Signalled by Window_Closing; as a ManualResetEvent it stays signalled until reset.
		/// </summary>
		private static ManualResetEvent resetEvent = new ManualResetEvent(false);

		/// <summary>
		/// Id returned for "NetworkSpeed", assigned in the constructor; the hook compares every
		/// message against it.
		/// </summary>
		private static int WM_NETSPEED = 0;

		/// <summary>
		/// Watchdog for the speed messages: each message restarts it, and if three seconds pass
		/// without one its tick switches AppManager back to the old speed interface and stops
		/// itself.
		/// </summary>
		private static DispatcherTimer timeCheckSpeed = new DispatcherTimer();

		/// <summary>
		/// Static delegates the hook procedure passes to the dispatcher; Invoke runs the close
		/// handler before the hook returns, while BeginInvoke queues the others to run after the
		/// current message is done.
		/// </summary>
		private static Action DelegateOnPCMChanged = new Action(MainWindow.OnTopSpeedModeChanged);

		private static Action DelegateOnSendClose = new Action(MainWindow.OnSendCloseMsg);

		private static Action DelegateOnCusKeyDown = new Action(MainWindow.OnCusKeyDown);

		private static Action DelegateOnShowTextSearchView = new Action(MainWindow.ShowTextSearchView_StartupParam);

		private static Action DelegateOnShowSearch = new Action(MainWindow.OnShowTestSearchByShortCutKey);

		private static Action<int> DelegateOnActiveMsg = new Action<int>(MainWindow.OnBallReciveActiveMsg);

		private string[] p1 = new string[]
		{
			"时常做体检，电脑没风险",
			"害！试试全面体检？电脑更6哦~"
		};

		private string[] p2 = new string[]
		{
			"电脑如何是好？全面体检便知晓",
			"不过瘾？做个全面体检吧~",
			"全面体检来开路，电脑健康又提速"
		};

		private string[] p3 = new string[]
		{
			"想体验飞一般的感觉？做个全面体检吧",
			"卡成这样你能忍？邀您做个全面体检",
			"卡到脑壳痛？快试试全面体检",
			"电脑问题不用慌，全面体检来帮忙"
		};

		/// <summary>
		/// Reads screen size and sets the default position, registers the speed message, and wires
		/// the timers and cleaner events; positioning from saved state is left to Window_Loaded.
		/// </summary>
		public MainWindow()
		{
			LogHelper.WriteLog("start mainwin");
			this.InitializeComponent();
			LogHelper.WriteLog("after InitializeComponent");
			// Only FLAG_RANGE_LEFT is read later in this class; the right threshold is recomputed
			// from SystemParameters wherever it is needed.
			this.FLAG_RANGE_RIGHT = SystemParameters.PrimaryScreenWidth - this.Width + OFFSET_RIGHT;
			this.FLAG_RANGE_LEFT = 0.0;
			this.FLAG_RANGE_BOTTOM = SystemParameters.PrimaryScreenHeight - this.Height;
			// Published right after InitializeComponent so the static hook and handlers can reach
			// this window.
			MainWindow.mainWindow = this;
			// Cast to int for comparison with the int msg the hook receives.
			MainWindow.WM_NETSPEED = (int)RegisterWindowMessage("NetworkSpeed");
			// Interval set but not started here; the hook starts the timer on the first speed
			// message.
			MainWindow.timeCheckSpeed.Interval = TimeSpan.FromMilliseconds(3000.0);
			MainWindow.timeCheckSpeed.Tick += new EventHandler(this.TimeCheckSpeed_Tick);
			LogHelper.WriteLog("RegisterWindowMessage NetworkSpeed WM_NETSPEED = " + MainWindow.WM_NETSPEED.ToString());
			// The hide delay comes from configuration; Hidetimer_Tick stops the timer on each
			// firing, making it one-shot.
			this.hidetimer.Interval = TimeSpan.FromMilliseconds(ConfigFacade.BALL_LEAVE_TIE_SIDE_TIME);
			this.hidetimer.Tick += new EventHandler(Hidetimer_Tick);
			double primaryScreenWidth = SystemParameters.PrimaryScreenWidth;
			double primaryScreenHeight = SystemParameters.PrimaryScreenHeight;
			// Default place: flush right with the 60-unit overhang, one window height down from
			// the top; Window_Loaded overwrites it when a saved location exists.
			base.Left = primaryScreenWidth - this.Width + OFFSET_RIGHT;
			base.Top = this.Height;
			// Seeded with 1 so the (int) cast in gridBall_MouseLeftButtonUp always finds a boxed
			// int, even before any mouse-down.
			dbClickTimer.Tag = 1;
			this.dbClickTimer.Interval = TimeSpan.FromMilliseconds(TIME_MAX_DOUBLE);
			this.dbClickTimer.Tick += new EventHandler(MouseDBClick);
			this.timeScreen.Interval = TimeSpan.FromMilliseconds(500.0);
			this.timeScreen.Tick += new EventHandler(TimeScreen_Tick);
			AppManager.GetInstance().Initalize();
			// Requires the XAML DataContext to be a WraperDataViewModel; otherwise wdvm is null
			// and reading model throws here.
			WraperDataViewModel wdvm = this.DataContext as WraperDataViewModel;
			WraperData wd = wdvm.model;
			// The shared cleaner: OnCleanStart starts the acceleration animation and
			// OnCleanComplate fills in the freed size.
			this.AccClearWorker = SpeedBall.Common.Accelerater.GetInstance();
			this.AccClearWorker.OnCleanStart += new Action<EmAccelerater>(this.AccClearWorker_OnCleanStart);
			this.AccClearWorker.OnCleanComplate += new Action<EmAccelerater, ulong>(this.AccClear_OnCleanComplate);
			this.dialogTimer.Interval = TimeSpan.FromSeconds(5.0);
			this.dialogTimer.Tick += new EventHandler(DialogTimer_Tick);
			LogHelper.WriteLog("end mainwin");
			// Full-screen polling starts only after all timers and handlers are in place.
			this.timeScreen.Start();
			SkinManager.GetInstance().UpdateLightStyle();
		}

		/// <summary>
		/// Reloads the pop button list, then rebuilds both pop storyboards from it; the rebuild has
		/// to follow the reload because the storyboards read AppContext.PopButtons when they are
		/// built.
		/// </summary>
		internal void RefreshPopBtns()
		{
			EvritraBusiness.LoadPopButton();
			EvritraBusiness.CheckButton();
			this.sbExtPop = this.LoadExtAnimatByPop();
			this.sbShrPop = this.LoadShrAnimatByPop();
		}

		/// <summary>
		/// Closes the cached search view if one was fetched and stops skin notifications to this
		/// window.
		/// </summary>
		internal void OnClose()
		{
			if (this.searchView != null)
			{
				this.searchView.Close();
			}
			SkinManager.GetInstance().UnRegistListen(this);
		}

		/// <summary>
		/// The window handle exists from this point, which DisableAltF4 needs for
		/// HwndSource.FromHwnd.
		/// </summary>
		protected override void OnSourceInitialized(EventArgs e)
		{
			base.OnSourceInitialized(e);
			WndHelper.SetExPopupStyle(this);
			// Installs the message hook for the window's lifetime; the remover action it returns
			// is not kept, so the hook stays attached.
			DisableAltF4(this);
			// The handle exists from here on; HotKeyManger takes it when first asked for.
			HotKeyManger.GetInstance().RegistShortCutKey(KeyModifiers.Control | KeyModifiers.Alt, System.Windows.Forms.Keys.S);
		}

		/// <summary>
		/// Order matters here: storyboards must be loaded before ShowSkin and SwitchView run, and
		/// the position must be restored before DisplaySettingsChanged is subscribed and the tips
		/// are shown.
		/// </summary>
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			AppContext appContext = AppContext.GetInstance();
			LogHelper.WriteLog("close HotWords");
			// In widget pattern, or when the ball is not meant to be topmost, the window drops
			// Topmost and is placed in the desktop layer instead.
			if (appContext.UIPattern == EmUIPattern.Widget || !this.appContext.IsBallTopMost)
			{
				base.Topmost = false;
				WndHelper.InsertToDesktop(this);
			}
			// Passes message 18257 and App.WM_SHOWSEARCH to the window message filter with action
			// 1, so that these two messages, which the hook handles, reach this window.
			WindowsHelper.ChangeWindowMessageFilter(18257u, 1u);
			WindowsHelper.ChangeWindowMessageFilter(App.WM_SHOWSEARCH, 1u);
			LogHelper.WriteLog("start win load");
			this.innert_state = AppContext.GetInstance().InnerState;
			this.current_skin = EmSkin.Normal;
			// Resolution seed for displaySettingsChanged, read from the WinForms primary screen
			// bounds.
			System.Drawing.Rectangle bounds = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
			this.CurrentVerticalResolution = bounds.Height;
			this.CurrentHorizonalResolution = bounds.Width;
			// Each key must exist in the window resources; with "as", a missing one leaves a null
			// field and the Completed subscription that follows throws.
			this.sbExtPop = (this.Resources["Storyboard_ExtPop"] as Storyboard);
			this.sbShrPop = (this.Resources["Storyboard_ShrPop"] as Storyboard);
			this.sbTieTop = (this.Resources["Storyboard_TieTop"] as Storyboard);
			this.sbTieTop.Completed += SbTieTop_Completed;
			this.sbTopRecover = (this.Resources["Storyboard_TopRecover"] as Storyboard);
			this.sbTopRecover.Completed += SbTopRecover_Completed;
			this.sbLeftTie = (this.Resources["Storyboard_LeftTie"] as Storyboard);
			this.sbLeftTie.Completed += SbLeftTie_Completed;
			this.sbLeftRecover = (this.Resources["Storyboard_LeftRecover"] as Storyboard);
			this.sbLeftRecover.Completed += SbLeftRecover_Completed;
			this.sbRightTie = (this.Resources["Storyboard_RightTie"] as Storyboard);
			this.sbRightTie.Completed += SbRightTie_Completed;
			this.sbRightRecover = (this.Resources["Storyboard_RightRecover"] as Storyboard);
			this.sbRightRecover.Completed += SbRightRecover_Completed;
			(this.sbRightRecover.Children[0] as DoubleAnimationUsingKeyFrames).KeyFrames[0].Value = -60.0;
			(this.sbRightRecover.Children[0] as DoubleAnimationUsingKeyFrames).KeyFrames[1].Value = -40.0;
			// The hover, click and light loaders have empty bodies; of the code-built animations,
			// only the acceleration, wave and rocket storyboards get timelines.
			LoadBallHover();
			LoadBallClick();
			LoadBallLight();
			// Builds sbAccTrun from the Acc frame set; LoadAccTrun, which builds the older turn
			// version, is not called here.
			LoadAccTrun_NewAcc();
			LoadWaveAnimat();
			LoadRocketAnimat();
			// Replaces the resource pop storyboards loaded above with ones built for the current
			// pop buttons.
			this.sbExtPop = this.LoadExtAnimatByPop();
			this.sbShrPop = this.LoadShrAnimatByPop();
			LogHelper.WriteLog("end win load");
			// Starts the data timer that CleanStart stops and SbAccTrun_Completed restarts.
			WraperData.GetInstance().TimerStart();
			this.btnPop1.MouseEnter += new MouseEventHandler(this.btnPop_MouseEnter);
			this.btnPop2.MouseEnter += new MouseEventHandler(this.btnPop_MouseEnter);
			this.btnPop3.MouseEnter += new MouseEventHandler(this.btnPop_MouseEnter);
			this.btnPop4.MouseEnter += new MouseEventHandler(this.btnPop_MouseEnter);
			this.btnPop5.MouseEnter += new MouseEventHandler(this.btnPop_MouseEnter);
			this.btnPop6.MouseEnter += new MouseEventHandler(this.btnPop_MouseEnter);
			// Static system event; the subscription keeps this window referenced until it is
			// removed.
			SystemEvents.PowerModeChanged += new PowerModeChangedEventHandler(SystemEvents_PowerModeChanged);
			this.ShowSkin(this.current_skin);
			// Set to true only when the saved position passes the centre check and no docked-mode
			// rule rejects it.
			bool posValidate = false;
			if (EvritraBusiness.LoadLastLocation())
			{
				// Saved coordinates may be stored negative; the absolute value is used, so a saved
				// X of -30 puts Left at 30.
				base.Left = (appContext.X >= 0) ? appContext.X : -appContext.X;
				base.Top = (appContext.Y >= 0) ? appContext.Y : -appContext.Y;
				double primaryScreenWidth = SystemParameters.PrimaryScreenWidth;
				double primaryScreenHeight = SystemParameters.PrimaryScreenHeight;
				// The position counts as valid only if the window centre lies strictly inside the
				// primary screen; with a 1920 by 1080 screen and a 120-wide window, Left 1850
				// gives centreX 1910, which passes.
				double centerX = this.Left + this.Width / 2.0;
				double centerY = this.Top + this.Height / 2.0;
				LogHelper.WriteLog(string.Format("curr loc x:{0} y:{1} W:{2} H:{3}", appContext.X, appContext.Y, primaryScreenWidth, primaryScreenHeight));
				if (0.0 < centerX && centerX < primaryScreenWidth && 0.0 < centerY && centerY < primaryScreenHeight)
				{
					posValidate = true;
				}
				// A docked mode saved with the window beyond its edge (right: Left past screen
				// width - Width; top: Top below 0; left: Left below 0) is rejected and
				// repositioned.
				if ((appContext.BollMode == EmBallMode.Tie_Rigth && base.Left > primaryScreenWidth - this.Width) || (appContext.BollMode == EmBallMode.Tie_Top && base.Top < 0.0) || (appContext.BollMode == EmBallMode.Tie_Left && base.Left < 0.0))
				{
					posValidate = false;
				}
				if (!posValidate)
				{
					// Reuses the display-change handler with null arguments: with an unchanged
					// screen the ratio scaling keeps the position, TryRecoverTiePosition snaps a
					// docked mode onto its edge, and a ratio above 1 resets the position by mode.
					this.displaySettingsChanged(null, null);
				}
				else
				{
					// A right-docked ball saved left of the edge position is moved to screen width
					// - Width, where the right dock storyboards expect it.
					if (appContext.BollMode == EmBallMode.Tie_Rigth && this.Left < SystemParameters.PrimaryScreenWidth - this.Width)
					{
						this.Left = SystemParameters.PrimaryScreenWidth - this.Width;
					}
				}
			}
			else
			{
				// With no saved location the ball pattern comes from IsWidgetDefaultMode, and a
				// local config value "firstwidget" equal to "1" forces the widget pattern.
				string txt = string.Empty;
				appContext.UIPattern = (appContext.IsWidgetDefaultMode ? EmUIPattern.Widget : EmUIPattern.Ball);
				if (EvritraBusiness.TryGetLocalConfig("firstwidget", ref txt) && txt == "1")
				{
					appContext.UIPattern = EmUIPattern.Widget;
				}
			}
			BigDataMethod.SetSoftwareEvent_SkinShow();
			// Applies the saved mode so a docked ball shows its edge grid; SwitchView also writes
			// the mode back into AppContext.
			this.SwitchView(this.appContext.BollMode);
			// In widget pattern the ball is collapsed and the search view is shown instead;
			// LoadWTextSearch is queued so it runs after Window_Loaded returns.
			if (appContext.UIPattern == EmUIPattern.Widget)
			{
				base.Visibility = Visibility.Collapsed;
				base.Dispatcher.BeginInvoke(new Action(this.LoadWTextSearch));
			}
			LogHelper.WriteLog("end2 win load");
			// Subscribed only after the initial placement, so the handler's stored resolution is
			// already set.
			SystemEvents.DisplaySettingsChanged += new EventHandler(displaySettingsChanged);
			SkinManager.GetInstance().RegistListen(this);
			// Turns the input method off for this window so key presses are not taken by an IME.
			InputMethod.Current.ImeState = InputMethodState.Off;
			InputMethod.Current.ImeConversionMode = ImeConversionModeValues.NoConversion;
			InputMethod.SetIsInputMethodEnabled(this, false);
			this.TryShowMentorWindow();
			// Queued at ApplicationIdle, so game setting preparation and URL preloading wait until
			// the dispatcher has nothing else to do.
			base.Dispatcher.BeginInvoke(new Action(this.Load_Event_UI_Base), DispatcherPriority.ApplicationIdle);
			// Covers the case where the process was started to show the search view; it acts only
			// if StartupByParamSearch is set.
			MainWindow.ShowTextSearchView_StartupParam();
			// The first-run top tip appears only when the ball is undocked.
			if (this.current_Mode == EmBallMode.Normal)
			{
				this.ShowTopTips();
			}
		}

		/// <summary>
		/// Places the search view at the saved widget coordinates before showing it.
		/// </summary>
		private void LoadWTextSearch()
		{
			WTextSearchView view = GetTextSearchView();
			view.Left = appContext.WidgetX;
			view.Top = appContext.WidgetY;
			ShowTextSearchView();
		}

		private void HideOfficeWindow()
		{
		}

		/// <summary>
		/// Called at load and, through the hook, whenever App.WM_SHOWSEARCH arrives; it first
		/// undocks the ball from whichever edge it is on, then asks for the search view.
		/// </summary>
		private static void ShowTextSearchView_StartupParam()
		{
			if (AppContext.GetInstance().StartupByParamSearch)
			{
				switch (MainWindow.mainWindow.current_Mode)
				{
				case EmBallMode.Tie_Left:
					MainWindow.GetInstance().Animat_LeftRecover();
					break;
				case EmBallMode.Tie_Rigth:
					MainWindow.GetInstance().Animat_RightRecover();
					break;
				case EmBallMode.Tie_Top:
					MainWindow.GetInstance().Animat_TopRecover();
					break;
				}
				// The flag is cleared even when TryLaunchTextSearchView returns false because a
				// popup is open, so each request is attempted once.
				MainWindow.mainWindow.TryLaunchTextSearchView();
				AppContext.GetInstance().StartupByParamSearch = false;
			}
		}

        /// <summary>
        /// Runs the game setting preparation and, when the ball shows search, queues URL preloading
        /// at ApplicationIdle again, so it runs after whatever else is idle-queued.
        /// </summary>
        public void Load_Event_UI_Base()
        {
            EvritraBusiness.GameSettingPreStart();
            if (appContext.IsBallShowSearch)
            {
                base.Dispatcher.BeginInvoke(new Action(this.Load_Event_UI_PreloadUrl), DispatcherPriority.ApplicationIdle);
            }
        }

		/// <summary>
		/// Preloads the search view only if the favourites display list has an item with Category
		/// "p_webext"; the first match ends the search.
		/// </summary>
		public void Load_Event_UI_PreloadUrl()
		{
			List<ItemInfo> list = new List<ItemInfo>();
			string webextParam = null;
			list.AddRange(FavManager.GetIntance().GetDisplayList());
			foreach (ItemInfo item in list)
			{
				if (item.Category == "p_webext")
				{
					webextParam = item.Param;
					break;
				}
			}
			// An empty list or no matching category leaves webextParam null and skips the preload.
			if (webextParam == null)
			{
				return;
			}
			GetTextSearchView().PreloadShow();
		}

		private void MainWindow_OnUserLogout(int nCode)
		{
			Console.WriteLine("logout" + nCode.ToString());
		}

		private void MainWindow_OnUserLogin(int nCode)
		{
			Console.WriteLine("MainWindow_OnUserLogin" + nCode.ToString());
		}

		/// <summary>
		/// One-shot: closes the warning tip if one exists, then stops itself.
		/// </summary>
		private void DialogTimer_Tick(object sender, EventArgs e)
		{
			if (this.warningTipDialog != null)
			{
				this.warningTipDialog.Close();
			}
			this.dialogTimer.Stop();
		}

		private void TimeScreen_Tick(object sender, EventArgs e)
		{
			this.CheckFullScreen();
		}

		/// <summary>
		/// Fires only when three seconds pass without a speed message, because the hook restarts
		/// the timer on each one; it falls back to the old speed interface until the next message
		/// arrives.
		/// </summary>
		private void TimeCheckSpeed_Tick(object sender, EventArgs e)
		{
			AppManager.GetInstance().UseOldNetSpeedInterface = true;
			MainWindow.timeCheckSpeed?.Stop();
		}

		/// <summary>
		/// Keeps the ball at the same relative place when the primary screen changes, then snaps a
		/// docked ball back to its edge; the ratios have to be taken before the stored resolution
		/// is overwritten at the end.
		/// </summary>
		private void displaySettingsChanged(object sender, EventArgs e)
		{
			// 1 when the stored size is wider than tall, matching the landscape value of
			// ScreenOrientation so the two can be compared as ints.
			int storedOrientation = (MainWindow.mainWindow.CurrentHorizonalResolution > MainWindow.mainWindow.CurrentVerticalResolution) ? 1 : 0;
			MainWindow.ScreenOrientation screenOrientation = (SystemParameters.PrimaryScreenWidth > SystemParameters.PrimaryScreenHeight) ? MainWindow.ScreenOrientation.landscape : MainWindow.ScreenOrientation.portrait;
			// Orientation flipped: the relative position is carried over unchecked; Left 1800 on
			// an old width of 1920 gives 0.9375, which becomes 1012.5 on a new width of 1080.
			if (storedOrientation != (int)screenOrientation)
			{
				double leftRatio = MainWindow.mainWindow.Left / MainWindow.mainWindow.CurrentHorizonalResolution;
				double topRatio = MainWindow.mainWindow.Top / MainWindow.mainWindow.CurrentVerticalResolution;
				MainWindow.mainWindow.Left = SystemParameters.PrimaryScreenWidth * leftRatio;
				MainWindow.mainWindow.Top = SystemParameters.PrimaryScreenHeight * topRatio;
				this.TryRecoverTiePosition();
			}
			else
			{
				// Same orientation: a ratio above 1 means the window was past the old screen edge,
				// so it is reset according to the mode instead of scaled.
				double leftRatio = MainWindow.mainWindow.Left / MainWindow.mainWindow.CurrentHorizonalResolution;
				double topRatio = MainWindow.mainWindow.Top / MainWindow.mainWindow.CurrentVerticalResolution;
				if (leftRatio > 1.0 || topRatio > 1.0)
				{
					double primaryScreenWidth = SystemParameters.PrimaryScreenWidth;
					if (MainWindow.mainWindow.current_Mode == EmBallMode.Tie_Left)
					{
						MainWindow.mainWindow.Left = this.FLAG_RANGE_LEFT;
					}
					else if (MainWindow.mainWindow.current_Mode == EmBallMode.Tie_Rigth)
					{
						MainWindow.mainWindow.Left = SystemParameters.PrimaryScreenWidth - MainWindow.mainWindow.Width;
					}
					else if (MainWindow.mainWindow.current_Mode == EmBallMode.Tie_Top)
					{
						MainWindow.mainWindow.Top = 0.0;
					}
					else
					{
						// Undocked reset: flush right without the 60-unit overhang, one window
						// height from the top.
						MainWindow.mainWindow.Left = primaryScreenWidth - MainWindow.mainWindow.Width;
						MainWindow.mainWindow.Top = MainWindow.mainWindow.Height;
					}
					LogHelper.WriteLog($"change to2 x:{MainWindow.mainWindow.Left} y:{MainWindow.mainWindow.Top} ");
				}
				else
				{
					MainWindow.mainWindow.Left = SystemParameters.PrimaryScreenWidth * leftRatio;
					MainWindow.mainWindow.Top = SystemParameters.PrimaryScreenHeight * topRatio;
					LogHelper.WriteLog($"change to3 x:{MainWindow.mainWindow.Left} y:{MainWindow.mainWindow.Top} ");
					this.TryRecoverTiePosition();
				}
			}
			// Saved before the new size is stored, so the next display change scales from the
			// screen just applied.
			EvritraBusiness.SaveLocation();
			MainWindow.mainWindow.CurrentHorizonalResolution = SystemParameters.PrimaryScreenWidth;
			MainWindow.mainWindow.CurrentVerticalResolution = SystemParameters.PrimaryScreenHeight;
		}

		/// <summary>
		/// Uses the mode mirrored in AppContext to put a docked ball back on its edge; when
		/// BallRoot is not visible, checkTiePostion only clamps Top and Left and starts no
		/// animation.
		/// </summary>
		private void TryRecoverTiePosition()
		{
			if (this.appContext.BollMode == EmBallMode.Tie_Left)
			{
				MainWindow.mainWindow.Left = this.FLAG_RANGE_LEFT;
				this.checkTiePostion();
			}
			else if (this.appContext.BollMode == EmBallMode.Tie_Rigth)
			{
				MainWindow.mainWindow.Left = SystemParameters.PrimaryScreenWidth - MainWindow.mainWindow.Width;
				this.checkTiePostion();
			}
			else if (this.appContext.BollMode == EmBallMode.Tie_Top)
			{
				MainWindow.mainWindow.Top = 0.0;
				this.checkTiePostion();
			}
			LogHelper.WriteLog($"try recover loc x:{MainWindow.mainWindow.Left} y:{MainWindow.mainWindow.Top} mode:{this.appContext.BollMode} ");
		}

		/// <summary>
		/// After resume from sleep the game setting preparation runs again.
		/// </summary>
		private void SystemEvents_PowerModeChanged(object sender, PowerModeChangedEventArgs e)
		{
			LogHelper.WriteLog("powermode" + e.Mode.ToString());
			if (e.Mode == PowerModes.Resume)
			{
				EvritraBusiness.GameSettingPreStart();
			}
		}

		[DllImport("user32.dll")]
		public static extern bool ReleaseCapture();

		/// <summary>
		/// Needs the window handle to exist, so it is called from OnSourceInitialized; the returned
		/// action removes the hook.
		/// </summary>
		internal static Action DisableAltF4(Window window)
		{
			HwndSource source = HwndSource.FromHwnd(new System.Windows.Interop.WindowInteropHelper(window).Handle);
			source.AddHook(DisableAltF4WndHookProc);
			return () =>
			{
				source.RemoveHook(DisableAltF4WndHookProc);
			};
		}

		/// <summary>
		/// Single hook for all window messages. Only Alt+F4 and the system-menu close are marked
		/// handled; every other message, including the ones forwarded to handlers, goes on to
		/// normal processing.
		/// </summary>
		private static IntPtr DisableAltF4WndHookProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
		{
			// The speed check is not part of the else chain below, so the message is still
			// compared with the other ids afterwards.
			if (msg == MainWindow.WM_NETSPEED)
			{
				AppManager.GetInstance().UseOldNetSpeedInterface = false;
				// wParam carries the upload speed and lParam the download speed.
				WraperData.GetInstance().upspeed = (int)wParam;
				WraperData.GetInstance().downspeed = (int)lParam;
				// Stop then Start restarts the three-second countdown, keeping the new interface
				// active while messages keep coming.
				MainWindow.timeCheckSpeed?.Stop();
				MainWindow.timeCheckSpeed.Start();
			}
			// 260 is WM_SYSKEYDOWN and 115 is VK_F4, so Alt+F4 is swallowed and does not close the
			// window.
			if (msg == 260 && wParam.ToInt32() == 115)
			{
				handled = true;
			}
			else
			{
				// 274 is WM_SYSCOMMAND and 61536 is SC_CLOSE, so closing through the system menu
				// is swallowed as well.
				if (msg == 274 && wParam.ToInt32() == 61536)
				{
					handled = true;
				}
				else
				{
					// The message admitted by the filter in Window_Loaded; Invoke runs the quit
					// before the hook returns.
					if (msg == 18257)
					{
						System.Windows.Application.Current.Dispatcher.Invoke(MainWindow.DelegateOnSendClose);
					}
					else
					{
						// The flag must be set first: ShowTextSearchView_StartupParam does nothing
						// unless StartupByParamSearch is true.
						if (msg == App.WM_SHOWSEARCH)
						{
							AppContext.GetInstance().StartupByParamSearch = true;
							System.Windows.Application.Current.Dispatcher.BeginInvoke(MainWindow.DelegateOnShowTextSearchView);
						}
						else
						{
							// 6 is WM_ACTIVATE; the low word of wParam is the activation state,
							// which is only logged.
							if (msg == 6)
							{
								int n = wParam.ToInt32() & 65535;
								System.Windows.Application.Current.Dispatcher.BeginInvoke(MainWindow.DelegateOnActiveMsg, n);
							}
							else
							{
								// 786 is WM_HOTKEY with the hotkey id in wParam; only the id of
								// the Ctrl+Alt+S key registered in OnSourceInitialized is passed
								// on.
								if (msg == 786)
								{
									int id = wParam.ToInt32();
									if (id == HotKeyManger.GetInstance().MessageID)
									{
										HotKeyManger.GetInstance().ShortCutKeyPressed();
									}
								}
								// The suite's top-speed switch changed.
								else if (msg == MessageHelper.WM_WURAO)
								{
									// Queued rather than run inside the hook; the handler reads
									// the registry flag when it runs.
									System.Windows.Application.Current.Dispatcher.BeginInvoke(MainWindow.DelegateOnPCMChanged);
								}
							}
						}
					}
				}
			}
			// Zero with handled left false lets WPF process the message as usual.
			return IntPtr.Zero;
		}

		private static void OnShowTestSearchByShortCutKey()
		{
		}

		/// <summary>
		/// Reads the top-speed flag from the registry and applies TopSpeed or Normal to the window
		/// returned by GetInstance.
		/// </summary>
		public static void OnTopSpeedModeChanged()
		{
			LogHelper.WriteLog("Recive pcm message ");
			if (ReadRegistry.GetEvritraTopspeedMode())
			{
				MainWindow.GetInstance().SetTopSpeed(EmInnerState.TopSpeed);
				return;
			}
			MainWindow.GetInstance().SetTopSpeed(EmInnerState.Normal);
		}

		/// <summary>
		/// Quits the application; reached from the hook's close message.
		/// </summary>
		public static void OnSendCloseMsg()
		{
			EvritraBusiness.ApplicationQuit();
		}

		public static void OnBallReciveActiveMsg(int n)
		{
			LogHelper.WriteLog("OnBallReciveActiveMsg  message " + n.ToString());
		}

		public static void OnCusKeyDown()
		{
		}

		/// <summary>
		/// Formats the freed size with a two-character unit and splits it across flashM_0 and
		/// flashM_1 for the acceleration animation.
		/// </summary>
		private void AccClear_OnCleanComplate(EmAccelerater emace, ulong result)
		{
			// In the default unchecked context a result above long.MaxValue becomes negative and
			// takes the random branch.
			long size = (long)result;
			string str = string.Empty;
			// Thresholds are strict and division truncates: 1536 bytes gives "1KB", and exactly
			// 1073741824 bytes is not over the GB limit, giving "1024MB".
			if (size > 1073741824L)
			{
				str = (size / 1073741824L).ToString() + "GB";
			}
			else
			{
				if (size > 1048576L)
				{
					str = (size / 1048576L).ToString() + "MB";
				}
				else
				{
					if (size > 1024L)
					{
						str = (size / 1024L).ToString() + "KB";
					}
					else
					{
						// Zero or negative input shows a random value from 300 to 998 KB, since
						// Random.Next excludes its upper bound.
						if (size <= 0L)
						{
							str = new Random().Next(300, 999).ToString() + "KB";
						}
						else
						{
							// The space before "B" keeps the unit two characters long, so the
							// split below works for bytes too: "512 B" becomes "512" and " B".
							str = size.ToString() + " B";
						}
					}
				}
			}
			// The last two characters always hold the unit; "37MB" shows as "37" and "MB".
			this.flashM_0.Text = str.Substring(0, str.Length - 2);
			this.flashM_1.Text = str.Substring(str.Length - 2, 2);
			LogHelper.Debug($"[{Thread.CurrentThread.ManagedThreadId}]Clear Over {size} {str}");
		}

		/// <summary>
		/// Saves the topmost choice in AppContext, which Window_Loaded reads on the next start.
		/// </summary>
		internal void SetTopMostMode(bool topmost)
		{
			// Going topmost takes the window out of the desktop layer before setting Topmost;
			// going back clears Topmost first and then inserts it into the desktop.
			if (topmost)
			{
				WndHelper.UnInsertToDesktop(this);
				AppContext.GetInstance().IsBallTopMost = true;
				base.Topmost = true;
			}
			else
			{
				AppContext.GetInstance().IsBallTopMost = false;
				base.Topmost = false;
				WndHelper.InsertToDesktop(this);
			}
		}

		/// <summary>
		/// Shows the top tip at most once: only while it is hidden and the registry says it has not
		/// been shown; the flag is written at once and a hide is scheduled after
		/// BALL_NET_TIE_SIDE_TIME.
		/// </summary>
		private void ShowTopTips()
		{
			bool firstShowTips = ReadRegistry.GetFirstShowTips();
			LogHelper.Info($"jdoe ShowTips isFirstShow = {firstShowTips}");
			if (this.NetTipsTop.Visibility == Visibility.Hidden && !firstShowTips)
			{
				this.NetTipsTop.Visibility = Visibility.Visible;
				DelayWorker.DelayInvoke(ConfigFacade.BALL_NET_TIE_SIDE_TIME, new Action(this.HideTopTipsView));
				ReadRegistry.SetFirstShowTips(1);
			}
		}

		private void HideBottomTipsView()
		{
			this.NetTipsBottom.Visibility = Visibility.Hidden;
		}

		/// <summary>
		/// Shares the registry flag with ShowTopTips, so whichever tip appears first uses up the
		/// one showing.
		/// </summary>
		private void ShowBottomTips()
		{
			bool firstShowTips = ReadRegistry.GetFirstShowTips();
			LogHelper.Info($"jdoe ShowTips isFirstShow = {firstShowTips}");
			if (this.NetTipsBottom.Visibility == Visibility.Hidden && !firstShowTips)
			{
				this.NetTipsBottom.Visibility = Visibility.Visible;
				DelayWorker.DelayInvoke(ConfigFacade.BALL_NET_TIE_SIDE_TIME, new Action(this.HideBottomTipsView));
				ReadRegistry.SetFirstShowTips(1);
			}
		}

		private void HideTopTipsView()
		{
			this.NetTipsTop.Visibility = Visibility.Hidden;
		}

		/// <summary>
		/// Recover finished: the hide timer starts so the ball docks again if the pointer does not
		/// come in, the position is saved and the tip under the ball is offered.
		/// </summary>
		private void SbRightRecover_Completed(object sender, EventArgs e)
		{
			this.IsAnimating = false;
			this.hidetimer.Start();
			EvritraBusiness.SaveLocation();
			this.ShowTopTips();
		}

		/// <summary>
		/// Dock finished: save the edge position and hide the tip, which has nothing to point at
		/// while docked.
		/// </summary>
		private void SbRightTie_Completed(object sender, EventArgs e)
		{
			this.IsAnimating = false;
			EvritraBusiness.SaveLocation();
			this.HideTopTipsView();
		}

		private void SbLeftRecover_Completed(object sender, EventArgs e)
		{
			this.IsAnimating = false;
			this.hidetimer.Start();
			EvritraBusiness.SaveLocation();
			this.ShowTopTips();
		}

		private void SbLeftTie_Completed(object sender, EventArgs e)
		{
			this.IsAnimating = false;
			EvritraBusiness.SaveLocation();
			this.HideTopTipsView();
		}

		/// <summary>
		/// The top recover offers the bottom tip instead, since the ball has just come down from
		/// the top edge.
		/// </summary>
		private void SbTopRecover_Completed(object sender, EventArgs e)
		{
			this.IsAnimating = false;
			this.hidetimer.Start();
			EvritraBusiness.SaveLocation();
			this.ShowBottomTips();
		}

		private void SbTieTop_Completed(object sender, EventArgs e)
		{
			this.IsAnimating = false;
			EvritraBusiness.SaveLocation();
			this.HideBottomTipsView();
		}

		public void OnEnginStatusChanged(string cmd)
		{
		}

		/// <summary>
		/// Reacts to a channel state change by queuing the pop button refresh on the dispatcher at
		/// ApplicationIdle.
		/// </summary>
		private void OnChannelStateChangedEvent(bool state)
		{
			LogHelper.WriteLog("OnChannelStateChangedEvent " + state.ToString());
			base.Dispatcher.BeginInvoke(new Action(this.OnChannelStateChangedEvent_UI), DispatcherPriority.ApplicationIdle);
		}

        /// <summary>
        /// Same reload and rebuild as RefreshPopBtns, with a favourites UI refresh between them.
        /// </summary>
        private void OnChannelStateChangedEvent_UI()
        {
            EvritraBusiness.LoadPopButton();
            EvritraBusiness.CheckButton();
            FavManager.GetIntance().RefreshUI();
            this.sbExtPop = this.LoadExtAnimatByPop();
            this.sbShrPop = this.LoadShrAnimatByPop();
        }

        /// <summary>
        /// Builds the storyboard that fans the pop buttons out around the ball. Button i goes to
        /// angle start + 45·i degrees at radius 50, with the fan centred on 0°; for 3 buttons the
        /// angles are -45, 0 and 45, giving (35.4, -35.4), (50, 0) and (35.4, 35.4), and a negative
        /// Y is upward on screen.
        /// </summary>
        private Storyboard LoadExtAnimatByPop()
        {
            int count = AppContext.GetInstance().PopButtons.Count;
            double radius = 50.0;
            double angleStep = 45.0;
            List<Button> list = new List<Button>
			{
				this.btnPop1,
				this.btnPop2,
				this.btnPop3,
				this.btnPop4,
				this.btnPop5,
				this.btnPop6
            };
			// Every one of the six buttons is returned to the centre and made transparent,
			// including those beyond the current count; each RenderTransform must be a
			// TransformGroup with a TranslateTransform at index 3 for this to apply.
			foreach (Button button in list)
			{
				TransformGroup transformGroup = button.RenderTransform as TransformGroup;
				if (transformGroup != null)
				{
					TranslateTransform translateTransform = transformGroup.Children[3] as TranslateTransform;
					if (translateTransform != null)
					{
						translateTransform.X = 0.0;
						translateTransform.Y = 0.0;
						button.Opacity = 0.0;
					}
				}
			}
			// For count 0 this is 22.5, but the loop does not run and an empty storyboard is
			// returned.
			double startAngle = -(count - 1) * angleStep / 2.0;
			KeySpline keySpline = new KeySpline(0.52, 0.95, 0.86, 1.0);
			Storyboard storyboard = new Storyboard();
			// At most six buttons are laid out, whatever the number of PopButtons.
			for (int i = 0; i < count && i < list.Count; i++)
			{
				Button button = list[i];
				ItemInfo itemInfo = AppContext.GetInstance().PopButtons[i];
				double angle = startAngle + i * angleStep;
				double x = Math.Cos(angle * Math.PI / 180.0) * radius;
				double y = Math.Sin(angle * Math.PI / 180.0) * radius;
				button.Visibility = Visibility.Visible;
				// An empty title leaves the button's previous tooltip in place.
				if (itemInfo.Title.Length > 0)
				{
					button.ToolTip = itemInfo.Title;
				}
				// Only the four known categories change the style; any other category keeps the
				// button's current style.
				switch (itemInfo.Category)
				{
				case "p_gamesetting":
					button.Style = (System.Windows.Application.Current.FindResource("PopBtnSetting") as Style);
					break;
				case "p_lva":
					button.Style = (System.Windows.Application.Current.FindResource("PopBtnSound") as Style);
					break;
				case "p_video":
					button.Style = (System.Windows.Application.Current.FindResource("PopBtnVideo") as Style);
					break;
				case "p_gamecenter":
					button.Style = (System.Windows.Application.Current.FindResource("PopBtnGame") as Style);
					break;
				}
				// The ItemInfo in Tag is what btnPop_Click and btnPop_MouseEnter read.
				button.Tag = itemInfo;
				// Three timelines per button, X, Y and Opacity, each reaching its target at 0.3 s
				// on the same ease curve.
				DoubleAnimationUsingKeyFrames doubleAnimationUsingKeyFrames = new DoubleAnimationUsingKeyFrames();
				storyboard.Children.Add(doubleAnimationUsingKeyFrames);
				SplineDoubleKeyFrame splineDoubleKeyFrame = new SplineDoubleKeyFrame();
				splineDoubleKeyFrame.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.3));
				splineDoubleKeyFrame.Value = x;
				splineDoubleKeyFrame.KeySpline = keySpline;
				doubleAnimationUsingKeyFrames.KeyFrames.Add(splineDoubleKeyFrame);
				Storyboard.SetTargetProperty(doubleAnimationUsingKeyFrames, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[3].(TranslateTransform.X)"));
				Storyboard.SetTarget(doubleAnimationUsingKeyFrames, button);
				doubleAnimationUsingKeyFrames = new DoubleAnimationUsingKeyFrames();
				storyboard.Children.Add(doubleAnimationUsingKeyFrames);
				splineDoubleKeyFrame = new SplineDoubleKeyFrame();
				splineDoubleKeyFrame.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.3));
				splineDoubleKeyFrame.Value = y;
				splineDoubleKeyFrame.KeySpline = keySpline;
				doubleAnimationUsingKeyFrames.KeyFrames.Add(splineDoubleKeyFrame);
				Storyboard.SetTargetProperty(doubleAnimationUsingKeyFrames, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[3].(TranslateTransform.Y)"));
				Storyboard.SetTarget(doubleAnimationUsingKeyFrames, button);
				doubleAnimationUsingKeyFrames = new DoubleAnimationUsingKeyFrames();
				storyboard.Children.Add(doubleAnimationUsingKeyFrames);
				splineDoubleKeyFrame = new SplineDoubleKeyFrame();
				splineDoubleKeyFrame.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.3));
				splineDoubleKeyFrame.Value = 1.0;
				splineDoubleKeyFrame.KeySpline = keySpline;
				doubleAnimationUsingKeyFrames.KeyFrames.Add(splineDoubleKeyFrame);
				Storyboard.SetTargetProperty(doubleAnimationUsingKeyFrames, new PropertyPath("(UIElement.Opacity)"));
				Storyboard.SetTarget(doubleAnimationUsingKeyFrames, button);
			}
			return storyboard;
		}

		/// <summary>
		/// Builds the reverse of the fan: X, Y and Opacity of the first count buttons go to 0 in
		/// 0.3 s, so the buttons slide back under the ball and fade out.
		/// </summary>
		private Storyboard LoadShrAnimatByPop()
		{
			int count = AppContext.GetInstance().PopButtons.Count;
			List<Button> list = new List<Button>
			{
				this.btnPop1,
				this.btnPop2,
				this.btnPop3,
				this.btnPop4,
				this.btnPop5,
				this.btnPop6
			};
			KeySpline keySpline = new KeySpline(0.52, 0.95, 0.86, 1.0);
			Storyboard storyboard = new Storyboard();
			// Built for the count at this moment; RefreshPopBtns and OnChannelStateChangedEvent_UI
			// rebuild it when the count changes.
			for (int i = 0; i < count && i < list.Count; i++)
			{
				Button button = list[i];
				DoubleAnimationUsingKeyFrames doubleAnimationUsingKeyFrames = new DoubleAnimationUsingKeyFrames();
				storyboard.Children.Add(doubleAnimationUsingKeyFrames);
				SplineDoubleKeyFrame splineDoubleKeyFrame = new SplineDoubleKeyFrame();
				splineDoubleKeyFrame.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.3));
				splineDoubleKeyFrame.Value = 0.0;
				splineDoubleKeyFrame.KeySpline = keySpline;
				doubleAnimationUsingKeyFrames.KeyFrames.Add(splineDoubleKeyFrame);
				Storyboard.SetTargetProperty(doubleAnimationUsingKeyFrames, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[3].(TranslateTransform.X)"));
				Storyboard.SetTarget(doubleAnimationUsingKeyFrames, button);
				doubleAnimationUsingKeyFrames = new DoubleAnimationUsingKeyFrames();
				storyboard.Children.Add(doubleAnimationUsingKeyFrames);
				splineDoubleKeyFrame = new SplineDoubleKeyFrame();
				splineDoubleKeyFrame.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.3));
				splineDoubleKeyFrame.Value = 0.0;
				splineDoubleKeyFrame.KeySpline = keySpline;
				doubleAnimationUsingKeyFrames.KeyFrames.Add(splineDoubleKeyFrame);
				Storyboard.SetTargetProperty(doubleAnimationUsingKeyFrames, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[3].(TranslateTransform.Y)"));
				Storyboard.SetTarget(doubleAnimationUsingKeyFrames, button);
				doubleAnimationUsingKeyFrames = new DoubleAnimationUsingKeyFrames();
				storyboard.Children.Add(doubleAnimationUsingKeyFrames);
				splineDoubleKeyFrame = new SplineDoubleKeyFrame();
				splineDoubleKeyFrame.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.3));
				splineDoubleKeyFrame.Value = 0.0;
				splineDoubleKeyFrame.KeySpline = keySpline;
				doubleAnimationUsingKeyFrames.KeyFrames.Add(splineDoubleKeyFrame);
				Storyboard.SetTargetProperty(doubleAnimationUsingKeyFrames, new PropertyPath("(UIElement.Opacity)"));
				Storyboard.SetTarget(doubleAnimationUsingKeyFrames, button);
			}
			return storyboard;
		}

		/// <summary>
		/// Builds a looping 30-frame image sequence on AnimatWave. Each frame is its own timeline
		/// with one discrete key at i×40 ms, and later children sit on top of earlier ones, so
		/// frame i shows from i×40 ms until frame i+1 takes over; the last frame starts at 1160 ms.
		/// </summary>
		private void LoadWaveAnimat()
		{
			this.sbWaveAnimat.Completed += new EventHandler(this.SbWaveAnimat_Completed);
			for (int i = 0; i < 30; i++)
			{
				// "Sound_0" plus two digits gives three-digit names: i = 5 gives Sound_005.png.
				string frameUri = "pack://application:,,,/SkinImage/lva/Sound_0" + string.Format("{0:00}", i) + ".png";
				ObjectAnimationUsingKeyFrames objectAnimationUsingKeyFrames = new ObjectAnimationUsingKeyFrames();
				ImageBrush imageBrush = new ImageBrush();
				System.Windows.Media.Imaging.BitmapImage imageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri(frameUri));
				imageBrush.ImageSource = imageSource;
				DiscreteObjectKeyFrame discreteObjectKeyFrame = new DiscreteObjectKeyFrame();
				discreteObjectKeyFrame.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(i * 40));
				discreteObjectKeyFrame.Value = imageBrush;
				objectAnimationUsingKeyFrames.KeyFrames.Add(discreteObjectKeyFrame);
				Storyboard.SetTargetProperty(objectAnimationUsingKeyFrames, new PropertyPath("(Rectangle.Fill)"));
				Storyboard.SetTarget(objectAnimationUsingKeyFrames, this.AnimatWave);
				this.sbWaveAnimat.Children.Add(objectAnimationUsingKeyFrames);
				// Forever repeat means the storyboard never raises Completed, so the handler
				// subscribed above is never reached.
				this.sbWaveAnimat.RepeatBehavior = RepeatBehavior.Forever;
			}
		}

		private void SbWaveAnimat_Completed(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Same frame technique for the rocket: 85 frames, 000 to 084, the last at 3360 ms; no
		/// repeat is set, so it plays once per Begin.
		/// </summary>
		private void LoadRocketAnimat()
		{
			this.sbRocketRapid.Completed += new EventHandler(this.SbRocketRapid_Completed);
			for (int i = 0; i <= 84; i++)
			{
				string frameUri = "pack://application:,,,/SkinImage/rocket/rocket-2x_" + string.Format("{0:000}", i) + ".png";
				ObjectAnimationUsingKeyFrames objectAnimationUsingKeyFrames = new ObjectAnimationUsingKeyFrames();
				ImageBrush imageBrush = new ImageBrush();
				System.Windows.Media.Imaging.BitmapImage imageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri(frameUri));
				imageBrush.ImageSource = imageSource;
				DiscreteObjectKeyFrame discreteObjectKeyFrame = new DiscreteObjectKeyFrame();
				discreteObjectKeyFrame.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(i * 40));
				discreteObjectKeyFrame.Value = imageBrush;
				objectAnimationUsingKeyFrames.KeyFrames.Add(discreteObjectKeyFrame);
				Storyboard.SetTargetProperty(objectAnimationUsingKeyFrames, new PropertyPath("(Rectangle.Fill)"));
				Storyboard.SetTarget(objectAnimationUsingKeyFrames, this.AnimatAcceRocket);
				this.sbRocketRapid.Children.Add(objectAnimationUsingKeyFrames);
			}
		}

		/// <summary>
		/// Builds the clean animation on sbAccTrun. A 101-frame sequence plays on AnimatAcce_new
		/// until 4000 ms; alongside it, the left wing slides and shrinks, the memory ring fades out
		/// and refills, the ball display scales down and back, and the freed-size text flashes. The
		/// longest timeline ends at 5.16 s, when Completed restores the normal view.
		/// </summary>
		private void LoadAccTrun_NewAcc()
		{
			this.sbAccTrun.Completed += new EventHandler(this.SbAccTrun_Completed);
			KeySpline keySpline = new KeySpline(0.52, 0.95, 0.86, 1.0);
			// Frames Acc_0000 to Acc_0100 at 40 ms spacing, so the last frame starts at 4000 ms.
			for (int i = 0; i <= 100; i++)
			{
				ObjectAnimationUsingKeyFrames objectAnimationUsingKeyFrames = new ObjectAnimationUsingKeyFrames();
				ImageBrush imageBrush = new ImageBrush();
				System.Windows.Media.Imaging.BitmapImage imageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/SkinImage/Acc/Acc_" + string.Format("{0:0000}", i) + ".png", UriKind.RelativeOrAbsolute));
				imageBrush.ImageSource = imageSource;
				DiscreteObjectKeyFrame discreteObjectKeyFrame = new DiscreteObjectKeyFrame();
				discreteObjectKeyFrame.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(i * 40));
				discreteObjectKeyFrame.Value = imageBrush;
				objectAnimationUsingKeyFrames.KeyFrames.Add(discreteObjectKeyFrame);
				Storyboard.SetTargetProperty(objectAnimationUsingKeyFrames, new PropertyPath("(Rectangle.Fill)"));
				Storyboard.SetTarget(objectAnimationUsingKeyFrames, this.AnimatAcce_new);
				this.sbAccTrun.Children.Add(objectAnimationUsingKeyFrames);
			}
			// Wing X moves to 67 by 0.2 s, holds until 2.16 s, and returns to 0 by 2.68 s.
			DoubleAnimationUsingKeyFrames wingX = new DoubleAnimationUsingKeyFrames();
			Storyboard.SetTargetProperty(wingX, new PropertyPath("(UIElement.RenderTransform).(TranslateTransform.X)"));
			Storyboard.SetTarget(wingX, this.leftwing);
			this.sbAccTrun.Children.Add(wingX);
			SplineDoubleKeyFrame splineDoubleKeyFrame = new SplineDoubleKeyFrame();
			splineDoubleKeyFrame.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.2));
			splineDoubleKeyFrame.Value = 67.0;
			splineDoubleKeyFrame.KeySpline = keySpline;
			wingX.KeyFrames.Add(splineDoubleKeyFrame);
			splineDoubleKeyFrame = new SplineDoubleKeyFrame();
			splineDoubleKeyFrame.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(2.16));
			splineDoubleKeyFrame.Value = 67.0;
			splineDoubleKeyFrame.KeySpline = keySpline;
			wingX.KeyFrames.Add(splineDoubleKeyFrame);
			splineDoubleKeyFrame = new SplineDoubleKeyFrame();
			splineDoubleKeyFrame.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(2.68));
			splineDoubleKeyFrame.Value = 0.0;
			splineDoubleKeyFrame.KeySpline = keySpline;
			wingX.KeyFrames.Add(splineDoubleKeyFrame);
			// Wing Width runs opposite to X: 0 from 0.2 s to 2.16 s, back to 67 by 2.68 s.
			DoubleAnimationUsingKeyFrames wingWidth = new DoubleAnimationUsingKeyFrames();
			Storyboard.SetTargetProperty(wingWidth, new PropertyPath("(FrameworkElement.Width)"));
			Storyboard.SetTarget(wingWidth, this.leftwing);
			this.sbAccTrun.Children.Add(wingWidth);
			splineDoubleKeyFrame = new SplineDoubleKeyFrame();
			splineDoubleKeyFrame.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.2));
			splineDoubleKeyFrame.Value = 0.0;
			wingWidth.KeyFrames.Add(splineDoubleKeyFrame);
			splineDoubleKeyFrame = new SplineDoubleKeyFrame();
			splineDoubleKeyFrame.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(2.16));
			splineDoubleKeyFrame.Value = 0.0;
			splineDoubleKeyFrame.KeySpline = keySpline;
			wingWidth.KeyFrames.Add(splineDoubleKeyFrame);
			splineDoubleKeyFrame = new SplineDoubleKeyFrame();
			splineDoubleKeyFrame.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(2.68));
			splineDoubleKeyFrame.Value = 67.0;
			splineDoubleKeyFrame.KeySpline = keySpline;
			wingWidth.KeyFrames.Add(splineDoubleKeyFrame);
			// The ring's Percent eases to 63 by 3.92 s, steps to 62.9 at 3.96 s, then eases to 33
			// by 4.96 s; SbAccTrun_Completed removes this animation so the binding shows the real
			// value.
			DoubleAnimationUsingKeyFrames ringPercent = new DoubleAnimationUsingKeyFrames();
			Storyboard.SetTargetProperty(ringPercent, new PropertyPath("Percent"));
			Storyboard.SetTarget(ringPercent, this.UCctrs1);
			this.sbAccTrun.Children.Add(ringPercent);
			SplineDoubleKeyFrame splineDoubleKeyFrame2 = new SplineDoubleKeyFrame();
			splineDoubleKeyFrame2.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(3.92));
			splineDoubleKeyFrame2.Value = 63.0;
			ringPercent.KeyFrames.Add(splineDoubleKeyFrame2);
			DiscreteDoubleKeyFrame discreteDoubleKeyFrame = new DiscreteDoubleKeyFrame();
			discreteDoubleKeyFrame.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(3.96));
			discreteDoubleKeyFrame.Value = 62.9;
			ringPercent.KeyFrames.Add(discreteDoubleKeyFrame);
			splineDoubleKeyFrame2 = new SplineDoubleKeyFrame();
			splineDoubleKeyFrame2.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(4.96));
			splineDoubleKeyFrame2.Value = 33.0;
			splineDoubleKeyFrame2.KeySpline = keySpline;
			ringPercent.KeyFrames.Add(splineDoubleKeyFrame2);
			// Ring opacity: shown at 0 s, faded out by 0.16 s, hidden until 3.84 s, back by 3.96
			// s, so the ring is hidden while the frames play.
			DoubleAnimationUsingKeyFrames ringOpacity = new DoubleAnimationUsingKeyFrames();
			Storyboard.SetTargetProperty(ringOpacity, new PropertyPath("(UIElement.Opacity)"));
			Storyboard.SetTarget(ringOpacity, this.UCctrs1);
			this.sbAccTrun.Children.Add(ringOpacity);
			DiscreteDoubleKeyFrame discreteDoubleKeyFrame2 = new DiscreteDoubleKeyFrame();
			discreteDoubleKeyFrame2.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.0));
			discreteDoubleKeyFrame2.Value = 1.0;
			ringOpacity.KeyFrames.Add(discreteDoubleKeyFrame2);
			splineDoubleKeyFrame2 = new SplineDoubleKeyFrame();
			splineDoubleKeyFrame2.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.16));
			splineDoubleKeyFrame2.Value = 0.0;
			ringOpacity.KeyFrames.Add(splineDoubleKeyFrame2);
			discreteDoubleKeyFrame2 = new DiscreteDoubleKeyFrame();
			discreteDoubleKeyFrame2.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(3.84));
			discreteDoubleKeyFrame2.Value = 0.0;
			ringOpacity.KeyFrames.Add(discreteDoubleKeyFrame2);
			splineDoubleKeyFrame2 = new SplineDoubleKeyFrame();
			splineDoubleKeyFrame2.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(3.96));
			splineDoubleKeyFrame2.Value = 1.0;
			ringOpacity.KeyFrames.Add(splineDoubleKeyFrame2);
			// The same three key frame objects drive ScaleX and ScaleY: full size at 0.88 s,
			// shrinking to 0 by 1.28 s, back to 1 at 4.84 s.
			DoubleAnimationUsingKeyFrames displayScaleX = new DoubleAnimationUsingKeyFrames();
			Storyboard.SetTargetProperty(displayScaleX, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[0].(ScaleTransform.ScaleX)"));
			Storyboard.SetTarget(displayScaleX, this.spdisplay);
			this.sbAccTrun.Children.Add(displayScaleX);
			DiscreteDoubleKeyFrame discreteDoubleKeyFrame3 = new DiscreteDoubleKeyFrame();
			discreteDoubleKeyFrame3.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.88));
			discreteDoubleKeyFrame3.Value = 1.0;
			SplineDoubleKeyFrame splineDoubleKeyFrame3 = new SplineDoubleKeyFrame();
			splineDoubleKeyFrame3.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(1.28));
			splineDoubleKeyFrame3.Value = 0.0;
			DiscreteDoubleKeyFrame discreteDoubleKeyFrame4 = new DiscreteDoubleKeyFrame();
			discreteDoubleKeyFrame4.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(4.84));
			discreteDoubleKeyFrame4.Value = 1.0;
			// ScaleX and ScaleY need a TransformGroup with a ScaleTransform at index 0 on
			// spdisplay; the Y offset below uses the TranslateTransform at index 3.
			displayScaleX.KeyFrames.Add(discreteDoubleKeyFrame3);
			displayScaleX.KeyFrames.Add(splineDoubleKeyFrame3);
			displayScaleX.KeyFrames.Add(discreteDoubleKeyFrame4);
			DoubleAnimationUsingKeyFrames displayScaleY = new DoubleAnimationUsingKeyFrames();
			Storyboard.SetTargetProperty(displayScaleY, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[0].(ScaleTransform.ScaleY)"));
			Storyboard.SetTarget(displayScaleY, this.spdisplay);
			this.sbAccTrun.Children.Add(displayScaleY);
			displayScaleY.KeyFrames.Add(discreteDoubleKeyFrame3);
			displayScaleY.KeyFrames.Add(splineDoubleKeyFrame3);
			displayScaleY.KeyFrames.Add(discreteDoubleKeyFrame4);
			// The display comes back from 10 units lower, rising to its place between 4.84 s and
			// 5.16 s while it fades in from 4.83 s.
			DoubleAnimationUsingKeyFrames displayY = new DoubleAnimationUsingKeyFrames();
			Storyboard.SetTargetProperty(displayY, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[3].(TranslateTransform.Y)"));
			Storyboard.SetTarget(displayY, this.spdisplay);
			this.sbAccTrun.Children.Add(displayY);
			discreteDoubleKeyFrame3 = new DiscreteDoubleKeyFrame();
			discreteDoubleKeyFrame3.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(4.84));
			discreteDoubleKeyFrame3.Value = 10.0;
			displayY.KeyFrames.Add(discreteDoubleKeyFrame3);
			splineDoubleKeyFrame3 = new SplineDoubleKeyFrame();
			splineDoubleKeyFrame3.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(5.16));
			splineDoubleKeyFrame3.Value = 0.0;
			splineDoubleKeyFrame3.KeySpline = keySpline;
			displayY.KeyFrames.Add(splineDoubleKeyFrame3);
			DoubleAnimationUsingKeyFrames displayOpacity = new DoubleAnimationUsingKeyFrames();
			Storyboard.SetTargetProperty(displayOpacity, new PropertyPath("(UIElement.Opacity)"));
			Storyboard.SetTarget(displayOpacity, this.spdisplay);
			this.sbAccTrun.Children.Add(displayOpacity);
			DiscreteDoubleKeyFrame discreteDoubleKeyFrame5 = new DiscreteDoubleKeyFrame();
			discreteDoubleKeyFrame5.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(4.83));
			discreteDoubleKeyFrame5.Value = 0.0;
			displayOpacity.KeyFrames.Add(discreteDoubleKeyFrame5);
			splineDoubleKeyFrame3 = new SplineDoubleKeyFrame();
			splineDoubleKeyFrame3.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(5.16));
			splineDoubleKeyFrame3.Value = 1.0;
			displayOpacity.KeyFrames.Add(splineDoubleKeyFrame3);
			// The freed-size text flashes from 4.0 s to 4.84 s: it rises from 10 to 0 and fades
			// in, holds until 4.6 s, then moves to -10 and fades out, finishing before the display
			// returns.
			DoubleAnimationUsingKeyFrames textY = new DoubleAnimationUsingKeyFrames();
			Storyboard.SetTargetProperty(textY, new PropertyPath("(UIElement.RenderTransform).(TranslateTransform.Y)"));
			Storyboard.SetTarget(textY, this.flashM);
			this.sbAccTrun.Children.Add(textY);
			DiscreteDoubleKeyFrame discreteDoubleKeyFrame6 = new DiscreteDoubleKeyFrame();
			discreteDoubleKeyFrame6.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(4.0));
			discreteDoubleKeyFrame6.Value = 10.0;
			textY.KeyFrames.Add(discreteDoubleKeyFrame6);
			SplineDoubleKeyFrame splineDoubleKeyFrame4 = new SplineDoubleKeyFrame();
			splineDoubleKeyFrame4.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(4.4));
			splineDoubleKeyFrame4.Value = 0.0;
			textY.KeyFrames.Add(splineDoubleKeyFrame4);
			discreteDoubleKeyFrame6 = new DiscreteDoubleKeyFrame();
			discreteDoubleKeyFrame6.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(4.6));
			discreteDoubleKeyFrame6.Value = 0.0;
			textY.KeyFrames.Add(discreteDoubleKeyFrame6);
			splineDoubleKeyFrame4 = new SplineDoubleKeyFrame();
			splineDoubleKeyFrame4.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(4.84));
			splineDoubleKeyFrame4.Value = -10.0;
			textY.KeyFrames.Add(splineDoubleKeyFrame4);
			DoubleAnimationUsingKeyFrames textOpacity = new DoubleAnimationUsingKeyFrames();
			Storyboard.SetTargetProperty(textOpacity, new PropertyPath("(UIElement.Opacity)"));
			Storyboard.SetTarget(textOpacity, this.flashM);
			this.sbAccTrun.Children.Add(textOpacity);
			discreteDoubleKeyFrame6 = new DiscreteDoubleKeyFrame();
			discreteDoubleKeyFrame6.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(4.0));
			discreteDoubleKeyFrame6.Value = 0.0;
			textOpacity.KeyFrames.Add(discreteDoubleKeyFrame6);
			splineDoubleKeyFrame4 = new SplineDoubleKeyFrame();
			splineDoubleKeyFrame4.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(4.4));
			splineDoubleKeyFrame4.Value = 1.0;
			textOpacity.KeyFrames.Add(splineDoubleKeyFrame4);
			discreteDoubleKeyFrame6 = new DiscreteDoubleKeyFrame();
			discreteDoubleKeyFrame6.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(4.6));
			discreteDoubleKeyFrame6.Value = 1.0;
			textOpacity.KeyFrames.Add(discreteDoubleKeyFrame6);
			splineDoubleKeyFrame4 = new SplineDoubleKeyFrame();
			splineDoubleKeyFrame4.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(4.8));
			splineDoubleKeyFrame4.Value = 0.0;
			textOpacity.KeyFrames.Add(splineDoubleKeyFrame4);
		}

		private void SbRocketRapid_Completed(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Builds the same clean storyboard shape on the turn frame set and AnimatAcce; running it
		/// as well as LoadAccTrun_NewAcc would subscribe Completed twice and mix both timelines in
		/// sbAccTrun.
		/// </summary>
		private void LoadAccTrun()
		{
			this.sbAccTrun.Completed += new EventHandler(this.SbAccTrun_Completed);
			KeySpline keySpline = new KeySpline(0.52, 0.95, 0.86, 1.0);
			// FromMilliseconds is used below, so this offset is 0.48 ms: frame i starts at 0.48 +
			// i×40 ms, and frame 55 at 2200.48 ms.
			double frameOffset = 0.48;
			for (int i = 0; i <= 55; i++)
			{
				ObjectAnimationUsingKeyFrames objectAnimationUsingKeyFrames = new ObjectAnimationUsingKeyFrames();
				ImageBrush imageBrush = new ImageBrush();
				System.Windows.Media.Imaging.BitmapImage imageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/SkinImage/turn/turn_" + string.Format("{0:00}", i) + ".png", UriKind.RelativeOrAbsolute));
				imageBrush.ImageSource = imageSource;
				DiscreteObjectKeyFrame discreteObjectKeyFrame = new DiscreteObjectKeyFrame();
				discreteObjectKeyFrame.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(frameOffset + i * 40));
				discreteObjectKeyFrame.Value = imageBrush;
				objectAnimationUsingKeyFrames.KeyFrames.Add(discreteObjectKeyFrame);
				Storyboard.SetTargetProperty(objectAnimationUsingKeyFrames, new PropertyPath("(Rectangle.Fill)"));
				Storyboard.SetTarget(objectAnimationUsingKeyFrames, this.AnimatAcce);
				this.sbAccTrun.Children.Add(objectAnimationUsingKeyFrames);
			}
			DoubleAnimationUsingKeyFrames wingX = new DoubleAnimationUsingKeyFrames();
			Storyboard.SetTargetProperty(wingX, new PropertyPath("(UIElement.RenderTransform).(TranslateTransform.X)"));
			Storyboard.SetTarget(wingX, this.leftwing);
			this.sbAccTrun.Children.Add(wingX);
			SplineDoubleKeyFrame splineDoubleKeyFrame = new SplineDoubleKeyFrame();
			splineDoubleKeyFrame.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.2));
			splineDoubleKeyFrame.Value = 67.0;
			splineDoubleKeyFrame.KeySpline = keySpline;
			wingX.KeyFrames.Add(splineDoubleKeyFrame);
			splineDoubleKeyFrame = new SplineDoubleKeyFrame();
			splineDoubleKeyFrame.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(2.16));
			splineDoubleKeyFrame.Value = 67.0;
			splineDoubleKeyFrame.KeySpline = keySpline;
			wingX.KeyFrames.Add(splineDoubleKeyFrame);
			splineDoubleKeyFrame = new SplineDoubleKeyFrame();
			splineDoubleKeyFrame.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(2.68));
			splineDoubleKeyFrame.Value = 0.0;
			splineDoubleKeyFrame.KeySpline = keySpline;
			wingX.KeyFrames.Add(splineDoubleKeyFrame);
			DoubleAnimationUsingKeyFrames wingWidth = new DoubleAnimationUsingKeyFrames();
			Storyboard.SetTargetProperty(wingWidth, new PropertyPath("(FrameworkElement.Width)"));
			Storyboard.SetTarget(wingWidth, this.leftwing);
			this.sbAccTrun.Children.Add(wingWidth);
			splineDoubleKeyFrame = new SplineDoubleKeyFrame();
			splineDoubleKeyFrame.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.2));
			splineDoubleKeyFrame.Value = 0.0;
			wingWidth.KeyFrames.Add(splineDoubleKeyFrame);
			splineDoubleKeyFrame = new SplineDoubleKeyFrame();
			splineDoubleKeyFrame.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(2.16));
			splineDoubleKeyFrame.Value = 0.0;
			splineDoubleKeyFrame.KeySpline = keySpline;
			wingWidth.KeyFrames.Add(splineDoubleKeyFrame);
			splineDoubleKeyFrame = new SplineDoubleKeyFrame();
			splineDoubleKeyFrame.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(2.68));
			splineDoubleKeyFrame.Value = 67.0;
			splineDoubleKeyFrame.KeySpline = keySpline;
			wingWidth.KeyFrames.Add(splineDoubleKeyFrame);
			// Unlike the new version, the ring turns a full -360° between 0.16 s and 0.48 s and
			// fills to 100 before easing to 33.
			DoubleAnimationUsingKeyFrames ringAngle = new DoubleAnimationUsingKeyFrames();
			Storyboard.SetTargetProperty(ringAngle, new PropertyPath("(UIElement.RenderTransform).(RotateTransform.Angle)"));
			Storyboard.SetTarget(ringAngle, this.UCctrs1);
			this.sbAccTrun.Children.Add(ringAngle);
			DiscreteDoubleKeyFrame discreteDoubleKeyFrame = new DiscreteDoubleKeyFrame();
			discreteDoubleKeyFrame.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.16));
			discreteDoubleKeyFrame.Value = 0.0;
			ringAngle.KeyFrames.Add(discreteDoubleKeyFrame);
			SplineDoubleKeyFrame splineDoubleKeyFrame2 = new SplineDoubleKeyFrame();
			splineDoubleKeyFrame2.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.48));
			splineDoubleKeyFrame2.Value = -360.0;
			ringAngle.KeyFrames.Add(splineDoubleKeyFrame2);
			DoubleAnimationUsingKeyFrames ringPercent = new DoubleAnimationUsingKeyFrames();
			Storyboard.SetTargetProperty(ringPercent, new PropertyPath("Percent"));
			Storyboard.SetTarget(ringPercent, this.UCctrs1);
			this.sbAccTrun.Children.Add(ringPercent);
			splineDoubleKeyFrame2 = new SplineDoubleKeyFrame();
			splineDoubleKeyFrame2.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.32));
			splineDoubleKeyFrame2.Value = 100.0;
			ringPercent.KeyFrames.Add(splineDoubleKeyFrame2);
			discreteDoubleKeyFrame = new DiscreteDoubleKeyFrame();
			discreteDoubleKeyFrame.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(2.68));
			discreteDoubleKeyFrame.Value = 99.9;
			ringPercent.KeyFrames.Add(discreteDoubleKeyFrame);
			splineDoubleKeyFrame2 = new SplineDoubleKeyFrame();
			splineDoubleKeyFrame2.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(3.4));
			splineDoubleKeyFrame2.Value = 33.0;
			splineDoubleKeyFrame2.KeySpline = keySpline;
			ringPercent.KeyFrames.Add(splineDoubleKeyFrame2);
			DoubleAnimationUsingKeyFrames ringOpacity = new DoubleAnimationUsingKeyFrames();
			Storyboard.SetTargetProperty(ringOpacity, new PropertyPath("(UIElement.Opacity)"));
			Storyboard.SetTarget(ringOpacity, this.UCctrs1);
			this.sbAccTrun.Children.Add(ringOpacity);
			DiscreteDoubleKeyFrame discreteDoubleKeyFrame2 = new DiscreteDoubleKeyFrame();
			discreteDoubleKeyFrame2.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.48));
			discreteDoubleKeyFrame2.Value = 1.0;
			ringOpacity.KeyFrames.Add(discreteDoubleKeyFrame2);
			splineDoubleKeyFrame2 = new SplineDoubleKeyFrame();
			splineDoubleKeyFrame2.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.88));
			splineDoubleKeyFrame2.Value = 0.0;
			ringOpacity.KeyFrames.Add(splineDoubleKeyFrame2);
			discreteDoubleKeyFrame2 = new DiscreteDoubleKeyFrame();
			discreteDoubleKeyFrame2.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(1.72));
			discreteDoubleKeyFrame2.Value = 0.0;
			ringOpacity.KeyFrames.Add(discreteDoubleKeyFrame2);
			splineDoubleKeyFrame2 = new SplineDoubleKeyFrame();
			splineDoubleKeyFrame2.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(2.4));
			splineDoubleKeyFrame2.Value = 1.0;
			ringOpacity.KeyFrames.Add(splineDoubleKeyFrame2);
			DoubleAnimationUsingKeyFrames displayScaleX = new DoubleAnimationUsingKeyFrames();
			Storyboard.SetTargetProperty(displayScaleX, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[0].(ScaleTransform.ScaleX)"));
			Storyboard.SetTarget(displayScaleX, this.spdisplay);
			this.sbAccTrun.Children.Add(displayScaleX);
			DiscreteDoubleKeyFrame discreteDoubleKeyFrame3 = new DiscreteDoubleKeyFrame();
			discreteDoubleKeyFrame3.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.88));
			discreteDoubleKeyFrame3.Value = 1.0;
			displayScaleX.KeyFrames.Add(discreteDoubleKeyFrame3);
			SplineDoubleKeyFrame splineDoubleKeyFrame3 = new SplineDoubleKeyFrame();
			splineDoubleKeyFrame3.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(1.28));
			splineDoubleKeyFrame3.Value = 0.0;
			displayScaleX.KeyFrames.Add(splineDoubleKeyFrame3);
			DiscreteDoubleKeyFrame discreteDoubleKeyFrame4 = new DiscreteDoubleKeyFrame();
			discreteDoubleKeyFrame4.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(3.8));
			discreteDoubleKeyFrame4.Value = 1.0;
			displayScaleX.KeyFrames.Add(discreteDoubleKeyFrame4);
			DoubleAnimationUsingKeyFrames displayScaleY = new DoubleAnimationUsingKeyFrames();
			Storyboard.SetTargetProperty(displayScaleY, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[0].(ScaleTransform.ScaleY)"));
			Storyboard.SetTarget(displayScaleY, this.spdisplay);
			this.sbAccTrun.Children.Add(displayScaleY);
			displayScaleY.KeyFrames.Add(discreteDoubleKeyFrame3);
			displayScaleY.KeyFrames.Add(splineDoubleKeyFrame3);
			displayScaleY.KeyFrames.Add(discreteDoubleKeyFrame4);
			DoubleAnimationUsingKeyFrames displayY = new DoubleAnimationUsingKeyFrames();
			Storyboard.SetTargetProperty(displayY, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[3].(TranslateTransform.Y)"));
			Storyboard.SetTarget(displayY, this.spdisplay);
			this.sbAccTrun.Children.Add(displayY);
			discreteDoubleKeyFrame3 = new DiscreteDoubleKeyFrame();
			discreteDoubleKeyFrame3.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(3.84));
			discreteDoubleKeyFrame3.Value = 10.0;
			displayY.KeyFrames.Add(discreteDoubleKeyFrame3);
			splineDoubleKeyFrame3 = new SplineDoubleKeyFrame();
			splineDoubleKeyFrame3.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(4.16));
			splineDoubleKeyFrame3.Value = 0.0;
			splineDoubleKeyFrame3.KeySpline = keySpline;
			displayY.KeyFrames.Add(splineDoubleKeyFrame3);
			DoubleAnimationUsingKeyFrames displayOpacity = new DoubleAnimationUsingKeyFrames();
			Storyboard.SetTargetProperty(displayOpacity, new PropertyPath("(UIElement.Opacity)"));
			Storyboard.SetTarget(displayOpacity, this.spdisplay);
			this.sbAccTrun.Children.Add(displayOpacity);
			DiscreteDoubleKeyFrame discreteDoubleKeyFrame5 = new DiscreteDoubleKeyFrame();
			discreteDoubleKeyFrame5.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(3.79));
			discreteDoubleKeyFrame5.Value = 0.0;
			displayOpacity.KeyFrames.Add(discreteDoubleKeyFrame5);
			splineDoubleKeyFrame3 = new SplineDoubleKeyFrame();
			splineDoubleKeyFrame3.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(4.16));
			splineDoubleKeyFrame3.Value = 1.0;
			displayOpacity.KeyFrames.Add(splineDoubleKeyFrame3);
			DoubleAnimationUsingKeyFrames textY = new DoubleAnimationUsingKeyFrames();
			Storyboard.SetTargetProperty(textY, new PropertyPath("(UIElement.RenderTransform).(TranslateTransform.Y)"));
			Storyboard.SetTarget(textY, this.flashM);
			this.sbAccTrun.Children.Add(textY);
			DiscreteDoubleKeyFrame discreteDoubleKeyFrame6 = new DiscreteDoubleKeyFrame();
			discreteDoubleKeyFrame6.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(2.48));
			discreteDoubleKeyFrame6.Value = 10.0;
			textY.KeyFrames.Add(discreteDoubleKeyFrame6);
			SplineDoubleKeyFrame splineDoubleKeyFrame4 = new SplineDoubleKeyFrame();
			splineDoubleKeyFrame4.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(2.88));
			splineDoubleKeyFrame4.Value = 0.0;
			textY.KeyFrames.Add(splineDoubleKeyFrame4);
			discreteDoubleKeyFrame6 = new DiscreteDoubleKeyFrame();
			discreteDoubleKeyFrame6.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(3.68));
			discreteDoubleKeyFrame6.Value = 0.0;
			textY.KeyFrames.Add(discreteDoubleKeyFrame6);
			splineDoubleKeyFrame4 = new SplineDoubleKeyFrame();
			splineDoubleKeyFrame4.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(3.92));
			splineDoubleKeyFrame4.Value = -10.0;
			textY.KeyFrames.Add(splineDoubleKeyFrame4);
			DoubleAnimationUsingKeyFrames textOpacity = new DoubleAnimationUsingKeyFrames();
			Storyboard.SetTargetProperty(textOpacity, new PropertyPath("(UIElement.Opacity)"));
			Storyboard.SetTarget(textOpacity, this.flashM);
			this.sbAccTrun.Children.Add(textOpacity);
			discreteDoubleKeyFrame6 = new DiscreteDoubleKeyFrame();
			discreteDoubleKeyFrame6.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(2.48));
			discreteDoubleKeyFrame6.Value = 0.0;
			textOpacity.KeyFrames.Add(discreteDoubleKeyFrame6);
			splineDoubleKeyFrame4 = new SplineDoubleKeyFrame();
			splineDoubleKeyFrame4.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(2.88));
			splineDoubleKeyFrame4.Value = 1.0;
			textOpacity.KeyFrames.Add(splineDoubleKeyFrame4);
			discreteDoubleKeyFrame6 = new DiscreteDoubleKeyFrame();
			discreteDoubleKeyFrame6.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(3.68));
			discreteDoubleKeyFrame6.Value = 1.0;
			textOpacity.KeyFrames.Add(discreteDoubleKeyFrame6);
			splineDoubleKeyFrame4 = new SplineDoubleKeyFrame();
			splineDoubleKeyFrame4.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(3.88));
			splineDoubleKeyFrame4.Value = 0.0;
			textOpacity.KeyFrames.Add(splineDoubleKeyFrame4);
		}

		/// <summary>
		/// Applies a top-speed state change from the registry handler: the rocket animation plays
		/// on entering TopSpeed, the state is stored locally and in AppContext, and the skin is
		/// reapplied.
		/// </summary>
		internal void SetTopSpeed(EmInnerState speed)
		{
			// The rocket plays once per TopSpeed call; for Normal, ShowSkin below collapses it.
			if (speed == EmInnerState.TopSpeed)
			{
				this.AnimatAcceRocket.Visibility = Visibility.Visible;
				this.sbRocketRapid.Begin();
			}
			// Must come before ShowSkin, which decides the rocket's visibility from innert_state.
			this.innert_state = speed;
			AppContext.GetInstance().InnerState = speed;
			this.ShowSkin(this.current_skin);
			if (this.innert_state == EmInnerState.TopSpeed)
			{
				// The tip window appears only in ball pattern, not when the widget is in use.
				if (appContext.UIPattern != EmUIPattern.Widget)
				{
					WSpeedModeTip speedModeTip = new WSpeedModeTip();
					speedModeTip.Show();
				}
			}
		}

		/// <summary>
		/// Ends a clean: reports it, reads the memory ratio at once so the display does not wait
		/// for the next timer tick, and restarts the timer that AccClearWorker_OnCleanStart
		/// stopped.
		/// </summary>
		private void SbAccTrun_Completed(object sender, EventArgs e)
		{
			BigDataMethod.reportEvent("S1000", null, null, null, null, null, null);
			WraperData.GetInstance().MemoryRatio = APIWraper.GetMemoryRatio();
			WraperData.GetInstance().TimerStart();
			this.AnimatAcce_new.Visibility = Visibility.Collapsed;
			// The ring lets go of the animated 33 and follows its MemoryRatio binding again.
			this.UCctrs1.BeginAnimation(Controls.UCRing.PercentProperty, null);
			this.SwitchView(EmBallMode.Normal);
			if (!this.IsMouseOver)
			{
				this.hidetimer.Start();
			}
		}

		private void LoadBallHover()
		{
		}

		private void SbBallHover_Completed(object sender, EventArgs e)
		{
		}

		private void LoadBallClick()
		{
		}

		private void LoadBallLight()
		{
		}

		/// <summary>
		/// Runs once per start; it docks the ball only from Normal or LVA_Listen, and never while a
		/// popup window is open.
		/// </summary>
		private void Hidetimer_Tick(object sender, EventArgs e)
		{
			// Stopped first so the check runs once; mouse leave or the next recover starts it
			// again.
			this.hidetimer.Stop();
			if (this.current_Mode != EmBallMode.Normal && this.current_Mode != EmBallMode.LVA_Listen)
			{
				Console.WriteLine("非Normal状态不检测");
				return;
			}
			this.Animat_PopShr();
			LogHelper.Debug("checkTiePostion Hidetimer_Tick");
			// The pop buttons still shrink, but the ball stays where it is while a popup is open.
			if (WndHelper.ContainPop())
			{
				return;
			}
			this.checkTiePostion();
		}

		private void Animat_PopShr()
		{
			this.sbShrPop.Begin();
		}

		/// <summary>
		/// Despite the name, this asks the search view to open, with source "mainball", rather than
		/// playing sbExtPop; nothing happens when search is off or a popup is open.
		/// </summary>
		private void Animat_PopExt()
		{
			if (AppContext.GetInstance().IsBallShowSearch)
			{
				if (WndHelper.ContainPop())
				{
					return;
				}
				HideOfficeWindow();
				WTextSearchView.GetInstance().OnCusMouseEnter("mainball");
			}
		}

		/// <summary>
		/// Returns false without showing anything when a popup is open; otherwise the search view
		/// is asked to show after 400 ms.
		/// </summary>
		private bool TryLaunchTextSearchView()
		{
			if (WndHelper.ContainPop())
			{
				return false;
			}
			GetTextSearchView()?.DelayShow(400);
			return true;
		}

		/// <summary>
		/// Milliseconds dbClickTimer waits for a second press before treating a click as single.
		/// </summary>
		private const int TIME_MAX_DOUBLE = 200;

		private WarningTip warningTipDialog;

		private BackgroundWorker bgwClear;

		/// <summary>
		/// Shared cleaner from Accelerater.GetInstance(); StartClear raises OnCleanStart and later
		/// OnCleanComplate.
		/// </summary>
		private Accelerater AccClearWorker;

		/// <summary>
		/// The deep tip window currently shown; Animat_DeepTipShow closes and replaces it each
		/// time.
		/// </summary>
		private SpeedBall.Widget.WTips wtips;

		private int tipoffistnum;

		/// <summary>
		/// Refreshes the cached field from the singleton on each call and returns it; it
		/// dereferences mainWindow, so a MainWindow must already exist.
		/// </summary>
		public static WTextSearchView GetTextSearchView()
		{
			return mainWindow.searchView = SpeedBall.Widget.WTextSearchView.GetInstance();
		}

		/// <summary>
		/// Decides whether the ball docks after a drag or hide timeout. Top is first clamped to [0,
		/// screen height - Height] and Left to the right threshold; then the right edge wins, then
		/// the top, then the left. With a 1920 screen, a 120-wide window and a threshold of 1860:
		/// Left 1860 docks right, Left 500 with Top 0 docks top, Left -10 docks left.
		/// </summary>
		private void checkTiePostion()
		{
			Console.WriteLine(string.Format("{0}   >=   {1}", base.Left, SystemParameters.PrimaryScreenWidth - this.Width + OFFSET_RIGHT));
			// The clamps run before the visibility check, so a docked or hidden ball is still
			// pulled back onto the screen.
			if (base.Top > SystemParameters.PrimaryScreenHeight - this.Height)
			{
				base.Top = SystemParameters.PrimaryScreenHeight - this.Height;
			}
			if (base.Top < 0.0)
			{
				base.Top = 0.0;
			}
			// Two units of slack: a Left up to 1862 passes here and is handled by the right-edge
			// test below.
			if (base.Left > SystemParameters.PrimaryScreenWidth - this.Width + OFFSET_RIGHT + 2.0)
			{
				base.Left = SystemParameters.PrimaryScreenWidth - this.Width + OFFSET_RIGHT;
			}
			// With BallRoot not visible, as SwitchView leaves it in the docked modes, no dock
			// decision is made.
			if (this.BallRoot.Visibility != Visibility.Visible)
			{
				return;
			}
			// The 0.4 tolerance catches positions that land a fraction off the threshold after
			// scaling.
			if (base.Left > SystemParameters.PrimaryScreenWidth - this.Width + OFFSET_RIGHT || Math.Abs(base.Left - (SystemParameters.PrimaryScreenWidth - this.Width + OFFSET_RIGHT)) < 0.4)
			{
				if (appContext.IsBallTieMode && !this.isPined)
				{
					this.Animat_RightTie();
					return;
				}
				base.Left = SystemParameters.PrimaryScreenWidth - this.Width + OFFSET_RIGHT;
				return;
			}
			else
			{
				// Left at least 0.4 from the left edge: only the top dock is possible, and after
				// the clamp above Top is never negative, so this means Top below 0.4.
				if (base.Left >= this.FLAG_RANGE_LEFT && Math.Abs(base.Left - this.FLAG_RANGE_LEFT) >= 0.4)
				{
					if ((base.Top <= 0.0 || Math.Abs(base.Top) < 0.4) && appContext.IsBallTieMode && !this.isPined)
					{
						this.Animat_TopTie();
					}
				}
				else
				{
					// Left below 0 or within 0.4 of it: dock left in tie mode, otherwise snap to
					// 0.
					if (appContext.IsBallTieMode && !this.isPined)
					{
						this.Animat_LeftTie();
						return;
					}
					base.Left = this.FLAG_RANGE_LEFT;
				}
				return;
			}
		}

		/// <summary>
		/// The mode switch comes first so the left grid is visible and BallRoot collapsed before
		/// the storyboard starts; Completed clears IsAnimating.
		/// </summary>
		private void Animat_LeftTie()
		{
			this.Animat_PopShr();
			// SwitchView also stores Tie_Left in AppContext, which the saved location and
			// TryRecoverTiePosition depend on.
			this.SwitchView(EmBallMode.Tie_Left);
			base.Left = 0.0;
			this.IsAnimating = true;
			this.CancelSearchShow();
			this.sbLeftTie.Begin();
		}

		/// <summary>
		/// The window is pulled in to screen width - Width, without the overhang, before the right
		/// dock storyboard plays.
		/// </summary>
		private void Animat_RightTie()
		{
			this.Animat_PopShr();
			this.SwitchView(EmBallMode.Tie_Rigth);
			base.Left = SystemParameters.PrimaryScreenWidth - this.Width;
			this.IsAnimating = true;
			this.CancelSearchShow();
			this.sbRightTie.Begin();
		}

		/// <summary>
		/// The recover starts from the overhang position; the pop buttons are not shrunk here
		/// because docking already shrank them.
		/// </summary>
		private void Animat_RightRecover()
		{
			this.SwitchView(EmBallMode.Normal);
			base.Left = SystemParameters.PrimaryScreenWidth - this.Width + OFFSET_RIGHT;
			this.IsAnimating = true;
			this.CancelSearchShow();
			this.sbRightRecover.Begin();
		}

		/// <summary>
		/// Top is set to 0 before the top dock storyboard; the recover later starts from
		/// FLAG_RANGE_TOP.
		/// </summary>
		private void Animat_TopTie()
		{
			this.Animat_PopShr();
			this.SwitchView(EmBallMode.Tie_Top);
			base.Top = 0.0;
			this.IsAnimating = true;
			this.CancelSearchShow();
			this.sbTieTop.Begin();
		}

		/// <summary>
		/// Queues the wave start on the dispatcher; the UI method ignores it while a clean is
		/// running.
		/// </summary>
		private void Animat_WaveBegin()
		{
			base.Dispatcher.BeginInvoke(new Action(this.UI_Animat_WaveBegin));
		}

		public EmBallMode GetCurrentMode()
		{
			return this.current_Mode;
		}

		/// <summary>
		/// LVA_Listen makes AnimatWave visible; a clean in progress takes priority over the wave.
		/// </summary>
		private void UI_Animat_WaveBegin()
		{
			if (this.current_Mode == EmBallMode.Accelerating)
			{
				return;
			}
			this.SwitchView(EmBallMode.LVA_Listen);
			this.sbWaveAnimat.Begin();
		}

		private void Animat_WaveStop()
		{
			base.Dispatcher.BeginInvoke(new Action(this.UI_Animat_WaveStop));
		}

		/// <summary>
		/// Returning to Normal collapses AnimatWave before the loop is stopped.
		/// </summary>
		private void UI_Animat_WaveStop()
		{
			this.SwitchView(EmBallMode.Normal);
			this.sbWaveAnimat.Stop();
		}

		/// <summary>
		/// Fades a tip window in (0 to 1 over 0.35 s) or out (1 to 0 over 0.3 s), closing it at the
		/// end of a fade-out.
		/// </summary>
		private void DoWtipsAnimation(SpeedBall.Widget.WTips wtips, bool isShow)
		{
			LogHelper.Info($"jdoe DoWtipsAnimation  isShow = {isShow}");
			Storyboard storyboard = new Storyboard();
			// The ternaries pick both the direction and the duration from isShow.
			DoubleAnimation doubleAnimation = new DoubleAnimation(isShow ? 0 : 1, isShow ? 1 : 0, new Duration(TimeSpan.FromSeconds(isShow ? 0.35 : 0.3)));
			Storyboard.SetTarget(doubleAnimation, wtips);
			// With FillBehavior.Stop the animated opacity is dropped at the end and the window's
			// own opacity applies again.
			doubleAnimation.FillBehavior = FillBehavior.Stop;
			Storyboard.SetTargetProperty(doubleAnimation, new PropertyPath(UIElement.OpacityProperty));
			storyboard.Children.Add(doubleAnimation);
			if (!isShow)
			{
				// The lambda captures the parameter, so it closes the window that was faded even
				// if the wtips field has been replaced by then.
				doubleAnimation.Completed += delegate (object s, EventArgs ee)
				{
					wtips.Close();
				};
			}
			storyboard.Begin();
		}

		/// <summary>
		/// Shows the tip suggesting a deeper clean, placed at the ball's Top and Left, with the
		/// freed size from the last clean.
		/// </summary>
		public void Animat_DeepTipShow()
		{
			LogHelper.Info($"jdoe show  wtips ");
			this.Opacity = 1;
			// Stopping the hide timer keeps the ball from docking away while the tip is up.
			hidetimer?.Stop();
			wtips?.Close();
			wtips = null;
			// Any earlier tip was closed above, so only one is open at a time.
			wtips = new WTips(Top, Left);
			// The two text parts rejoined, for example "512" and "MB" become "512MB".
			wtips.UpdateText(flashM_0.Text + flashM_1.Text);
			DoWtipsAnimation(wtips, true);
			wtips.Show();
		}

		/// <summary>
		/// Expects wtips to have been created by Animat_DeepTipShow; it fades and closes that tip,
		/// then brings the ball to the front as topmost.
		/// </summary>
		public void Animat_DeepTipHide()
		{
			this.Opacity = 1;
			DoWtipsAnimation(wtips, false);
			base.Topmost = true;
			base.Show();
		}

		private void button1_Click(object sender, RoutedEventArgs e)
		{
			base.Close();
		}

		/// <summary>
		/// Starts a window drag on left-button movement. DragMove returns only after the button is
		/// released, so the button check that follows sees the released state and ends the drag
		/// right there unless an animation is running.
		/// </summary>
		private void root_MouseMove(object sender, MouseEventArgs e)
		{
			if (e.LeftButton == MouseButtonState.Pressed)
			{
				// No dragging while docked or accelerating; Draging itself is allowed because the
				// event fires again during a drag.
				if (this.current_Mode != EmBallMode.Normal && this.current_Mode != EmBallMode.LVA_Listen && this.current_Mode != EmBallMode.Draging)
				{
					return;
				}
				// SwitchView(Draging) clears the dock grid animations and disables the grids so
				// Window_LocationChanged can draw the edge previews during the move.
				this.SwitchView(EmBallMode.Draging);
				this.CancelSearchShow();
				base.DragMove();
				// When an animation is running, root_MouseLeftButtonUp ends the drag later,
				// because the mode is still Draging.
				if (e.LeftButton != MouseButtonState.Pressed && !this.IsAnimating)
				{
					this.dragmoveEnd();
				}
				// Recorded after every drag so the hover report is held back for a second.
				time_drag_last = DateTime.Now;
			}
		}

		/// <summary>
		/// Stops any pending search view show without forcing it (argument false).
		/// </summary>
		private void CancelSearchShow()
		{
			GetTextSearchView()?.CancelShow(false);
		}

		/// <summary>
		/// new Action(this.Animat_PopExt) compares equal to the delegate scheduled in
		/// gridBall_MouseEnter, since Delegate equality uses method and target; the clean then
		/// starts.
		/// </summary>
		private void btnMain_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			DelayWorker.CancelInvoke(new Action(this.Animat_PopExt));
			this.Action_Clear();
		}

		/// <summary>
		/// A press first restores the plain ball face if an overlay message is showing.
		/// </summary>
		private void gridBall_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			if (this.current_MsgInfo != EmMsgInfo.Normal)
			{
				this.SwitchCurrentMsgInfo(EmMsgInfo.Normal);
			}
			Console.WriteLine("{0:ssfff}  _MouseLeftButtonDown " + e.ClickCount.ToString(), DateTime.Now);
			// A new press cancels any pending single-click timer; the second press of a double
			// click sets the count to two, a first press to one.
			this.dbClickTimer.Stop();
			this.dbClickTimer.Tag = (e.ClickCount >= 2) ? 2 : 1;
			if (e.ClickCount == 3)
			{
				Console.WriteLine("**{0:ssfff}  _MouseLeftButtonDown " + e.ClickCount.ToString(), DateTime.Now);
			}
			GetTextSearchView()?.CancelShow(false);
		}

		/// <summary>
		/// Double click is handled on the second release; a first release starts the 200 ms wait
		/// instead.
		/// </summary>
		private void gridBall_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			Console.WriteLine("up time {0:ssfff} >>{1:ssfff}", DateTime.Now, this.dbClick_LastTime);
			this.dbClickTimer.Stop();
			// Tag 2 was set by the second press; the double-click path runs at once and the event
			// is marked handled.
			if ((int)this.dbClickTimer.Tag == 2)
			{
				this.MouseDBClick(this.dbClickTimer, null);
				e.Handled = true;
				return;
			}
			this.dbClick_LastTime = DateTime.Now;
			this.dbClickTimer.Start();
		}

		/// <summary>
		/// Called both as the timer tick (single click after 200 ms) and directly on a double
		/// click; Tag tells the two apart and is reset to 0 after reading.
		/// </summary>
		private void MouseDBClick(object sender, EventArgs e)
		{
			this.dbClickTimer.Stop();
			// Convert.ToInt32 reads the boxed int in Tag, which this class sets to 0, 1 or 2.
			bool isDoubleClick = Convert.ToInt32(this.dbClickTimer.Tag) == 2;
			this.dbClickTimer.Tag = 0;
			if (isDoubleClick)
			{
				Console.WriteLine("MouseDBClick==2 {0:ssfff}", DateTime.Now);
				// A double click aborts any clean animation in progress and opens the deep clean
				// after the view is restored.
				this.sbAccTrun.Stop();
				// A stopped storyboard raises no Completed, so the counters and the animation
				// layer are restored here.
				WraperData.GetInstance().TimerStart();
				this.AnimatAcce_new.Visibility = Visibility.Collapsed;
				this.SwitchView(EmBallMode.Normal);
				// Queued so the command runs after the mouse event has finished.
				base.Dispatcher.BeginInvoke(new Action(this.Action_PopProcess), DispatcherPriority.Normal);
				return;
			}
			// Single click: a clean starts if the ball is in Normal mode.
			Console.WriteLine("MouseDBClick==1 {0:ssfff}", DateTime.Now);
			this.Action_Clear();
		}

		/// <summary>
		/// Entering the window cancels the pending hide and restores full opacity.
		/// </summary>
		private void Window_MouseEnter(object sender, MouseEventArgs e)
		{
			LogHelper.Debug("鼠标 进入小球主窗体");
			this.hidetimer?.Stop();
			this.Opacity = 1.0;
		}

		/// <summary>
		/// Hovering the ball centre reports a hover and, in Normal mode, schedules the search view
		/// after BALL_HOVER_SEARCHVIEW.
		/// </summary>
		private void gridBall_MouseEnter(object sender, MouseEventArgs e)
		{
			if (this.current_Mode != EmBallMode.Normal && this.current_Mode != EmBallMode.LVA_Listen)
			{
				return;
			}
			// A drag time older than one second is cleared, so a pointer that stays on the ball
			// after a drag is reported on its next enter. Example: a drag ending at 10.0 s and an
			// enter at 10.5 s is not reported; an enter at 11.2 s is.
			if (time_drag_last != DateTime.MinValue && DateTime.Now > time_drag_last.AddSeconds(1.0))
			{
				time_drag_last = DateTime.MinValue;
			}
			if (time_drag_last == DateTime.MinValue)
			{
				BigDataMethod.hoverEvent(BigDataEvritraWelcomePageEvent.内存占比Hover, null, null, null, null, null, null);
			}
			LogHelper.Debug("鼠标 进入中心区域grid");
			// In LVA_Listen the hover is reported but the search view is not scheduled.
			if (this.current_Mode == EmBallMode.Normal)
			{
				DelayWorker.DelayInvoke(ConfigFacade.BALL_HOVER_SEARCHVIEW, new Action(this.Animat_PopExt));
			}
			hidetimer?.Stop();
		}

		/// <summary>
		/// Shows the search view's mentor once: in ball pattern, with search enabled, when
		/// Mentors2HasShow is false; the show waits 2345 ms.
		/// </summary>
		private bool TryShowMentorWindow()
		{
			if (appContext.IsBallShowSearch && appContext.UIPattern == EmUIPattern.Ball && !EvritraBusiness.Mentors2HasShow())
			{
				GetTextSearchView().IsTryShowMentor = true;
				GetTextSearchView()?.DelayShow(2345);
				return true;
			}
			return false;
		}

		private void TryShowOfficeReminder()
		{
		}

		/// <summary>
		/// Runs on every window move, in tie mode only. During a drag it shows a preview grid on
		/// the edge the ball would dock to and dims the ball to half opacity.
		/// </summary>
		private void Window_LocationChanged(object sender, EventArgs e)
		{
			if (!AppContext.GetInstance().IsBallTieMode)
			{
				return;
			}
			this.BallRoot.Opacity = 1;
			// In Normal the previews are hidden; a docked mode, neither Normal nor Draging, leaves
			// the grids as they are.
			if (AppContext.GetInstance().BollMode == EmBallMode.Normal)
			{
				this.GridTieTop.Visibility = Visibility.Collapsed;
				GridTie.Visibility = Visibility.Collapsed;
				GridTieLeft.Visibility = Visibility.Collapsed;
				return;
			}
			if (AppContext.GetInstance().BollMode == EmBallMode.Draging)
			{
				// Past the right threshold the right grid is shifted so that it lines up with
				// screen width - Width: Left 1870 with screen 1920 and Width 120 gives X = -70.
				if (base.Left >= SystemParameters.PrimaryScreenWidth - this.Width + OFFSET_RIGHT)
				{
					this.BallRoot.Opacity = 0.5;
					GridTie.Visibility = Visibility.Visible;
					this.GridTieLeft.Visibility = Visibility.Collapsed;
					this.GridTieTop.Visibility = Visibility.Collapsed;
					((GridTie.RenderTransform as TransformGroup).Children[3] as TranslateTransform).X = SystemParameters.PrimaryScreenWidth - this.Width - base.Left;
					return;
				}
				// Left of the screen the left grid is shifted by -Left to stay at screen x 0: Left
				// -25 gives X 25.
				if (base.Left < this.FLAG_RANGE_LEFT)
				{
					this.BallRoot.Opacity = 0.5;
					GridTieLeft.Visibility = Visibility.Visible;
					this.GridTie.Visibility = Visibility.Collapsed;
					this.GridTieTop.Visibility = Visibility.Collapsed;
					((GridTieLeft.RenderTransform as TransformGroup).Children[3] as TranslateTransform).X = 0.0 - base.Left;
					return;
				}
				// Above FLAG_RANGE_TOP the top grid is shifted by -Top; this grid's
				// RenderTransform is a bare TranslateTransform, unlike the other two.
				if (base.Top <= this.FLAG_RANGE_TOP)
				{
					this.BallRoot.Opacity = 0.5;
					this.GridTieTop.Visibility = Visibility.Visible;
					this.GridTie.Visibility = Visibility.Collapsed;
					this.GridTieLeft.Visibility = Visibility.Collapsed;
					(this.GridTieTop.RenderTransform as TranslateTransform).Y = 0.0 - base.Top;
					return;
				}
				// Back inside all limits, the previews go away and the ball is fully opaque again.
				this.GridTieTop.Visibility = Visibility.Collapsed;
				this.GridTie.Visibility = Visibility.Collapsed;
				this.GridTieLeft.Visibility = Visibility.Collapsed;
				this.BallRoot.Opacity = 1.0;
			}
		}

		/// <summary>
		/// The mouse leaving the window starts the hide countdown, except during a drag or while a
		/// dock storyboard is running.
		/// </summary>
		private void Window_MouseLeave(object sender, MouseEventArgs e)
		{
			LogHelper.Debug("鼠标 离开小球窗体");
			if (this.current_Mode == EmBallMode.Draging)
			{
				return;
			}
			if (this.IsAnimating)
			{
				return;
			}
			DelayWorker.CancelInvoke(new Action(this.Animat_PopExt));
			WTextSearchView.GetInstance().OnCusMouseLeave("ball");
			// Restarting rather than resuming: the dock check happens a full interval after the
			// last leave.
			this.hidetimer.Start();
		}

		/// <summary>
		/// Right click force-cancels the search view (argument true) and opens the right menu, but
		/// not while a clean is running.
		/// </summary>
		private void Ball_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
		{
			if (SpeedBall.Widget.WTextSearchView.GetInstance() != null)
			{
				LogHelper.Debug("菜单-强制取消展开 抢其焦点" + SpeedBall.Widget.WTextSearchView.GetInstance().CurrentState.ToString());
				SpeedBall.Widget.WTextSearchView.GetInstance().CancelShow(true);
			}
			else
			{
				LogHelper.Debug("菜单- no wtextsearch found");
			}
			if (this.current_Mode != EmBallMode.Accelerating)
			{
				WndHelper.ShowWindow<SpeedBall.Widget.WRightMenuOptimiz>();
			}
		}

		/// <summary>
		/// Hovering the right edge grid brings the ball back; the IsAnimating check keeps a hover
		/// during the dock storyboard from starting the recover on top of it.
		/// </summary>
		private void GridTie_MouseEnter(object sender, MouseEventArgs e)
		{
			if (!this.IsAnimating)
			{
				this.Animat_RightRecover();
			}
		}

		private void updateMode(EmBallMode mode)
		{
		}

		private void GridTieLeft_MouseEnter(object sender, MouseEventArgs e)
		{
			if (!this.IsAnimating)
			{
				this.Animat_LeftRecover();
			}
		}

		/// <summary>
		/// Unlike the right and top recovers, Left is not set here; the storyboard takes the ball
		/// off the left edge from where it is.
		/// </summary>
		private void Animat_LeftRecover()
		{
			this.SwitchView(EmBallMode.Normal);
			this.IsAnimating = true;
			this.CancelSearchShow();
			this.sbLeftRecover.Begin();
		}

		/// <summary>
		/// Cycles the skins Normal, DrariBex, Rescuer and back to Normal by toggling element
		/// visibility directly; Cloud is not part of the cycle, so when it is current nothing
		/// changes.
		/// </summary>
		private void button2_Click(object sender, RoutedEventArgs e)
		{
			if (this.current_skin == EmSkin.Normal)
			{
				this.current_skin = EmSkin.DrariBex;
				this.BallDefault.Visibility = Visibility.Collapsed;
				this.BallDraribex.Visibility = Visibility.Visible;
				this.BallRescuer.Visibility = Visibility.Collapsed;
				return;
			}
			if (this.current_skin == EmSkin.DrariBex)
			{
				this.current_skin = EmSkin.Rescuer;
				this.BallDefault.Visibility = Visibility.Collapsed;
				this.BallDraribex.Visibility = Visibility.Collapsed;
				this.BallRescuer.Visibility = Visibility.Visible;
				return;
			}
			if (this.current_skin == EmSkin.Rescuer)
			{
				this.current_skin = EmSkin.Normal;
				this.BallDefault.Visibility = Visibility.Visible;
				this.BallDraribex.Visibility = Visibility.Collapsed;
				this.BallRescuer.Visibility = Visibility.Collapsed;
			}
		}

		/// <summary>
		/// Calls to this method take effect only when the DEBUG symbol is defined.
		/// </summary>
		[Conditional("DEBUG")]
		private void DebugWriteState(string info)
		{
			string text = string.Format("{0} {1} state :{2} isAn:{3} {4}", DateTime.Now.ToString("ssfff"), info, this.current_Mode, this.IsAnimating, Thread.CurrentThread.ManagedThreadId);
			Console.WriteLine(text);
			LogHelper.Debug(text);
		}

		/// <summary>
		/// A pop button click shrinks the fan, queues the item's command on the dispatcher and
		/// reports a click event for the four known categories; a button without ItemInfo only
		/// shrinks the fan.
		/// </summary>
		private void btnPop_Click(object sender, RoutedEventArgs e)
		{
			this.Animat_PopShr();
			ItemInfo itemInfo = (sender as Button).Tag as ItemInfo;
			if (itemInfo != null)
			{
				// Queued, so RunCommand runs after the click handler returns.
				base.Dispatcher.BeginInvoke(new Action<string, string>(EvritraBusiness.RunCommand), itemInfo.Command, itemInfo.Param);
			}
			else
			{
				return;
			}
			if (itemInfo.Category == "p_lva")
			{
				BigDataMethod.clickEvent(BigDataEvritraWelcomePageEvent.语音设置, null, null, null, null, null, null);
				return;
			}
			if (itemInfo.Category == "p_gamecenter")
			{
				BigDataMethod.clickEvent(BigDataEvritraWelcomePageEvent.游戏中心, null, null, null, null, null, null);
				return;
			}
			if (itemInfo.Category == "p_video")
			{
				BigDataMethod.clickEvent(BigDataEvritraWelcomePageEvent.联想视频, null, null, null, null, null, null);
				return;
			}
			if (itemInfo.Category == "p_gamesetting")
			{
				BigDataMethod.clickEvent(BigDataEvritraWelcomePageEvent.游戏设置, null, null, null, null, null, null);
			}
		}

		/// <summary>
		/// Reports a hover per category at most once for a run of enters less than a second apart.
		/// Enters at 0, 0.8 and 1.5 s on the same button report once: the second refreshes the time
		/// to 0.8 s, and the third is only 0.7 s later.
		/// </summary>
		private void btnPop_MouseEnter(object sender, MouseEventArgs e)
		{
			Button button = sender as Button;
			ItemInfo itemInfo = button.Tag as ItemInfo;
			if (itemInfo == null)
			{
				return;
			}
			// A different category always reports right away.
			if ((DateTime.Now - this.time_hover_last_tick).TotalSeconds < 1.0 && this.time_hover_last_tag == itemInfo.Category)
			{
				this.time_hover_last_tick = DateTime.Now;
				return;
			}
			Console.WriteLine("enter " + itemInfo.Category + " " + button.Tag.GetHashCode().ToString());
			if (itemInfo.Category == "p_lva")
			{
				BigDataMethod.hoverEvent(BigDataEvritraWelcomePageEvent.语音设置_Hover, null, null, null, null, null, null);
			}
			else if (itemInfo.Category == "p_gamecenter")
			{
				BigDataMethod.hoverEvent(BigDataEvritraWelcomePageEvent.游戏中心_Hover, null, null, null, null, null, null);
			}
			else if (itemInfo.Category == "p_video")
			{
				BigDataMethod.hoverEvent(BigDataEvritraWelcomePageEvent.联想视频_Hover, null, null, null, null, null, null);
			}
			else if (itemInfo.Category == "p_gamesetting")
			{
				BigDataMethod.hoverEvent(BigDataEvritraWelcomePageEvent.游戏设置Hover, null, null, null, null, null, null);
			}
			// Stored only after a report; a suppressed enter refreshes the time alone.
			this.time_hover_last_tag = itemInfo.Category;
			this.time_hover_last_tick = DateTime.Now;
		}

		/// <summary>
		/// Opens the deep clean through the command runner, with an empty parameter.
		/// </summary>
		private void Action_PopProcess()
		{
			EvritraBusiness.RunCommand("cmd_deep", string.Empty);
		}

		/// <summary>
		/// Starts a clean only from Normal; once OnCleanStart has switched to Accelerating, further
		/// clicks are ignored until the animation ends.
		/// </summary>
		private void Action_Clear()
		{
			if (this.current_Mode != EmBallMode.Normal)
			{
				return;
			}
			this.AccClearWorker.StartClear(EmAccelerater.MainBall);
			// Five seconds later the memory ratio is read again to decide whether the deep clean
			// tip is shown.
			DelayWorker.DelayInvoke(5000, new Action(this.CheckMemoryStillMore));
		}

		/// <summary>
		/// Switches to Accelerating first, so the ShowSkin it calls shows the default ball, then
		/// starts the 5.16 s clean animation.
		/// </summary>
		private void AccClearWorker_OnCleanStart(EmAccelerater obj)
		{
			this.SwitchView(EmBallMode.Accelerating);
			this.AnimatAcce_new.Visibility = Visibility.Visible;
			// The data timer is stopped so the memory figure does not change during the animation;
			// SbAccTrun_Completed restarts it.
			WraperData.GetInstance().TimerStop();
			// Emptied until OnCleanComplate fills in the freed size.
			this.flashM_0.Text = "";
			this.flashM_1.Text = "";
			this.sbAccTrun.Begin();
			this.sbShrPop.Begin();
		}

		/// <summary>
		/// One shared one-shot timer that runs a single pending Action. A call while idle schedules
		/// p; a call with the same p restarts the wait; a call with a different p replaces the
		/// pending one. RunTimer(300, A) and again 100 ms later runs A once, 300 ms after the
		/// second call.
		/// </summary>
		private void RunTimer(int msecond, Action p)
		{
			if (this.timerTask == null)
			{
				this.timerTask = new DispatcherTimer();
				this.timerTask.Tick += new EventHandler(this.TimerTask_Tick);
			}
			if (!this.timerTask.IsEnabled)
			{
				this.timerTask.Interval = TimeSpan.FromMilliseconds(msecond);
				this.timerTask.Tag = p;
				this.timerTask.Start();
				return;
			}
			// Delegate equality: a new delegate to the same method and target counts as the same
			// action.
			if ((this.timerTask.Tag as Action) == p)
			{
				this.timerTask.Stop();
				this.timerTask.Interval = TimeSpan.FromMilliseconds(msecond);
				this.timerTask.Start();
				return;
			}
			this.timerTask.Stop();
			this.timerTask.Interval = TimeSpan.FromMilliseconds(msecond);
			this.timerTask.Tag = p;
			this.timerTask.Start();
		}

		/// <summary>
		/// After a clean, shows the deep tip if memory is still at or above display_percent; with a
		/// threshold of 80, a ratio of 85 shows it and 79 does not.
		/// </summary>
		private void CheckMemoryStillMore()
		{
			int display_percent = ConfigFacade.GetInstance().display_percent;
			WraperData.GetInstance().MemoryRatio = APIWraper.GetMemoryRatio();
			LogHelper.Info($"jdoe CheckMemoryStillMore  threshold = {display_percent} ， MemoryRatio = {WraperData.GetInstance().MemoryRatio}");
			if (WraperData.GetInstance().MemoryRatio >= display_percent)
			{
				this.Animat_DeepTipShow();
			}
		}

		/// <summary>
		/// Stops the timer before running the action, so each scheduling runs once.
		/// </summary>
		private void TimerTask_Tick(object sender, EventArgs e)
		{
			DispatcherTimer dispatcherTimer = (DispatcherTimer)sender;
			dispatcherTimer.Stop();
			Action action = dispatcherTimer.Tag as Action;
			if (action != null)
			{
				action();
			}
		}

		/// <summary>
		/// Central mode switch: the new mode goes into both current_Mode and AppContext before the
		/// per-mode changes, so ShowSkin called from here already sees it. A repeated mode returns
		/// early, and any exception is logged, not thrown, which leaves the mode updated even if a
		/// step failed.
		/// </summary>
		private void SwitchView(EmBallMode mode)
		{
			try
			{
				if (this.current_Mode == mode)
				{
					return;
				}
				this.current_Mode = mode;
				AppContext.GetInstance().BollMode = mode;
				switch (mode)
				{
				// Normal hides and re-enables the three edge grids that the Draging case disabled,
				// reapplies the skin and hides the wave.
				case EmBallMode.Normal:
				{
					this.GridTieTop.Visibility = Visibility.Collapsed;
					this.GridTie.Visibility = Visibility.Collapsed;
					this.GridTieLeft.Visibility = Visibility.Collapsed;
					this.GridTieTop.IsEnabled = true;
					this.GridTie.IsEnabled = true;
					this.GridTieLeft.IsEnabled = true;
					this.ShowSkin(this.current_skin);
					this.AnimatWave.Visibility = Visibility.Collapsed;
					break;
				}
				// ShowSkin in Accelerating mode shows the default ball whatever the skin.
				case EmBallMode.Accelerating:
				{
					this.ShowSkin(this.current_skin);
					break;
				}
				// Each docked mode shows its own edge grid and collapses BallRoot and the rocket.
				case EmBallMode.Tie_Left:
				{
					this.GridTieLeft.Visibility = Visibility.Visible;
					this.BallRoot.Visibility = Visibility.Collapsed;
					this.AnimatAcceRocket.Visibility = Visibility.Collapsed;
					break;
				}
				case EmBallMode.Tie_Rigth:
				{
					this.GridTie.Visibility = Visibility.Visible;
					this.BallRoot.Visibility = Visibility.Collapsed;
					this.AnimatAcceRocket.Visibility = Visibility.Collapsed;
					break;
				}
				case EmBallMode.Tie_Top:
				{
					this.GridTieTop.Visibility = Visibility.Visible;
					this.BallRoot.Visibility = Visibility.Collapsed;
					this.AnimatAcceRocket.Visibility = Visibility.Collapsed;
					break;
				}
				case EmBallMode.LVA_Listen:
					this.AnimatWave.Visibility = Visibility.Visible;
					break;
				// Draging removes the running animations on BallRoot opacity and on the grids'
				// visibility and translation by passing null to BeginAnimation, so the values
				// Window_LocationChanged sets take effect.
				case EmBallMode.Draging:
				{
					this.BallRoot.BeginAnimation(UIElement.OpacityProperty, null);
					this.GridTieTop.BeginAnimation(UIElement.VisibilityProperty, null);
					this.GridTieTop.RenderTransform.BeginAnimation(TranslateTransform.YProperty, null);
					this.GridTieLeft.BeginAnimation(UIElement.VisibilityProperty, null);
					(this.GridTieLeft.RenderTransform as TransformGroup).Children[3].BeginAnimation(TranslateTransform.XProperty, null);
					this.GridTie.BeginAnimation(UIElement.VisibilityProperty, null);
					(this.GridTie.RenderTransform as TransformGroup).Children[3].BeginAnimation(TranslateTransform.XProperty, null);
					// Disabled grids cannot receive the MouseEnter that would start a recover
					// while the ball is dragged over them.
					this.GridTieTop.IsEnabled = false;
					this.GridTie.IsEnabled = false;
					this.GridTieLeft.IsEnabled = false;
					this.AnimatWave.Visibility = Visibility.Collapsed;
					// Dragging also folds the pop buttons and hides the search view.
					this.sbShrPop.Begin();
					this.searchView?.CancelShow(true);
					if (searchView != null)
					{
						this.searchView.DelayHide(10);
					}
					break;
				}
				}
			}
			catch (Exception ex)
			{
				LogHelper.WriteLog(ex.Message + ex.StackTrace);
			}
		}

		/// <summary>
		/// Skin change notification, received through the SkinManager registration in
		/// Window_Loaded.
		/// </summary>
		public void OnSkinChanged(EmSkin skin)
		{
			this.current_skin = skin;
			ShowSkin(skin);
		}

		private void ShowSkin(EmSkin skin)
		{
			ShowSkin(skin, true);
		}

		/// <summary>
		/// Hides all four ball faces, then shows one: the default face while accelerating,
		/// otherwise the face for skin; an unlisted skin leaves none visible. The rocket layer
		/// follows innert_state, and the background colour follows the skin.
		/// </summary>
		private void ShowSkin(EmSkin skin, bool ChangeStyle)
		{
			Color color = this.current_bg_color;
			this.BallDefault.Visibility = Visibility.Collapsed;
			this.BallDraribex.Visibility = Visibility.Collapsed;
			this.BallRescuer.Visibility = Visibility.Collapsed;
			this.BallCloud.Visibility = Visibility.Collapsed;
			if (this.innert_state == EmInnerState.TopSpeed)
			{
				this.AnimatAcceRocket.Visibility = Visibility.Visible;
			}
			else
			{
				this.AnimatAcceRocket.Visibility = Visibility.Collapsed;
			}
			if (this.current_Mode == EmBallMode.Accelerating)
			{
				this.BallDefault.Visibility = Visibility.Visible;
			}
			else
			{
				switch (skin)
				{
				case EmSkin.Normal:
					this.BallDefault.Visibility = Visibility.Visible;
					break;
				case EmSkin.DrariBex:
					this.BallDraribex.Visibility = Visibility.Visible;
					break;
				case EmSkin.Rescuer:
					this.BallRescuer.Visibility = Visibility.Visible;
					break;
				case EmSkin.Cloud:
					this.BallCloud.Visibility = Visibility.Visible;
					break;
				}
			}
			switch (skin)
			{
			case EmSkin.Normal:
				this.current_bg_color = System.Windows.Media.Colors.White;
				return;
			case EmSkin.DrariBex:
				this.current_bg_color = System.Windows.Media.Colors.Black;
				return;
			case EmSkin.Rescuer:
				this.current_bg_color = System.Windows.Media.Colors.Black;
				return;
			case EmSkin.Cloud:
				this.current_bg_color = System.Windows.Media.Colors.White;
				break;
			default:
				return;
			}
		}

		private void ClearMemoryCallback(int progress, IntPtr o)
		{
			Console.WriteLine("Clear Memory : " + progress.ToString());
		}

		private void btnShow_Click_1(object sender, RoutedEventArgs e)
		{
			EvritraBusiness.RunGCClean();
		}

		/// <summary>
		/// Hovering the top edge grid brings the ball down, unless a dock storyboard is still
		/// running.
		/// </summary>
		private void GridTieTop_MouseEnter(object sender, MouseEventArgs e)
		{
			if (!this.IsAnimating)
			{
				this.Animat_TopRecover();
			}
		}

		/// <summary>
		/// The window starts 40 units above the screen so the recover storyboard can slide it into
		/// view.
		/// </summary>
		private void Animat_TopRecover()
		{
			base.Top = 0.0 + this.FLAG_RANGE_TOP;
			this.SwitchView(EmBallMode.Normal);
			this.IsAnimating = true;
			this.CancelSearchShow();
			this.sbTopRecover.Begin();
		}

		private void GridTieTop_MouseLeave(object sender, MouseEventArgs e)
		{
		}

		private void Button_Click_2(object sender, RoutedEventArgs e)
		{
			Console.WriteLine("click");
			this.Action_Clear();
		}

		private void Button_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			Console.WriteLine("double click");
		}

		/// <summary>
		/// Every 500 ms in ball pattern, hides the ball while the foreground window covers the
		/// whole desktop window rectangle and shows it again otherwise; desktop shell windows do
		/// not count as covering.
		/// </summary>
		private void CheckFullScreen()
		{
			if (appContext.UIPattern == EmUIPattern.Widget)
			{
				return;
			}
			try
			{
				// Rectangles are in screen coordinates; full screen means the foreground rectangle
				// contains the desktop rectangle on all four sides.
				RECT winrect = default(RECT);
				RECT deskrect = default(RECT);
				WindowsHelper.GetWindowRect(WindowsHelper.GetDesktopWindow(), out deskrect);
				IntPtr foregroundWindow = WindowsHelper.GetForegroundWindow();
				WindowsHelper.GetWindowRect(foregroundWindow, out winrect);
				bool isdeepfull = winrect.Top <= deskrect.Top && winrect.Left <= deskrect.Left && winrect.Right >= deskrect.Right && winrect.Bottom >= deskrect.Bottom;
				// A visible ball only needs work when a full-screen window appears, and a hidden
				// ball only when full screen ends; the periodic clean is counted on visible ticks
				// only.
				if (base.Visibility == Visibility.Visible)
				{
					if (this.n_gc_clear++ > 60)
					{
						this.n_gc_clear = 0;
						base.Dispatcher.BeginInvoke(new Action(EvritraBusiness.RunGCClean), DispatcherPriority.Background);
					}
					if (!isdeepfull)
					{
						return;
					}
				}
				else
				{
					if (isdeepfull)
					{
						return;
					}
				}
				// Title and class name are read into 1024-character buffers.
				StringBuilder titleBuilder = new StringBuilder(1024);
				StringBuilder classBuilder = new StringBuilder(1024);
				WindowsHelper.GetWindowText(foregroundWindow, titleBuilder, 1024);
				WindowsHelper.GetClassName(foregroundWindow, classBuilder, 1024);
				string title = titleBuilder.ToString();
				string className = classBuilder.ToString();
				bool isdesktop = false;
				// An empty-titled WorkerW or a Progman window titled "Program Manager" is the
				// shell's desktop; those, or a window titled "LVA", keep the ball visible.
				if ((title == "" && className == "WorkerW") || (title == "Program Manager" && className == "Progman") || title == "LVA")
				{
					isdesktop = true;
				}
				// Applied through the dispatcher at Normal priority. Example: a game covering the
				// 1920×1080 desktop hides the ball, and on the next tick after another window
				// becomes foreground it is visible again.
				base.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(delegate ()
				{
					if (winrect.Top <= deskrect.Top && winrect.Left <= deskrect.Left && winrect.Right >= deskrect.Right && winrect.Bottom >= deskrect.Bottom && !isdesktop)
					{
						this.Visibility = Visibility.Hidden;
					}
					else
					{
						this.Visibility = Visibility.Visible;
					}
				}));
			}
			catch (Exception ex)
			{
				LogHelper.WriteLog(ex.Message);
			}
		}

		/// <summary>
		/// Static entry for the same clean the full-screen poll triggers.
		/// </summary>
		public static void GlobeCleanup()
		{
			EvritraBusiness.RunGCClean();
		}

		private void Hyperlink_Click(object sender, RoutedEventArgs e)
		{
			this.Animat_DeepTipHide();
		}

		/// <summary>
		/// Starts a process for the link's absolute URI, marks the navigation handled so the window
		/// does not navigate, and hides the deep tip.
		/// </summary>
		private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
		{
			Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
			e.Handled = true;
			this.Animat_DeepTipHide();
		}

		/// <summary>
		/// Clicking the tip text opens the deep clean and reports the click.
		/// </summary>
		private void TextBlock_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			EvritraBusiness.RunCommand("cmd_deep", string.Empty);
			BigDataMethod.clickEvent(BigDataEvritraWelcomePageEvent.深度加速tips点击深度加速, null, null, null, null, null, null);
		}

		/// <summary>
		/// Ends a drag that root_MouseMove did not end itself, for example because an animation was
		/// running.
		/// </summary>
		private void root_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			if (this.current_Mode == EmBallMode.Draging)
			{
				this.dragmoveEnd();
			}
		}

		/// <summary>
		/// Normal first, then the dock check, which may switch straight to a docked mode, then the
		/// position is saved.
		/// </summary>
		private void dragmoveEnd()
		{
			this.SwitchView(EmBallMode.Normal);
			LogHelper.Debug("dragmoveEnd");
			this.checkTiePostion();
			// If a dock starts, the storyboard's Completed handler saves the final position again.
			EvritraBusiness.SaveLocation();
		}

		private void Window_KeyDown(object sender, KeyEventArgs e)
		{
		}

		/// <summary>
		/// Shows or hides the message overlays on the ball face for the current skin. Garbage and
		/// Battery hide the face and both overlays and then show one; Normal and Startup bring the
		/// face back.
		/// </summary>
		private void SwitchCurrentMsgInfo(EmMsgInfo msgInfo)
		{
			switch (msgInfo)
			{
			case EmMsgInfo.Normal:
				// Only the Normal, DrariBex and Cloud skins change here; Rescuer has no message
				// overlays.
				if (this.current_skin == EmSkin.Normal)
				{
					this.defaultball.Visibility = Visibility.Visible;
					this.UCctrs1.Visibility = Visibility.Visible;
					this.tbMemoryUsage2.Visibility = Visibility.Visible;
					this.tbM.Visibility = Visibility.Visible;
					this.defaultball_Battery.Visibility = Visibility.Hidden;
					return;
				}
				if (this.current_skin == EmSkin.DrariBex)
				{
					this.draribexBall.Visibility = Visibility.Visible;
					this.balldraribex_Battery.Visibility = Visibility.Hidden;
					this.balldraribex_Trash.Visibility = Visibility.Hidden;
					return;
				}
				if (this.current_skin == EmSkin.Cloud)
				{
					this.imageBallBG3.Visibility = Visibility.Visible;
					this.ballcloud_Battery.Visibility = Visibility.Hidden;
					this.ballcloud_Trash.Visibility = Visibility.Hidden;
					return;
				}
				break;
			// Each overlay is hidden and then shown again in turn; the last assignment wins, so
			// only the trash overlay ends up visible.
			case EmMsgInfo.Garbage:
				if (this.current_skin == EmSkin.Normal)
				{
					this.defaultball.Visibility = Visibility.Hidden;
					this.UCctrs1.Visibility = Visibility.Hidden;
					this.tbMemoryUsage2.Visibility = Visibility.Hidden;
					this.tbM.Visibility = Visibility.Hidden;
					this.defaultball_Battery.Visibility = Visibility.Hidden;
					this.defaultball_Trash.Visibility = Visibility.Hidden;
					this.defaultball_Trash.Visibility = Visibility.Visible;
					return;
				}
				if (this.current_skin == EmSkin.DrariBex)
				{
					this.draribexBall.Visibility = Visibility.Hidden;
					this.balldraribex_Battery.Visibility = Visibility.Hidden;
					this.balldraribex_Trash.Visibility = Visibility.Hidden;
					this.balldraribex_Trash.Visibility = Visibility.Visible;
					return;
				}
				if (this.current_skin == EmSkin.Cloud)
				{
					this.ballcloud_Battery.Visibility = Visibility.Hidden;
					this.ballcloud_Trash.Visibility = Visibility.Hidden;
					this.ballcloud_Trash.Visibility = Visibility.Visible;
				}
				break;
			// Same pattern as Garbage, ending with only the battery overlay visible.
			case EmMsgInfo.Battery:
				if (this.current_skin == EmSkin.Normal)
				{
					this.defaultball.Visibility = Visibility.Hidden;
					this.UCctrs1.Visibility = Visibility.Hidden;
					this.tbMemoryUsage2.Visibility = Visibility.Hidden;
					this.tbM.Visibility = Visibility.Hidden;
					this.defaultball_Battery.Visibility = Visibility.Hidden;
					this.defaultball_Trash.Visibility = Visibility.Hidden;
					this.defaultball_Battery.Visibility = Visibility.Visible;
					return;
				}
				if (this.current_skin == EmSkin.DrariBex)
				{
					this.draribexBall.Visibility = Visibility.Hidden;
					this.balldraribex_Battery.Visibility = Visibility.Hidden;
					this.balldraribex_Trash.Visibility = Visibility.Hidden;
					this.balldraribex_Battery.Visibility = Visibility.Visible;
					return;
				}
				if (this.current_skin == EmSkin.Cloud)
				{
					this.ballcloud_Battery.Visibility = Visibility.Hidden;
					this.ballcloud_Trash.Visibility = Visibility.Hidden;
					this.ballcloud_Battery.Visibility = Visibility.Visible;
					return;
				}
				break;
			// Startup restores the face exactly as Normal does.
			case EmMsgInfo.Startup:
				if (this.current_skin == EmSkin.Normal)
				{
					this.defaultball.Visibility = Visibility.Visible;
					this.UCctrs1.Visibility = Visibility.Visible;
					this.tbMemoryUsage2.Visibility = Visibility.Visible;
					this.tbM.Visibility = Visibility.Visible;
					this.defaultball_Battery.Visibility = Visibility.Hidden;
					return;
				}
				if (this.current_skin == EmSkin.DrariBex)
				{
					this.draribexBall.Visibility = Visibility.Visible;
					this.balldraribex_Battery.Visibility = Visibility.Hidden;
					this.balldraribex_Trash.Visibility = Visibility.Hidden;
					return;
				}
				if (this.current_skin == EmSkin.Cloud)
				{
					this.imageBallBG3.Visibility = Visibility.Visible;
					this.ballcloud_Battery.Visibility = Visibility.Hidden;
					this.ballcloud_Trash.Visibility = Visibility.Hidden;
					return;
				}
				break;
			default:
				return;
			}
		}

		/// <summary>
		/// Pinning keeps the ball out of automatic docking and brings it off whichever edge it is
		/// docked to right away.
		/// </summary>
		public void SetPinup(EmPinLevel reason)
		{
			LogHelper.WriteLog("setpinup " + reason.ToString());
			this.isPined = true;
			if (AppContext.GetInstance().BollMode == EmBallMode.Tie_Top)
			{
				MainWindow.GetInstance().Animat_TopRecover();
				return;
			}
			if (AppContext.GetInstance().BollMode == EmBallMode.Tie_Left)
			{
				MainWindow.GetInstance().Animat_LeftRecover();
				return;
			}
			if (AppContext.GetInstance().BollMode == EmBallMode.Tie_Rigth)
			{
				MainWindow.GetInstance().Animat_RightRecover();
			}
		}

		/// <summary>
		/// Both handled reasons restart the hide countdown, so the ball may dock again one interval
		/// after being unpinned; other reasons only clear the flag.
		/// </summary>
		public void UnSetPinup(EmPinLevel reason)
		{
			LogHelper.WriteLog("unsetpinup " + reason.ToString());
			this.isPined = false;
			if (reason == EmPinLevel.OtherViewShow)
			{
				this.hidetimer.Stop();
				this.hidetimer.Start();
				return;
			}
			if (reason == EmPinLevel.TextSearchBlock)
			{
				this.hidetimer.Stop();
				this.hidetimer.Start();
			}
		}

		/// <summary>
		/// Signals resetEvent as the window closes.
		/// </summary>
		private void Window_Closing(object sender, CancelEventArgs e)
		{
			resetEvent.Set();
		}

		private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
		}

        /// <summary>
        /// Clicking the left wing passes a fixed argument string to AppContext.CallPCM and reports
        /// click event "S0106".
        /// </summary>
        private void leftwing_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            AppContext.GetInstance().CallPCM("--source=speedball --pcmsourcetab=netmonitor --pcmtabname=home --pcmtabpage=home/index --pcmtabparam=DeviceinfoNet --pcmtabtimer=1");
            BigDataMethod.clickEvent("S0106", null, null, null, null, null, null);
        }

		/// <summary>
		/// Matches the int computed in displaySettingsChanged: 1 when the screen is wider than
		/// tall, 0 otherwise, so a square screen counts as portrait.
		/// </summary>
		private enum ScreenOrientation
		{
			portrait = 0,
			landscape = 1
		}
    }
}
