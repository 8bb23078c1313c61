/*
 * Runs a singleton search panel that stays tied to the main floating window. Each text change
 * starts four TaskWork searches: web suggestions, keyword/CMS entries and apps at once, and local
 * files after a 200 ms debounce timer. Each completion handler rebuilds its own part of
 * listResult, which holds grouped sections made of a header row followed by body rows. Showing and
 * hiding run through two storyboards, with currentState stepping through Showing, Show, Hiding and
 * Hide, and DelayWorker schedules delayed show, hide and focus calls that CancelHiding and
 * CancelShow can withdraw. The favourites bar spLinks is rebuilt from FavManager, and
 * web_isextend, driven by the ckWebExt checkbox and the p_webext favourite, picks the window
 * height and whether the embedded browser is visible.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows.Threading;

using SpeedBall.Common;
using SpeedBall.SearchEngine;
using System.Diagnostics;
using System.Windows.Documents;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Evritra.BigData;

namespace SpeedBall.SearchView
{
	/// <summary>
	/// TextSearch.xaml 的交互逻辑
	/// </summary>
	public partial class TextSearchView : Window,IUIPinup
	{
        /// <summary>
        /// Set when the window is activated; DealwithDeactive compares it with the current time
        /// only to log deactivations that come within 400 ms.
        /// </summary>
        private DateTime lastActiveTime;
        /// <summary>
        /// Set at the start of every ShowWithForceInput call, even one that returns early, so
        /// repeated show requests within 500 ms of each other are dropped.
        /// </summary>
        private DateTime lastShowTime;
		/// <summary>
		/// True after activation and false after DealwithDeactive; Deactive_Check hides the panel
		/// when it is false.
		/// </summary>
		private bool isquickActive = true;

        /// <summary>
        /// Set by a forced CancelShow and by DealwithDeactive, and cleared again by
        /// WindowShow_Init; while it is true MakeInputForce does nothing and the show storyboard's
        /// completion skips the browser and focus steps.
        /// </summary>
        private bool isCancelShowing;
		/// <summary>
		/// Each TaskWork is given a DoWork handler, which receives the text passed to StartAsync in
		/// e.Param, and a WorkCompleted handler, which reads e.Result; both are attached in
		/// Window_Loaded.
		/// </summary>
		private SpeedBall.Common.TaskWork work_web = new SpeedBall.Common.TaskWork();
		private SpeedBall.Common.TaskWork work_app = new SpeedBall.Common.TaskWork();
		private SpeedBall.Common.TaskWork work_file = new SpeedBall.Common.TaskWork();
		private SpeedBall.Common.TaskWork work_web_Keyword = new SpeedBall.Common.TaskWork();
		/// <summary>
		/// Read by DealwithDeactive; with the value true, losing activation goes on to the hide
		/// path.
		/// </summary>
		private const bool IS_HIDE_WHEN_DEATIVE = true;
		/// <summary>
		/// MakeInputForce records the window that was in front before the panel took focus. Typing
		/// and deactivation reset it to zero, so TryRetriveLastWindow hands focus back only when
		/// the panel was dismissed without being used.
		/// </summary>
		private IntPtr itr_last_window = IntPtr.Zero;//创建悬窗时的活动窗口

		private const Int32 LEAVE_FORCE_CLOSE = 1; //秒数
		/// <summary>
		/// Every text change restarts the timer, so the file search runs once, 200 ms after the
		/// last edit in a burst of typing.
		/// </summary>
		private const Int32 DELAY_LOCAL_FILE_QUERY_TIME = 200;//毫秒
		private DispatcherTimer file_search_delay_timer = new DispatcherTimer();
		/// <summary>
		/// Number of body rows left visible under a collapsed header, and the row count above which
		/// a header shows its "more" checkbox.
		/// </summary>
		private const Int32 NUM_DISPLAY_BASE = 3;
		/// <summary>
		/// Fixed heights given to header rows and body rows in listResult.
		/// </summary>
		private const Int32 HEIGHT_FOR_LIST_ITEM_HEAD = 44;
		private const Int32 HEIGHT_FOR_LIST_ITEM_BODY = 27;
		private const Int32 WIDTH_OF_WINDOW = 310;
		/// <summary>
		/// Milliseconds between the mouse leaving an unused panel and the delayed AnimatHide call.
		/// </summary>
		private const Int32 TIME_LEAVE_WINDOWN_HIDE = 2000;

		/// <summary>
		/// Window heights used while the input is empty and the web extension is shown; the _TWO
		/// values apply when the favourites need two rows.
		/// </summary>
		private const Int32 HEIGH_LAYOUT_LESS_WEB = 430;
		private const Int32 HEIGH_LAYOUT_LESS_WEB_TWO = 466;

		/// <summary>
		/// Heights used when the web extension is hidden (Less, Less_TwoRow), and the height for
		/// any layout that shows results or the "none" text.
		/// </summary>
		private const Int32 HEIGH_LAYOUT_LESS = 139;
		private const Int32 HEIGH_LAYOUT_LESS_TWO = 175;
		private const Int32 HEIGH_LAYOUT_MORE = 420;

		/// <summary>
		/// Filled in Window_Loaded with the user's Personal folder path.
		/// </summary>
		private string documentPath;

		/// <summary>
		/// Less and Less_TwoRow show the favourites while the input is empty (two rows for more
		/// than six favourites); More shows listResult once text has produced rows; None shows
		/// txtNone when text gave no rows.
		/// </summary>
		private enum uiLayout
		{
			Less,
			Less_TwoRow,
			More,
			None,
		}
		/// <summary>
		/// Starts as None, so the first layout pass from Window_Loaded is never skipped by the
		/// equality check in UI_Layout_Data while the input is empty and the pass computes Less or
		/// Less_TwoRow.
		/// </summary>
		private uiLayout m_layout = uiLayout.None;

		//显示动画对象
		Storyboard sbWindowShow;
		/// <summary>
		/// Both storyboards come from the window resources in Window_Loaded; their Completed
		/// handlers move currentState to Show and Hide.
		/// </summary>
		Storyboard sbWindowHide;

		/// <summary>
		/// While false, leaving the window with the mouse schedules a hide; any key up or text
		/// change sets it, and WindowShow_Init clears it on each show and after each hide.
		/// </summary>
		private bool hasWorked;//是否曾有文本输入
		public EmUIState CurrentState { get { return currentState; } }
		/// <summary>
		/// Moves Hide -&gt; Showing in ShowWithForceInput, Showing -&gt; Show when the show
		/// storyboard completes, Show -&gt; Hiding in AnimatHide, and Hiding -&gt; Hide when the
		/// hide storyboard completes.
		/// </summary>
		private EmUIState currentState = EmUIState.Hide;

		protected EmBallMode current_Mode;
		public EmBallMode CurrentMode { get { return current_Mode; } }

		/// <summary>
		/// True when the web extension area and embedded browser are part of the layout; SetExtend
		/// sets it at load, and WebExt_Layout and WebExt_Layout_ForWebExt change it later.
		/// </summary>
		protected bool web_isextend = true;
		private bool ui_layout_main = true;
		/// <summary>
		/// Set and cleared by SetPinup and UnSetPinup, and exposed through IsPined.
		/// </summary>
		private bool isPinted = false;

		/// <summary>
		/// True when the favourites display list holds a p_webext item; when false, SetExtend
		/// forces web_isextend to false and ckWebExt is hidden.
		/// </summary>
		bool hasWebExtFavLink=false;

		/// <summary>
		/// Category given to keyword-engine results; these rows sit under the same "webhead" header
		/// as ordinary web rows, above them.
		/// </summary>
		private const string cate_CMS = "web_CMS";
		/// <summary>
		/// Row counts from the two sources in the web section; the header shows their sum, and
		/// List_Update_Delete trims rows from the bottom whenever the sum passes WEBSITE_SUM_COUNT.
		/// </summary>
		private int CMS_RESULT_COUNT;
		private int WEB_RESULT_COUNT;
		private const int WEBSITE_SUM_COUNT = 10;
		private static int COUNT;
		/// <summary>
		/// KeyEventArgs.Timestamp of the last Enter press that ran a search; another Enter within
		/// timeValue (1500 ms) of it is ignored.
		/// </summary>
		private int lastTimeStamp;
		private const int timeValue = 1500;

		/// <summary>
		/// Instances come only from GetInstance. The main window becomes the owner, and the border
		/// opacity starts at 0, so IsWindowsHide is true before the first show.
		/// </summary>
		protected TextSearchView()
		{
			this.InitializeComponent();
			this.Owner = MainWindow.GetInstance();
			nineGridsBorder.Opacity = 0;
		}
		static TextSearchView _instance;
		/// <summary>
		/// Creates the window on the first call and returns that same instance on every later call.
		/// </summary>
		public static TextSearchView GetInstance()
		{
			if (_instance == null)
			{
				_instance = new TextSearchView();
			}
			return _instance;
		}

		/// <summary>
		/// The window handle exists only from this point on, so the Alt+F4 hook is added here; the
		/// remover that DisableAltF4 returns is discarded, so the hook stays for the window's
		/// lifetime.
		/// </summary>
		protected override void OnSourceInitialized(EventArgs e)
		{
			base.OnSourceInitialized(e);
			DisableAltF4(this);
			ucwebbrowser.BindWebBrowser(this);
		}

		/// <summary>
		/// The order matters: favourites are loaded before SetExtend because SetExtend reads
		/// hasWebExtFavLink and checks a p_webext checkbox, and ckWebExt's Checked/Unchecked
		/// handlers are attached only at the end, so setting its IsChecked here does not run
		/// ClickBottomButton or report an event.
		/// </summary>
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			WndHelper.SetExStyle(this);//加载完成时设置
			this.sbWindowHide = this.Resources["Storyboard_FormHide"] as Storyboard;
			this.sbWindowHide.Completed += this.SbWindowHide_Completed;
			if (this.sbWindowShow == null)
			{
				this.sbWindowShow = this.Resources["Storyboard_FormShow"] as Storyboard;
				this.sbWindowShow.Completed += this.SbWindowShow_Completed;
			}


			Window wnd = MainWindow.GetInstance();
			// Positions the panel relative to the main window; ShowWithForceInput and
			// MainView_LocationChanged call TieWnd again later.
			WndHelper.TieWnd(this, wnd, true);//关联窗口
			LogHelper.WriteLog("textsearch location:" + this.Left.ToString() + " , " + this.Top.ToString() );
			this.work_web.DoWork += Work_web_DoWork;
			this.work_web.WorkCompleted += Work_web_RunWorkerCompleted;

            this.work_web_Keyword.DoWork += Work_web_Keyword_DoWork;
            this.work_web_Keyword.WorkCompleted += Work_web_Keyword_WorkCompleted;

			this.work_app.DoWork += Work_app_DoWork;
			this.work_app.WorkCompleted += Work_app_RunWorkerCompleted;

			this.work_file.DoWork += Work_file_DoWork;
			this.work_file.WorkCompleted += Work_file_RunWorkerCompleted;
            // Rebuilds spLinks and sets hasWebExtFavLink, which SetExtend reads in the next step.
            LoadFavLinks();
            SetExtend(ref web_isextend);
			this.ckWebExt.IsChecked = web_isextend;
			// With the input still empty this picks Less or Less_TwoRow and sets the matching
			// height.
			UI_Layout_Data_New();

			if (MainWindow.GetInstance() != null)
            {
				MainWindow.GetInstance().LocationChanged += MainView_LocationChanged;//绑定主窗口事件
			}

			this.MakeInputForce();

			// 异步初始化软件和文档检索引擎
			Thread thread = new Thread(delegate ()
			{
				// Engine start-up runs on a background STA thread so loading the window does not
				// wait for it; until the file engine reports IsDBInited, an empty file search
				// shows the "init" panel instead of no rows.
				SpeedBall.SearchEngine.EnginFactory.GetAppEngine().Initialize();
				SpeedBall.SearchEngine.EnginFactory.GetLocalFileEngine().Initialize();
			});
			thread.SetApartmentState(ApartmentState.STA);
			thread.IsBackground = true;
			thread.Start();

			// Replaces the timer created with the field; the Tick handler is attached only to this
			// instance, which Search_Data restarts on every edit.
			this.file_search_delay_timer = new DispatcherTimer();
			this.file_search_delay_timer.Interval = TimeSpan.FromMilliseconds(DELAY_LOCAL_FILE_QUERY_TIME);
			this.file_search_delay_timer.Tick += File_timer_Tick;

			// Stored for later use; nothing in the load path reads it.
			this.documentPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

            // The application-level Deactivated handler only writes a log line; hiding is driven
            // by the window's own Deactivated event and the browser's WinDeactived event.
            Application.Current.Deactivated += Current_Deactivated;
			this.PreviewKeyDown += TextSearchView_PreviewKeyDown;
			// FavManager raises this when the favourites change; the handler rebuilds spLinks and
			// the layout on the dispatcher.
			FavManager.GetIntance().OnDisplayItemChanged += TextSearchView_OnDisplayItemChanged;
			HideMentorWindow();
			OnCustomLoaded();
            // Keeps the embedded browser positioned with the panel whenever the panel moves.
            LocationChanged += TextSearchView_LocationChanged1;
			ckWebExt.Checked += ckWebExt_Checked;
			ckWebExt.Unchecked += ckWebExt_Unchecked;
            ucwebbrowser.WinDeactived += Ucwebbrowser_WinDeactived;
		}

		/// <summary>
		/// Appends one control per item to spLinks: p_webext items become styled CheckBoxes
		/// registered with WebButtonManager, and all other items become Buttons whose style depends
		/// on whether IcoHover is set.
		/// </summary>
		private void Operation_Add(List<ItemInfo> buttonInfoList)
		{
			foreach (var item in buttonInfoList)
			{
				ButtonBase btn=null;
				if(item.Category=="p_webext")
                {
					btn = new CheckBox();
                    btn.Style = this.Resources["CheckBox_XiangXiu_Style"] as Style;
					btn.Content = item;
					WebButtonManager.AddButton(btn as CheckBox);
				}
				else
                {
                    btn = new Button();
                    btn.Content = item;

                    if (!string.IsNullOrEmpty(item.IcoHover))
                    {
                        btn.Style = this.Resources["linkBtn_For_Add"] as Style;
                    }
                    else
                    {
                        btn.Style = this.Resources["linkBtn"] as Style;
                    }

                }
                btn.Click += FavBtn_Click;
				btn.MouseRightButtonUp += Btn_MouseRightButtonUp;
				btn.ToolTip = item.Title;
				// The buttons' templates bind Title and IcoHover against the DataContext.
				btn.DataContext = item;
				this.spLinks.Children.Add(btn);
			}
		}

		/// <summary>
		/// Removes the first spLinks child whose ItemInfo equals the first entry of the list; only
		/// that entry is looked at, so the list must hold at least one item.
		/// </summary>
		private void Operation_Delete(List<ItemInfo> buttonInfoList)
		{
			UIElementCollection uiElementCollection = this.spLinks.Children;
			int k = -1;
			for (k = 0; k < uiElementCollection.Count; k++)
			{
				if (((uiElementCollection[k] as ButtonBase).Content as ItemInfo).Equals(buttonInfoList[0]))
				{
					break;
				}
			}

			if (k == -1)
			{
				return;
			}

			this.spLinks.Children.RemoveAt(k);
            
        }

        private void Operation_Refresh(List<ItemInfo> buttonInfoList)
		{
        }

        /// <summary>
        /// Decides web_isextend in steps, with later steps overriding earlier ones: plan A off
        /// gives false, then IsUsingXiangxiu 1 or 0 gives true or false (other values keep the
        /// earlier result), and finally no p_webext favourite gives false. For example, plan A off
        /// with IsUsingXiangxiu 1 gives true, but still ends as false when hasWebExtFavLink is
        /// false.
        /// </summary>
        private void SetExtend(ref bool web_isextend)
        {
			if (!AppContext.GetInstance().IsShowXiangxiuPlanA)
            {
                web_isextend = false;
			}

            if (AppContext.GetInstance().IsUsingXiangxiu == 1)
            {
                web_isextend = true;
            }
            else if (AppContext.GetInstance().IsUsingXiangxiu == 0)
            {
                web_isextend = false;
            }

			if (!hasWebExtFavLink)
            {
				web_isextend = false;
			}

			if (web_isextend)
			{
				TrySetWebExtIcon();
			}
		}

		/// <summary>
		/// Walks spLinks and checks the first CheckBox whose item has category p_webext; children
		/// that are not CheckBoxes give null through the ?. access and are skipped.
		/// </summary>
		private void TrySetWebExtIcon()
        {
			UIElementCollection ui = this.spLinks.Children;
			for (int i = 0; i < ui.Count; i++)
            {
				ItemInfo item =(ui[i] as CheckBox)?.Content as ItemInfo;
				if(item!=null)
                {
					
					if (item.Category == "p_webext")
					{ 
						(ui[i] as CheckBox).IsChecked = true;
						return;
					}
				}
			}
		}

        /// <summary>
        /// Keyword results are given the website icon and the CMS category so they are told apart
        /// from web rows; count equals the list length, so no CMS row is cut off here, and only the
        /// first two are visible before expansion.
        /// </summary>
        private void Work_web_Keyword_WorkCompleted(object sender, TaskDataArg e)
        {
            List<SearchItem> li = e.Result as List<SearchItem>;
            foreach (SearchItem item in li)
            {
                item.ICO = "../SkinImage/Search/website.png";
                item.Category = cate_CMS;
            }
            int count = cmsItemCounter(li);
            this.List_Update_CMS("web", cate_CMS, 2, li, count, count);
        }

        /// <summary>
        /// Blank or whitespace-only text returns an empty list without querying the engine, and the
        /// completion handler then clears the CMS rows.
        /// </summary>
        private void Work_web_Keyword_DoWork(object sender, TaskDataArg e)
        {
			string keyword = e.Param.ToString();
			if (string.IsNullOrEmpty(keyword.Trim()))
			{
				e.Result = new List<SearchItem>();
				return;
			}

            LogHelper.WriteLog("Work_web_Keyword  web " + keyword);
            ISearchEngin ise = EnginFactory.GetKeywordsEngine();
            List<SearchItem> result = new List<SearchItem>();
            ise.SearchText(keyword, ref result);
            e.Result = result;
            LogHelper.WriteLog("Work_web_Keyword  web  " + result.Count.ToString());
        }

        /// <summary>
        /// Hides the mentor window if one has already been created; QueryInstance is checked first.
        /// </summary>
        private void HideMentorWindow()
        {
            if (MentorWindows.QueryInstance() != null)
            {
                MentorWindows.QueryInstance().HideWindow();
            }
        }

		/// <summary>
		/// Queued on the dispatcher rather than called directly, so DealwithDeactive runs after the
		/// browser's event has returned and checkIsActive sees the settled activation state.
		/// </summary>
		private void Ucwebbrowser_WinDeactived(object sender, RoutedEventArgs e)
        {

			this.Dispatcher.BeginInvoke(new Action(DealwithDeactive));

		}



        /// <summary>
        /// webbrowser的失焦事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void weblostForce(object sender, RoutedEventArgs e)
        {
            DealwithDeactive();
        }

		/// <summary>
		/// 自定义loaded事件,继承类可以使用此方法来进行额外的初始化
		/// </summary>
		protected virtual void OnCustomLoaded()
		{
		}

		/// <summary>
		/// Hooks the window procedure to swallow Alt+F4 and returns an action that removes the same
		/// hook again.
		/// </summary>
		internal static Action DisableAltF4(Window window)
		{
			HwndSource source = HwndSource.FromHwnd(new WindowInteropHelper(window).Handle);
			source.AddHook(DisableAltF4WndHookProc);

			return () =>
			{
				source.RemoveHook(DisableAltF4WndHookProc);
			};
		}

		/// <summary>
		/// Setting handled stops the default system-key processing of Alt+F4, so the window does
		/// not close; every other message passes through untouched.
		/// </summary>
		static IntPtr DisableAltF4WndHookProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
		{
			if (msg == 0x104)//WM_SYSKEYDOWN
			{
				if (wParam.ToInt32() == 115) //VK_F4
				{
					handled = true;
				}
			}
			return IntPtr.Zero;
		}

		/// <summary>
		/// Resets the panel for its next appearance. It runs at the start of each show and 150 ms
		/// after each hide completes.
		/// </summary>
		private void WindowShow_Init()
		{
			LogHelper.WriteLog("初始化窗口信息");
			this.hasWorked = false;
			// Undoes any widening done with the resize thumbs.
			this.Width = this.MinWidth;
			// When the box held text, clearing it raises TextChanged, which starts every search
			// with empty text; each worker then returns an empty list and the result sections are
			// removed.
			this.txtInput.Clear();
			UI_Layout_Data_New();
			UI_Layout_Data_Height(web_isextend);

			// Removing before adding leaves exactly one subscription, whether or not
			// TxtInput_KeyUp had already detached itself after an earlier first key.
			this.txtInput.KeyUp -= this.TxtInput_KeyUp;
			this.txtInput.KeyUp += this.TxtInput_KeyUp;

			this.isCancelShowing = false;
		}

		/// <summary>
		/// Brings back the window that was in front before the panel took focus; it does nothing
		/// when typing or deactivation has reset the handle to zero.
		/// </summary>
		void TryRetriveLastWindow()
		{
			if (this.itr_last_window != IntPtr.Zero)
			{
				WindowsHelper.SetForegroundWindow(this.itr_last_window);
				LogHelper.WriteLog("restore old window " + this.itr_last_window.ToInt32().ToString());
			}
		}

		/// <summary>
		/// 某段时间后显示悬窗
		/// </summary>
		/// <param name="time"> time 时间（毫秒）</param>
		public void DelayShow(Int32 time)
		{
			// When the panel is already visible, a pending delayed hide is withdrawn;
			// ShowWithForceInput itself then returns early because the panel is not hidden.
			if (!this.IsWindowsHide)
			{
				//保证同时只有一段动画
                CancelHiding();
			}
			DelayWorker.DelayInvoke(time, new Action(this.ShowWithForceInput));
		}


		/// <summary>
		/// 某段时间后隐藏悬窗
		/// </summary>
		/// <param name="time">time 时间（毫秒）</param>
		internal void DelayHide(Int32 time)
		{
			// Does nothing if the panel is already transparent or the input holds text, so a panel
			// being typed into is never idle-hidden from here.
			if (this.IsWindowsHide)
			{
				return;
			}

			if(txtInput.Text.Length>0)
            {
				return;
            }
			//与showWith的互斥顺序先后无所谓，方法内部会处理
			Action<EmHideReason> action = AnimatHide;
			// The hide happens only if no MouseEnter, key, click or text change cancels it first
			// through CancelHiding.
			DelayWorker.DelayInvoke(time, action, EmHideReason.LongIdle);
		}

		public void ShowWithForceInput()
		{
			// Only a positive gap under 500 ms drops the call; a negative gap from a clock moved
			// backwards passes through. For example, two calls 300 ms apart run once, while calls
			// 600 ms apart both get past this check.
			TimeSpan deSpan = DateTime.Now - this.lastShowTime;
			if(deSpan.TotalMilliseconds>0 && deSpan.TotalMilliseconds<500)
            {
				//大于0 才进行截取，否则时间被修改，需要急需回应
				return;
            }
			this.lastShowTime = DateTime.Now;
			if (!this.IsWindowsHide)
			{
				return;
			}

			// Re-ties the panel in case the main window moved while the panel was hidden.
			WndHelper.TieWnd(this, MainWindow.GetInstance(), true);//再关联一次窗口
			UI_Layout_Data_New();
			this.Show();
			// Keeps the border at opacity 0 as the storyboard begins.
			this.IsWindowsHide = true;
			if (this.sbWindowShow != null)
			{
				WindowShow_Init();
				LogHelper.WriteLog("sbWindowShow.Begin from current state" + currentState.ToString());
				// A state other than Hide is only logged; the state is still set to Showing and
				// the storyboard started.
				if(currentState==EmUIState.Hiding || currentState==EmUIState.Showing || currentState==EmUIState.Show)
                {
					LogHelper.WriteLog("Error state" + currentState.ToString());

				}
				currentState = EmUIState.Showing;
				this.sbWindowShow.Begin();
				
			}
      
			
		}

		/// <summary>
		/// Entered when the show storyboard finishes: currentState becomes Show, the browser
		/// visibility follows web_isextend, and focus is taken now and again after 100 ms, unless
		/// the show was cancelled in between. The display event is reported either way.
		/// </summary>
		private void SbWindowShow_Completed(object sender, EventArgs e)
		{
			currentState = EmUIState.Show;
            LogHelper.WriteLog("SbWindowShow_Completed" + currentState.ToString());

            if (isCancelShowing)
            {
                LogHelper.WriteLog("TextSearch  is Cancel");
            }
            else
            {
                LogHelper.WriteLog("TextSearch  is not Cancel");
                Update_WebbrowserVisible(web_isextend);

                // The second, delayed MakeInputForce retries activation in case the first attempt
                // did not leave the panel in front.
                this.MakeInputForce();
                // 确保激活窗口
                Action x = this.MakeInputForce;
                DelayWorker.DelayInvoke(100,x);
            }

            Evritra.BigData.BigDataMethod.clickEvent(Evritra.BigData.BigDataEvritraWelcomePageEvent.搜索框展示, "content", BigDataforFav(), "xiangxiu", web_isextend?"1":"0", "AB", AppContext.GetInstance().IsShowXiangxiuPlanA?"A":"B");

            if (AppContext.GetInstance().IsShowXiangxiuPlanA)
            {
                Evritra.BigData.BigDataMethod.hoverEvent(Evritra.BigData.BigDataEvritraWelcomePageEvent.想秀内容展示, null, null, null, null, null, null);
            }
		}

		string bigdata_fav = null;
		/// <summary>
		/// An empty favourites list yields an empty string, which is not null, so it is cached as
		/// well and the list is not read again until the cache is reset.
		/// </summary>
		private string BigDataforFav()
        {
			if(bigdata_fav==null)
            {
				System.Text.StringBuilder sb = new StringBuilder();
				List<ItemInfo> li = FavManager.GetIntance().GetDisplayList();
				foreach(ItemInfo item in li)
                {
					sb.Append(item.Title).Append('+');
                }
				// The favourite titles are joined with '+' and cached until the panel hides.
				bigdata_fav = sb.ToString().TrimEnd('+');
            }
			return bigdata_fav;
        }

		/// <summary>
		/// Focus goes back to the earlier window right away, while WindowShow_Init waits 150 ms;
		/// the text is therefore cleared only after the hide and the focus hand-back.
		/// </summary>
		private void SbWindowHide_Completed(object sender, EventArgs e)
		{
			LogHelper.WriteLog("SbWindowHide_Completed");
			currentState = EmUIState.Hide;
			bigdata_fav = null;
			Action x = this.WindowShow_Init;
			DelayWorker.DelayInvoke(150, x);
			TryRetriveLastWindow();
		}

		/// <summary>
		/// Returns at once while isCancelShowing is set. The current foreground window is stored
		/// only when it is not the panel itself, so repeated calls do not overwrite the saved
		/// window with the panel's own handle.
		/// </summary>
		private void MakeInputForce()
		{
			LogHelper.WriteLog("MakeInputForce textSearch  is Cancel?" + isCancelShowing.ToString());
			if (this.isCancelShowing)
			{
				return;
			}
			WindowInteropHelper wndHelper = new WindowInteropHelper(this);
			IntPtr old=WindowsHelper.GetForegroundWindow();
			LogHelper.WriteLog(string.Format("old window = {0}", old.ToInt32()));
			if (old!=wndHelper.Handle)
            {
				itr_last_window = old;
			}
			WindowsHelper.ActivateWindow(wndHelper.Handle);
			this.Activate();
			txtInput.Focus();
			IntPtr next = WindowsHelper.GetForegroundWindow();
			LogHelper.WriteLog(string.Format("得到焦点 force {0}-> {1}", wndHelper.Handle.ToInt32(), next.ToInt32()));
        }

		/// <summary>
		/// Withdraws a pending delayed AnimatHide; returns true when DelayWorker.CancelInvoke
		/// returned something for it, false otherwise.
		/// </summary>
		public bool CancelHiding()
		{
			Action<EmHideReason> action = AnimatHide;
			if (DelayWorker.CancelInvoke(action) != null)
			{
				return true; ;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// "Hidden" means the border's opacity is exactly 0; the setter changes only that opacity,
		/// not the window's Visibility.
		/// </summary>
		public bool IsWindowsHide
		{
			get { return this.nineGridsBorder.Opacity == 0; }
			set { this.nineGridsBorder.Opacity = value ? 0 : 1; }
		}

		public bool IsPined
		{
			get { return isPinted; }
		}

		/// <summary>
		/// Returns when the panel is already transparent. The browser is hidden and pending hides
		/// are withdrawn before the state check, so those two steps happen even when the check then
		/// refuses to start the storyboard because the panel is Hiding, Hide or Showing.
		/// </summary>
		public virtual void AnimatHide(EmHideReason reason)
		{
			LogHelper.WriteLog("AnimatHide|\tparam  :  " + reason.ToString());

			if (this.IsWindowsHide)
			{
				return;
			}

			this.ucwebbrowser.Visibility = Visibility.Hidden;
			CancelHiding();

			if (this.sbWindowHide != null)
			{
				LogHelper.WriteLog("sbWindowHide.Begin ---- " + reason.ToString());
				if(currentState==EmUIState.Hiding || currentState==EmUIState.Hide || currentState == EmUIState.Showing)
                {
					LogHelper.WriteLog("Error state for hiding  " + currentState.ToString());
					return;
                }
				currentState = EmUIState.Hiding;
				this.sbWindowHide.Begin();
				
			}
		}
		/// <summary>
		/// A pending delayed ShowWithForceInput is always withdrawn. With force set, a show
		/// animation that is running is also stopped, and isCancelShowing blocks the focus steps
		/// until the next WindowShow_Init.
		/// </summary>
		internal void CancelShow(bool force = false)
		{
            LogHelper.Debug("悬窗需要被取消显示" + currentState.ToString()+" 是否强制"+force.ToString());
			bool cur_show = this.IsWindowsHide;

            if (force)
            {
				
                if (this.currentState == EmUIState.Showing)
                {
                    this.sbWindowShow.Stop();
					LogHelper.WriteLog("停止动画");
                }
                this.isCancelShowing = true;

            }
            DelayWorker.CancelInvoke(ShowWithForceInput);
		}

		/// <summary>
		/// Waits 100 ms before bolding, giving newly inserted rows time to build the visual trees
		/// that GetTextBlockFromItem walks.
		/// </summary>
		void DelayDrawSelectText()
		{
			Action x = this.HighLightSelectText;
			DelayWorker.DelayInvoke(100, x);
		}


		/// <summary>
		/// Bolds the parts of each body row's first TextBlock that match any space-separated word
		/// of the input, ignoring case. With input "ab" and a title "xaby", the split gives "x",
		/// "ab" and "y", and only "ab" becomes a bold Run.
		/// </summary>
		void HighLightSelectText()
		{
			string text = this.txtInput.Text;

			if (string.IsNullOrWhiteSpace(text))
			{
				return;
			}
			// Empty pieces from repeated spaces are dropped, and Regex.Escape makes every word a
			// literal, so characters like '.' or '(' in the input match only themselves.
			string[] arrWord = text.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			System.Text.StringBuilder strBd = new System.Text.StringBuilder();
			foreach (string str in arrWord)
			{
				// Each escaped word becomes a group such as "((?:ab)+)|", so matches of any word in
				// a title, repeats included, are split out whole and shown in bold.
				strBd.AppendFormat("((?:{0})+)|", System.Text.RegularExpressions.Regex.Escape(str));
			}
			System.Text.RegularExpressions.Regex r = null;
			try
			{
				r = new System.Text.RegularExpressions.Regex(strBd.ToString().TrimEnd(new char[] { '|' }), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
			}
			catch (Exception e)
			{
				
					LogHelper.WriteLog(string.Format("Regex Error: {0}", e.Message));
				return;
			}

			// Header and "init" rows are skipped; their templates carry no title to highlight.
			foreach (ListBoxItem item in this.listResult.Items)
			{
				SearchItem si = item.Content as SearchItem;
				if (IsHeaderItem(si))
				{
					continue;
				}
				var textBlock = GetTextBlockFromItem(item);
				if (textBlock != null)
				{
					// The text is split before Inlines is cleared, because clearing the inlines
					// also empties Text.
					var arrText = r.Split(textBlock.Text);
					textBlock.Inlines.Clear();

					foreach (string str in arrText)
					{
						if (r.Match(str).Success)
						{
							Run run = new Run(str);
							run.FontWeight = FontWeights.Bold;
							textBlock.Inlines.Add(run);
						}
						else
						{
							textBlock.Inlines.Add(str);
						}
					}
				}
			}
		}

		/// <summary>
		/// The panel follows the main window only while it is in Ball or Draging mode.
		/// </summary>
		private void MainView_LocationChanged(object sender, EventArgs e)
		{
			if (MainWindow.GetInstance().GetCurrentMode() == EmBallMode.Ball || MainWindow.GetInstance().GetCurrentMode() == EmBallMode.Draging)
			{
				WndHelper.TieWnd(this, MainWindow.GetInstance(), true);//蛋拖动了，对话框也需要拖动
			}
		}
        private void TextSearchView_LocationChanged1(object sender, EventArgs e)
        {
            ucwebbrowser.ResiteLocation();
        }

        /// <summary>
        /// Stopping first makes the timer fire once per edit burst; the search uses the input text
        /// as it reads at the moment the timer fires.
        /// </summary>
        private void File_timer_Tick(object sender, EventArgs e)
		{
			this.file_search_delay_timer.Stop();

			this.StartFileTask(this.txtInput.Text);
		}

		/// <summary>
		/// Adds the "init" panel as the last row, and skips it when the last row is already one, so
		/// the list holds at most one.
		/// </summary>
		private void List_AddInitPanel()
		{
			var  lastitem= GetLastSearchItem();
			if(lastitem!=null)
            {
				if (lastitem.Category == "init")
					return;
			}

			SearchItem item = new SearchItem();
			item.Category = "init";

			ListBoxItem lvi = new ListBoxItem();
			lvi.Template = this.FindResource("TemplateForHeadItem") as ControlTemplate;
			lvi.ContentTemplate = this.FindResource("SearchItemInit") as DataTemplate;
			lvi.Content = item;
			this.listResult.Items.Add(lvi);
		}

		/// <summary>
		/// Removes the "init" row only when it is the last item, which is where List_AddInitPanel
		/// puts it.
		/// </summary>
		private void List_RemoveInitPanel()
		{
			var lastitem = GetLastSearchItem();
			if (lastitem != null)
			{
				if (lastitem.Category == "init")
					listResult.Items.RemoveAt(listResult.Items.Count - 1);
			}
		}

		/// <summary>
		/// 刷新指定分类
		/// </summary>
		/// <param name="cate">分类</param>
		/// <param name="showcount">表头下几项显示</param>
		/// <param name="list">数据源</param>
		/// <param name="count">这一类型最多显示多少项</param>
		private void List_Update(string cate, int showcount, List<SearchItem> list,  int count = -1)
		{
			// BeginInit/EndInit group the removals and inserts into one update of the list.
			this.listResult.BeginInit();

			int headindex = -1;
			string head_cate = cate + "head";

			// 将所有的分类内的条目删除
			for (int i = this.listResult.Items.Count - 1; i >= 0; --i)
			{
				SearchItem item = (this.listResult.Items[i] as ListBoxItem).Content as SearchItem;
				if (item.Category == cate)
				{
					this.listResult.Items.RemoveAt(i);
				}
				if (item.Category == head_cate)
				{
					headindex = i;
					break;
				}
			}

			//如果找不到表头，需要先插入
			ListBoxItem head_lvi = null;
			// A missing header is inserted at the slot List_Insert_Head picks for the category;
			// the count put in its title here is replaced below once the rows have been added.
			if(headindex == -1)
            {
				bool hasmore = list.Count > NUM_DISPLAY_BASE;
				headindex = this.List_Insert_Head(cate, hasmore,out head_lvi);
				SearchItem si = head_lvi.Content as SearchItem;
				si.Title = si.Title + " (" + (count == -1 ? list.Count : count).ToString() + ")";

			}

			// Body rows go in one after another directly below the header.
			int pos = headindex + 1;
			int added = 0;
			//增加新条目
			for (int i = 0; i < list.Count; i++)
			{
				SearchItem src = list[i] as SearchItem;

				ClickableListBoxItem item = new ClickableListBoxItem();

				item.Height = HEIGHT_FOR_LIST_ITEM_BODY;
				item.Template = this.FindResource("TemplateForBodyItem") as ControlTemplate;
				item.ContentTemplate = this.FindResource("SearchItemBody") as DataTemplate;
				item.Content = src;

				item.Click += Lvi_Click;

				this.listResult.Items.Insert(pos + i, item);

				// Rows at index showcount and beyond start collapsed; for example, five app
				// results with showcount 3 leave rows 0-2 visible and rows 3-4 collapsed until the
				// header checkbox expands them.
				if( i>=showcount)
				{
					item.Visibility = Visibility.Collapsed;
				}
				++added;
				// A cap of count rows; the file section passes 20, so 30 file results produce 20
				// rows.
				if (count != -1)
				{
					if (added >= count)
						break;
				}
			}
			// An empty list removes the header as well, so an empty search leaves no section
			// behind.
			if (list.Count == 0)
			{
				this.listResult.Items.RemoveAt(headindex);
			}
			else
			{
				SearchItem si = (this.listResult.Items[headindex] as ListBoxItem).Content as SearchItem;
				
				// The title shows the rows actually added, for example "文档 (20)" for 30 results
				// capped at 20, while HasMore is based on the uncapped list length.
				si.Title = this.List_GetHeadName(cate) + " (" + added.ToString() + ")";
				si.HasMore = list.Count > NUM_DISPLAY_BASE;
			}

			// Queued so the layout is recomputed from the final item count once this update is
			// finished.
			this.Dispatcher.BeginInvoke(new Action(UI_Layout_Data_New));
			if(cate=="file")
            {
				// Shows the "init" panel only while the file engine's database is not ready and
				// the search found nothing; in every other case a trailing "init" row is removed.
				if (EnginFactory.GetLocalFileEngine().IsDBInited == false && list.Count == 0)
				{
					List_AddInitPanel();
					LogHelper.WriteLog("出现");
					LogHelper.WriteLog(string.Format("cate :{0}", cate));
					LogHelper.WriteLog(string.Format("list.Count {0}", list.Count));
					LogHelper.WriteLog(string.Format("GetLocalFileEngine().IsInited {0}", EnginFactory.GetLocalFileEngine().IsDBInited));
				}
				else
					List_RemoveInitPanel();
			}

			this.listResult.EndInit();
			// Clears the selection so Enter searches the typed text until the user arrows into a
			// row.
			listResult.SelectedIndex = -1;


			DelayDrawSelectText();
		}

        private int cmsItemCounter(List<SearchItem> list)
        {
            return list.Count;
        }

        /// <summary>
        /// Trims the web section by removing deleteCount rows from the bottom of the list, stepping
        /// over a trailing "init" row, and counts each removal against WEB_RESULT_COUNT. This
        /// relies on the web section being the last section in the list. For example, 4 CMS + 8 web
        /// = 12 gives deleteCount 2, leaving WEB_RESULT_COUNT 6 and the title "(10)".
        /// </summary>
        private void List_Update_Delete(int deleteCount,string cate, List<SearchItem> list)
        {
            int headindex = -1;
            string head_cate = cate + "head";
            // 找到要插入的web下的head的index

            for (int i = 0; i < this.listResult.Items.Count; i++)
            {
                SearchItem item = (this.listResult.Items[i] as ListBoxItem).Content as SearchItem;
                if (item.Category == head_cate)
                {
                    headindex = i;
                    break;
                }
            }
            // Without a "webhead" row there is nothing to trim, and the method returns before
            // touching the list.
            if (headindex == -1)
            {
                // 不存在web 的head
                System.Console.WriteLine("&&&&&&&    No Header", headindex);
                return;
            }

            this.listResult.BeginInit();

            // 从最后开始就是要删除的行

            int deleteHeadIndex = this.listResult.Items.Count - 1;
            if (((this.listResult.Items[this.listResult.Items.Count - 1] as ListBoxItem).Content as SearchItem).Category == "init")
            {
                deleteHeadIndex = this.listResult.Items.Count - 2;
            }

            for (int i = 0; i < deleteCount; i++)
            {
                this.listResult.Items.RemoveAt(deleteHeadIndex);
                WEB_RESULT_COUNT--;
                deleteHeadIndex--;
            }
            System.Console.WriteLine($"List_Update_Delete - Web {WEB_RESULT_COUNT} CMS {CMS_RESULT_COUNT} Sum {WEB_RESULT_COUNT + CMS_RESULT_COUNT}");
            SearchItem si = (this.listResult.Items[headindex] as ListBoxItem).Content as SearchItem;
            int total_num = WEB_RESULT_COUNT + CMS_RESULT_COUNT;
            si.Title = this.List_GetHeadName(cate) + " (" + total_num.ToString() + ")";
            // HasMore is recomputed from the trimmed total; for example, 10 rows against a base of
            // 3 gives true.
            si.HasMore = (WEB_RESULT_COUNT + CMS_RESULT_COUNT) > NUM_DISPLAY_BASE;

            this.listResult.EndInit();
            this.Dispatcher.BeginInvoke(new Action(UI_Layout_Data_New));
        }

        /// <summary>
        /// 刷新指定分类,只针对cms 的特殊情况
        /// </summary>
        /// <param name="cate">分类</param>
        /// <param name="cms_cate">分类</param>
        /// <param name="showcount">表头下几项显示</param>
        /// <param name="list">数据源</param>
        /// <param name="count">这一类型最多显示多少项</param>
        private void List_Update_CMS(string cate, string cms_cate, int showcount, List<SearchItem> list, int count = -1, int insertCount = -1)
		{
			// Replaces only the CMS rows under the "web" header, leaving ordinary web rows in
			// place. CMS rows are inserted directly under the header, so they come before the web
			// rows.
			this.listResult.BeginInit();

			int headindex = -1;
			string head_cate = cate + "head";

			// 将所有的cms分类内的条目删除
			for (int i = this.listResult.Items.Count - 1; i >= 0; --i)
			{
				SearchItem item = (this.listResult.Items[i] as ListBoxItem).Content as SearchItem;
				if (item.Category == cms_cate)
				{
					this.listResult.Items.RemoveAt(i);
				}
				if (item.Category == head_cate)
				{
					headindex = i;
					break;
				}
			}

			//如果找不到表头，需要先插入
			ListBoxItem head_lvi = null;
			if (headindex == -1)
			{
				bool hasmore = list.Count > NUM_DISPLAY_BASE;
				headindex = this.List_Insert_Head(cate, hasmore, out head_lvi);
				SearchItem si = head_lvi.Content as SearchItem;
				si.Title = si.Title + " (" + (count == -1 ? list.Count : count).ToString() + ")";

			}

			int pos = headindex + 1;
			//增加新条目
			this.CMS_RESULT_COUNT = 0;
			for (int i = 0; i < list.Count; i++)
			{
				// The cap is checked before each insert, so at most count rows are added;
				// Work_web_Keyword_WorkCompleted passes the list length, so in that path nothing
				// is cut.
				if (count != -1)
				{
					if (this.CMS_RESULT_COUNT >= count)
						break;
				}
                SearchItem src = list[i] as SearchItem;

                ClickableListBoxItem item = new ClickableListBoxItem();

				item.Height = HEIGHT_FOR_LIST_ITEM_BODY;
				item.Template = this.FindResource("TemplateForBodyItem") as ControlTemplate;
				item.ContentTemplate = this.FindResource("SearchItemBody") as DataTemplate;
				item.Content = src;

				item.Click += Lvi_Click;

				this.listResult.Items.Insert(pos + i , item);

				if (i >= showcount)
				{
					item.Visibility = Visibility.Collapsed;
				}
				// 只统计CMS 条目数
				this.CMS_RESULT_COUNT++;
			}

			// The header is removed only when neither source has rows; CMS results alone or web
			// results alone keep it.
			if (this.WEB_RESULT_COUNT + this.CMS_RESULT_COUNT == 0)
			{
				this.listResult.Items.RemoveAt(headindex);
			} else {
				SearchItem si = (this.listResult.Items[headindex] as ListBoxItem).Content as SearchItem;
				si.Title = this.List_GetHeadName(cate) + " (" + (this.WEB_RESULT_COUNT + this.CMS_RESULT_COUNT).ToString() + ")";
				// This header uses ">=" NUM_DISPLAY_BASE, while the other groups use ">", so
				// three rows already show the "more" checkbox here.
				si.HasMore = (this.WEB_RESULT_COUNT + this.CMS_RESULT_COUNT) >= NUM_DISPLAY_BASE;
			}

			this.Dispatcher.BeginInvoke(new Action(UI_Layout_Data_New));

			this.listResult.EndInit();
			// When CMS and web rows together exceed WEBSITE_SUM_COUNT, the surplus is trimmed from
			// the bottom of the list, that is, from the web rows.
			if ( ( this.WEB_RESULT_COUNT + this.CMS_RESULT_COUNT ) > WEBSITE_SUM_COUNT ) { 
				this.List_Update_Delete ( ( this.WEB_RESULT_COUNT + this.CMS_RESULT_COUNT ) - WEBSITE_SUM_COUNT, "web", list ); 
			}
			listResult.SelectedIndex = -1;
			
			DelayDrawSelectText();
		}

		/// <summary>
		/// 刷新指定分类
		/// </summary>
		/// <param name="cate">分类</param>
		/// <param name="showcount">表头下几项显示</param>
		/// <param name="list">数据源</param>
		/// <param name="count">这一类型最多显示多少项</param>
		private void List_Update_Web( string cate, int showcount, List<SearchItem> list, int count = -1 )
		{
			// Replaces the ordinary web rows in the "web" section while keeping the CMS rows that
			// List_Update_CMS placed at its top.
			this.listResult.BeginInit();

			int headindex = -1;
			string head_cate = cate + "head";

			// 将所有的分类内的条目删除
			for ( int i = this.listResult.Items.Count - 1; i >= 0; --i ) {
				SearchItem item = ( this.listResult.Items[i] as ListBoxItem ).Content as SearchItem;
				if ( item.Category == cate ) {
					this.listResult.Items.RemoveAt( i );
				}
				if ( item.Category == cate_CMS || item.Category == head_cate ) {
					headindex = i;
					break;
				}
			}

			//如果找不到表头，需要先插入
			ListBoxItem head_lvi = null;
			if ( headindex == -1 ) {
				bool hasmore = list.Count > NUM_DISPLAY_BASE;
				headindex = this.List_Insert_Head( cate, hasmore, out head_lvi );
				SearchItem si = head_lvi.Content as SearchItem;
				si.Title = si.Title + " (" + (count == -1 ? list.Count : count).ToString() + ")";

			}

			// pos is taken before headindex moves, so web rows are inserted right after the last
			// CMS row (or right after the header when there are none).
			int pos = headindex + 1;
			// The scan may stop at the last CMS row; the header stands above the CMS rows.
			while ( ( ( this.listResult.Items[headindex] as ListBoxItem ).Content as SearchItem ).Category == cate_CMS ) {
				--headindex;
			}
			int added = 0;
			//增加新条目
			this.WEB_RESULT_COUNT = 0;
			for ( int i = 0; i < list.Count; i++ ) {
				SearchItem src = list[i] as SearchItem;

				ClickableListBoxItem item = new ClickableListBoxItem();

				item.Height = HEIGHT_FOR_LIST_ITEM_BODY;
				item.Template = this.FindResource( "TemplateForBodyItem" ) as ControlTemplate;
				item.ContentTemplate = this.FindResource( "SearchItemBody" ) as DataTemplate;
				item.Content = src;

				item.Click += Lvi_Click;

				this.listResult.Items.Insert( pos + i, item );

				if ( i >= showcount ) {
					item.Visibility = Visibility.Collapsed;
				}
				++added;
				// 只统计WEB 条目数
				this.WEB_RESULT_COUNT++;
				if ( count != -1 ) {
					if ( added > count )
						break;
				}
			}

			// The insert point may be the last CMS row; the header sits above the CMS rows.
			while ( ( ( this.listResult.Items[headindex] as ListBoxItem ).Content as SearchItem ).Category != head_cate ) {
				--headindex;
			}
			// Both counts are needed here: the header stays while either CMS or web rows remain.
			if ( this.WEB_RESULT_COUNT + this.CMS_RESULT_COUNT == 0 ) {
				this.listResult.Items.RemoveAt(headindex);
			} else {
				SearchItem si = (this.listResult.Items[headindex] as ListBoxItem).Content as SearchItem;
				// For the "web" section the title shows CMS plus web rows; for example, 3 CMS and
				// 7 web rows give "搜索推荐 (10)".
				if ( cate != "web" ) {
					si.Title = this.List_GetHeadName( cate ) + " (" + added.ToString() + ")";
				} else {
					si.Title = this.List_GetHeadName( cate ) + " (" + ( this.WEB_RESULT_COUNT + this.CMS_RESULT_COUNT ).ToString() + ")";
					System.Console.WriteLine($"List_Update_Web - Web {WEB_RESULT_COUNT} CMS {CMS_RESULT_COUNT} Sum {WEB_RESULT_COUNT + CMS_RESULT_COUNT}");
				}
				si.HasMore = list.Count > NUM_DISPLAY_BASE;
			}

			this.Dispatcher.BeginInvoke(new Action(UI_Layout_Data_New));

			this.listResult.EndInit();
			// Example: 5 CMS + 7 web = 12 > 10, so List_Update_Delete removes the two bottom web
			// rows.
			if ( (this.WEB_RESULT_COUNT + this.CMS_RESULT_COUNT) > WEBSITE_SUM_COUNT ) {
				this.List_Update_Delete(( this.WEB_RESULT_COUNT + this.CMS_RESULT_COUNT ) - WEBSITE_SUM_COUNT, "web", list);
			}
			listResult.SelectedIndex = -1;

			DelayDrawSelectText();
		}

        /// <summary>
        /// Walks the visual tree depth first, yielding each match before its own descendants, and
        /// produces matches only as the caller asks for them.
        /// </summary>
        public static IEnumerable<T> FindVisualChildren<T>(DependencyObject depObj) where T : DependencyObject
        {
            if (depObj != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
                    if (child != null && child is T)
                    {
                        yield return (T)child;
                    }

                    foreach (T childOfChild in FindVisualChildren<T>(child))
                    {
                        yield return childOfChild;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first TextBlock met in that walk, or null when the row has none yet (for
        /// example, before its template has been built).
        /// </summary>
        private TextBlock GetTextBlockFromItem(DependencyObject depObj)
        {
            foreach (TextBlock child2 in FindVisualChildren<TextBlock>(depObj))
            {
                return child2;
            }
            return null;
        }

		/// <summary>
		/// Keeps the section order: apps at the top; files before "webhead", else before a trailing
		/// "init" row, else at the end; web before a trailing "init" row, else at the end. For
		/// example, in [apphead, app, app, webhead, web] a file header goes to index 3. Returns the
		/// insert index.
		/// </summary>
		private int List_Insert_Head(string cate, bool moredata,out ListBoxItem lvi)
		{
			int pos = -1;
			if ( cate == "app" ) {
				pos = 0;
			} else if ( cate == "file" ) {
				for ( int i = 0; i < this.listResult.Items.Count; i++ ) {
					if ( ( (SearchItem)( (ListBoxItem)this.listResult.Items[i] ).Content ).Category == "webhead" ) {
						pos = i;
						break;
					}
				}
				if ( pos == -1 && this.listResult.Items.Count > 0 && ( (SearchItem)( (ListBoxItem)this.listResult.Items[this.listResult.Items.Count - 1] ).Content ).Category == "init" ) {
					pos = this.listResult.Items.Count - 1;
				}
			} else if ( cate == "web" ) {
				if ( this.listResult.Items.Count > 0 && ( (SearchItem)( (ListBoxItem)this.listResult.Items[this.listResult.Items.Count - 1] ).Content ).Category == "init" ) {
					pos = this.listResult.Items.Count - 1;
				}
			}
			if(pos==-1)
			{
				pos = this.listResult.Items.Count;
			}

			string head_cate = cate + "head";

			SearchItem head_item = new SearchItem();
			head_item.Title = this.List_GetHeadName(cate);
			head_item.Category = head_cate;
			head_item.HasMore = moredata;

			lvi = new ListBoxItem();
			lvi.Template = this.FindResource("TemplateForHeadItem") as ControlTemplate;
			lvi.ContentTemplate = this.FindResource("SearchItemHead") as DataTemplate;
			lvi.Content = head_item;
			lvi.Height = HEIGHT_FOR_LIST_ITEM_HEAD;

			this.listResult.Items.Insert(pos, lvi);
			return pos;
		}

		/// <summary>
		/// Any category other than "app" or "web" gets the same name as "file".
		/// </summary>
		private string List_GetHeadName(string cate)
		{
			switch (cate)
			{
				case "app":
					return "应用";
				case "web":
					return "搜索推荐";
				case "file":
					return "文档";
				default:
					return "文档";
			}
		}


		/// <summary>
		/// Records that the panel has been used and withdraws a pending hide, on the first key up
		/// only; WindowShow_Init reattaches the handler for the next showing.
		/// </summary>
		private void TxtInput_KeyUp(object sender, KeyEventArgs e)
		{
			//让悬窗隐藏时间重新计时，有了输入操作
			this.hasWorked = true;
			this.CancelHiding();
            LogHelper.Debug("TxtInput_KeyUp "+e.Key.ToString());
			//只让第一次编辑时的KeyUp起作用
			this.txtInput.KeyUp -= this.TxtInput_KeyUp;
		}

        /// <summary>
        /// The mic button is hidden once there is text; nothing here shows it again when the text
        /// is cleared.
        /// </summary>
        private void txtInput_TextChanged(object sender, TextChangedEventArgs e)
        {
			if(txtInput.Text.Length > 0)
            {
				btnMic.Visibility = Visibility.Hidden;
			}


            LogHelper.Debug("txtInput_TextChanged:" + txtInput.Text);
            this.hasWorked = true;
			// Once the user types, hiding no longer hands focus back to the earlier window.
			itr_last_window = IntPtr.Zero;
			Search_Data();
			bool canceled = this.CancelHiding();
            LogHelper.Debug("取消隐藏" + canceled.ToString());
            Action x = BigData_ReportText;
            // The report is delayed 3 s and reads the text as it is at that moment, so text that
            // has been cleared by then is not reported.
            DelayWorker.DelayInvoke(3000, x);
        }

        private void BigData_ReportText()
        {
            if (txtInput.Text.Length > 0)
            {
                BigDataMethod.clickEvent(BigDataEvritraWelcomePageEvent.在搜索框内输入, "content", txtInput.Text);
            }
		}

        /// <summary>
        /// The web, keyword and app searches start at once on every edit, while the file search is
        /// debounced: typing "abc" quickly starts three app searches but one file search, 200 ms
        /// after the "c".
        /// </summary>
        private void Search_Data()
        {
			TextBox tb = txtInput;
			LogHelper.WriteLog("text_changed " + tb.Text);
			this.StartWebTask(tb.Text);
            this.StartWebKeywordsTask(tb.Text);
            this.StartAppTask(tb.Text);
			this.file_search_delay_timer.Stop();
			this.file_search_delay_timer.Start();
		}

		private void Work_app_DoWork(object sender, TaskDataArg e)
		{
			string keyword = e.Param.ToString();
			// Blank or whitespace-only text returns an empty list without querying the engine; the
			// completion handler then removes the app section.
			if (string.IsNullOrEmpty(keyword.Trim()))
			{
				e.Result = new List<SearchItem>();
				return;
			}

			LogHelper.WriteLog("Work_file_DoWork  app " + keyword);
			ISearchEngin ise = EnginFactory.GetAppEngine();
			List<SearchItem> result = new List<SearchItem>();
			ise.SearchText(keyword, ref result);
			e.Result = result;
			LogHelper.WriteLog("Work_file_DoWork  app  " + result.Count.ToString());
		}

		private void Work_app_RunWorkerCompleted(object sender, TaskDataArg e)
		{
			List<SearchItem> li = e.Result as List<SearchItem>;
			// Apps go at the top with three rows visible and no cap on the row count.
			this.List_Update("app", NUM_DISPLAY_BASE, li);
		}

		private void Work_web_DoWork(object sender, TaskDataArg e)
		{
			string keyword = e.Param.ToString();
			// Blank text gives an empty list, which empties the web rows; the header stays while
			// CMS rows remain.
			if (string.IsNullOrEmpty(keyword.Trim()))
			{
				e.Result = new List<SearchItem>();
				return;
			}

			LogHelper.WriteLog("Work_file_DoWork  web " + keyword);
			ISearchEngin ise = EnginFactory.GetWebEngine();
			List<SearchItem> result = new List<SearchItem>();
			ise.SearchText(keyword, ref result);
			e.Result = result;
			LogHelper.WriteLog("Work_file_DoWork  web  " + result.Count.ToString());
		}

		private void Work_web_RunWorkerCompleted(object sender, TaskDataArg e)
		{
			List<SearchItem> li = e.Result as List<SearchItem>;
			foreach (SearchItem item in li)
			{
				item.ICO = "../SkinImage/Search/website.png";
			}
			// Five web rows are visible at first and the section is capped at WEBSITE_SUM_COUNT;
			// collapsing through the header checkbox later leaves NUM_DISPLAY_BASE rows visible.
			this.List_Update_Web("web", 5, li, WEBSITE_SUM_COUNT);
		}

		/// <summary>
		/// 开始检索本地文档，如果有多个线程同时在检索，
		/// 则要退出其他线程，只保留当前的检索任务
		/// </summary>
		private void Work_file_DoWork(object sender, TaskDataArg e)
		{
			string keyword = e.Param.ToString();
			// Blank text gives an empty list without querying the engine, which removes the file
			// section or shows the "init" panel while the database is not ready.
			if (string.IsNullOrEmpty(keyword.Trim()))
			{
				e.Result = new List<SearchItem>();
				return;
			}

			LogHelper.WriteLog("Work_file_DoWork  file" + keyword);
			ISearchEngin ise = EnginFactory.GetLocalFileEngine();
			List<SearchItem> result = new List<SearchItem>();
			ise.SearchText(keyword, ref result);
			e.Result = result;
			LogHelper.WriteLog("Work_file_DoWork  result" + result.Count.ToString());
		}


		/// <summary>
		/// 后台检索完文档
		/// </summary>
		public void Work_file_RunWorkerCompleted(object sender, TaskDataArg e)
		{
			List<SearchItem> li = e.Result as List<SearchItem>;

			//只为前 20 条数据生成icon
			for (int i = 0; i < li.Count && i < 20; i++)
			{
				SearchItem item = li[i];
				item.ICO = FileIconHelper.GetFileIconFromSys(item.FilePath);
			}
			this.List_Update("file", NUM_DISPLAY_BASE, li, 20);
		}

		private void btnClose_Click(object sender, RoutedEventArgs e)
		{
            EvritraBusiness.SearchPanelQuit();
		}

		/// <summary>
		/// 启动一个应用检索任务
		/// </summary>
		/// <param name="text"></param>
		private void StartAppTask(string text)
		{
            this.work_app.StartAsync( text );
		}

		/// <summary>
		/// 启动一个网页检索任务
		/// </summary>
		/// <param name="text"></param>
		private void StartWebTask(string text)
		{
            this.work_web.StartAsync( text );
		}
        private void StartWebKeywordsTask(string text)
        {
            this.work_web_Keyword.StartAsync(text);
        }
        /// <summary>
        /// 启动一个本地文档检索任务
        /// </summary>
        /// <param name="text"></param>
        private void StartFileTask(string text)
        {
            this.work_file.StartAsync( text );
		}

        /// <summary>
        /// 当前选项改变 弃用
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void listResult_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
        }


        private void btnGo_Click(object sender, RoutedEventArgs e)
        {
            // Selects row 0, which is normally a section header, and scrolls to it before
            // rerunning all searches for the current text.
            if (this.listResult.Items.Count > 0)
            {
                this.listResult.SelectedIndex = 0;
                this.listResult.ScrollIntoView(this.listResult.SelectedItem);
            }
            this.Search_Data();
        }

        /// <summary>
        /// Chooses the layout from the input and the list. Empty text with 7 favourites gives
        /// Less_TwoRow; text with rows gives More; text with no rows gives None. List updates queue
        /// this call, so it sees the final item count.
        /// </summary>
        private void UI_Layout_Data_New()
        {

            uiLayout basedata = uiLayout.Less;
            if (string.IsNullOrEmpty(this.txtInput.Text))
            {
                if (FavManager.GetIntance().GetFavCount() > 6)
                {
                    basedata = uiLayout.Less_TwoRow;
                }
                else
                {
                    basedata = uiLayout.Less;
                }
            }
            else if (this.listResult.Items.Count > 0)
            {
                basedata = uiLayout.More;
            }
            else
            {
                basedata = uiLayout.None;
            }

            UI_Layout_Data(basedata);
        }

        private void UI_Layout_Data(uiLayout basedata)
		{
			// Returns at once when the layout is unchanged, so the height is reapplied only on a
			// layout change; WebExt_Layout calls UI_Layout_Data_Height directly for the same
			// reason.
			if (this.m_layout == basedata)
			{
				return;
			}
			this.m_layout = basedata;
			try
			{
				if (this.m_layout == uiLayout.Less)
				{
					this.listResult.Visibility = Visibility.Collapsed;
					this.tabFavDock.Visibility = Visibility.Visible;
					this.txtNone.Visibility = Visibility.Collapsed;
				}
				else if(this.m_layout == uiLayout.Less_TwoRow)
                {
					this.listResult.Visibility = Visibility.Collapsed;
					this.tabFavDock.Visibility = Visibility.Visible;
					this.txtNone.Visibility = Visibility.Collapsed;

				}
				else if (this.m_layout == uiLayout.More)
				{
					this.listResult.Visibility = Visibility.Visible;
					this.tabFavDock.Visibility = Visibility.Collapsed;
					this.txtNone.Visibility = Visibility.Collapsed;

					// 向上增加位移，保证底端目录在底端区域显示不完全的问题
					if (this.Top + this.Height > SystemParameters.WorkArea.Height)
					{ 

						WndHelper.TieWnd(this, MainWindow.GetInstance(), true);
					}
				}
				else
				{
					this.listResult.Visibility = Visibility.Collapsed;
					this.tabFavDock.Visibility = Visibility.Collapsed;
					this.txtNone.Visibility = Visibility.Visible;
				}

				UI_Layout_Data_Height(web_isextend);
			}
			catch (Exception e)
			{
				LogHelper.WriteLog("跨线程异常" + e?.ToString());

			}
		}

        /// <summary>
        /// 剪枝版本下 控制窗体高度
        /// </summary>
        /// <param name="webisextend"></param>
        protected void UI_Layout_Data_Height(bool webisextend)
		{
			if (ui_layout_main)
			{
				
				if (this.m_layout == uiLayout.Less)
				{
					if(webisextend)
                    {
						this.Height = this.MinHeight = HEIGH_LAYOUT_LESS_WEB;
					}else
                    {
						this.Height = this.MinHeight = HEIGH_LAYOUT_LESS;

					}
				}
				else if (this.m_layout == uiLayout.Less_TwoRow)
				{
					if (webisextend)
					{
						this.Height = this.MinHeight = HEIGH_LAYOUT_LESS_WEB_TWO;
					}
					else
					{
						this.Height = this.MinHeight = HEIGH_LAYOUT_LESS_TWO;

					}
				}
				else if (this.m_layout == uiLayout.More)
				{
					this.Height = this.MinHeight = HEIGH_LAYOUT_MORE;
				}
				else
				{
					this.Height = this.MinHeight = HEIGH_LAYOUT_MORE;

				}
			}
			else
			{
				
				if (this.m_layout == uiLayout.Less)
				{
					this.Height = this.MinHeight = HEIGH_LAYOUT_LESS;
				}
				else if (this.m_layout == uiLayout.Less_TwoRow)
				{
					this.Height = this.MinHeight = HEIGH_LAYOUT_LESS_TWO;
				}
				else if (this.m_layout == uiLayout.More)
				{
					this.Height = this.MinHeight = HEIGH_LAYOUT_MORE;
				}
				else
				{
					this.Height = this.MinHeight = HEIGH_LAYOUT_MORE;
				}
			}
        }

        /// <summary>
        /// 收藏项列表按钮右键下拉菜单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Opens the delete popup for a favourite button. System items get the popup only when
            // their command is cmd_gamecenter or cmd_video.
            ButtonBase btn = sender as ButtonBase;
            ItemInfo item = btn.Content as ItemInfo;
            if (item == null)
            {
                return;
            }

            try
            {
                if (FavManager.IsSystemItemInfo(item))
                {
					if(item.Command!="cmd_gamecenter" && item.Command !="cmd_video")
                    {
						return;
                    }
                }

                this.pop1.PlacementTarget = btn;
                this.pop1.VerticalOffset = -10;
				this.pop1.HorizontalOffset = 5;
				// The button is stored in the popup's Tag so ListViewItem_MouseLeftButtonUp knows
				// which favourite to delete.
				this.pop1.Tag = sender;
                this.pop1.IsOpen = true;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("Btn_MouseRightButtonUp" + ex.Message);

            }
        }

        /// <summary>
        /// The rebuild is queued on the window's dispatcher, so it runs on the UI thread whichever
        /// thread raises the event.
        /// </summary>
        private void TextSearchView_OnDisplayItemChanged()
        {
			this.Dispatcher.BeginInvoke(new Action(
				delegate ()
				{
					LoadFavLinks();
					UI_Layout_Data_New();
				}
				));
        }

        /// <summary>
        /// Returns true as soon as one item has category p_webext; an empty list gives false.
        /// </summary>
        private bool HasWebExtIcon(List<ItemInfo> displayList)
        {
            foreach(ItemInfo info in displayList )
            {
				if (info.Category == "p_webext")
					return true;
            }
			return false;
        }

		/// <summary>
		/// Rebuilds spLinks from the display list, reusing an existing button when its ItemInfo is
		/// a dictionary key, so a reused p_webext checkbox keeps its checked state. Two children
		/// with equal ItemInfo would make Dictionary.Add throw.
		/// </summary>
		private void LoadFavLinks()
        {
            List<ItemInfo> displayList = new List<ItemInfo>();
            displayList.AddRange(FavManager.GetIntance().GetDisplayList());
			hasWebExtFavLink = HasWebExtIcon(displayList);
			ckWebExt.Visibility = hasWebExtFavLink ? Visibility.Visible : Visibility.Hidden;
			
			Dictionary<ItemInfo, ButtonBase> itemInfoDic = new Dictionary<ItemInfo, ButtonBase>();
            for (int i = 0; i < spLinks.Children.Count; i++)
            {
                ItemInfo itemInfo = (spLinks.Children[i] as ButtonBase).Content as ItemInfo;
                if (itemInfo != null)
                {
                    itemInfoDic.Add(itemInfo, spLinks.Children[i] as ButtonBase);
                }
            }

            // Every child is removed before re-adding, because a reused button can have only one
            // parent and must be detached before it is added again.
            spLinks.Children.Clear();
			foreach (var item in displayList)
			{
				ButtonBase btn=null;
				if(item.Category=="p_webext")
                {
					btn = null;
					if (!itemInfoDic.TryGetValue(item, out btn))
                    {
                        btn = new CheckBox();
                        btn.Style = this.Resources["CheckBox_XiangXiu_Style"] as Style;
                        btn.Content = item;
                        // Only newly created checkboxes are registered with WebButtonManager;
                        // reused ones were registered when they were created.
                        WebButtonManager.AddButton(btn as CheckBox);
                    }
                }
				else
                {
					btn = null;
					if (!itemInfoDic.TryGetValue(item, out btn))
                    {
                        btn = new Button();
                        btn.Content = item;

                        if (!string.IsNullOrEmpty(item.IcoHover))
                        {
                            btn.Style = this.Resources["linkBtn_For_Add"] as Style;
                        }
                        else
                        {
                            btn.Style = this.Resources["linkBtn"] as Style;
                        }

                    }
					
				}


                // Removing before adding keeps reused buttons at one Click and one
                // MouseRightButtonUp subscription each.
                btn.Click -= FavBtn_Click;
				btn.Click += FavBtn_Click;
				btn.MouseRightButtonUp -= Btn_MouseRightButtonUp;
				btn.MouseRightButtonUp += Btn_MouseRightButtonUp;
				btn.ToolTip = item.Title;
				// The buttons' templates bind Title and IcoHover against the DataContext.
				btn.DataContext = item;
				this.spLinks.Children.Add(btn);
			}

			itemInfoDic.Clear();
		}

		private void WebExt_UnChecked(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Runs the item's command with its parameter on the dispatcher, after the Checked event
        /// has finished.
        /// </summary>
        private void WebExt_Checked(object sender, RoutedEventArgs e)
		{
            
            ItemInfo item = (sender as ButtonBase).Content as ItemInfo;
            if (item == null)
            {
                return;
            }
            Action<string, string> exec = EvritraBusiness.RunCommand;
            this.Dispatcher.BeginInvoke(exec, item.Command, item.Param);

        }

        /// <summary>
        /// Handles a favourite click, with cmd_add checked first, then p_webext, then system items,
        /// then p_web and p_app, and finally any other item. Any exception is logged and dropped.
        /// </summary>
        private void FavBtn_Click(object sender, RoutedEventArgs e)
        {
            ItemInfo item = (sender as ButtonBase).Content as ItemInfo;
            if(item == null)
            {
                return;
            }
			try
			{
                if (item.Command == "cmd_add")
                {
                    BigDataMethod.clickEvent(BigDataEvritraWelcomePageEvent.添加到收藏);
                    FavEditView view = new FavEditView();
                    view.ShowDialog();
                }
                else if(item.Category=="p_webext")
                {
					// WebButtonManager handles the click and calls WebExt_Layout_ForWebExt when
					// the extension state has to follow.
					WebButtonManager.ClickButton(sender as CheckBox, WebExt_Layout_ForWebExt);
				}
                else if (FavManager.IsSystemItemInfo(item))
                {
                    if (item.Category == "p_lva")
                    {
                        BigDataMethod.clickEvent(BigDataEvritraWelcomePageEvent.语音设置);
                    }
                    else if (item.Category == "p_gamecenter")
                    {
                        BigDataMethod.clickEvent(BigDataEvritraWelcomePageEvent.游戏中心);
                    }
                    else if (item.Category == "p_video")
                    {
                        BigDataMethod.clickEvent(BigDataEvritraWelcomePageEvent.联想视频);
                    }
                    else if (item.Category == "p_gamesetting")
                    {
                        BigDataMethod.clickEvent(BigDataEvritraWelcomePageEvent.游戏设置);
                    }
                    // System-item commands are queued on the dispatcher; the other branches call
                    // RunCommand directly.
                    Action<string, string> exec = EvritraBusiness.RunCommand;
                    this.Dispatcher.BeginInvoke(exec, item.Command, item.Param);

				}
                else if (item.Category == "p_web")
                {
                    // One specific title also reports an extra search event before the shared tag
                    // click event.
                    if (item.Title == "百度")
                    {
                        BigDataMethod.reportEvent(BigDataEvritraWelcomePageEvent.打开百度搜索, "content", "", "channel", "收藏夹");
                    }
                    BigDataMethod.clickEvent(BigDataEvritraWelcomePageEvent.快捷标签, "content", "网页+" + item.Title);
                    EvritraBusiness.RunCommand("cmd_web", item.Command);

                }
                else if (item.Category == "p_app")
                {
                    BigDataMethod.clickEvent(BigDataEvritraWelcomePageEvent.快捷标签, "content", "应用+" + item.Title);
                    EvritraBusiness.RunCommand("cmd_app", item.Command);
				}
                else
                {
                    BigDataMethod.clickEvent(BigDataEvritraWelcomePageEvent.快捷标签, "content", item.Title);
                    EvritraBusiness.RunCommand(item.Command, item.Param);
				}
            }
			catch(Exception ex)
			{
				LogHelper.WriteLog("FavBtn_Click" + ex.Message);
			}
		}

        private void linkMenu_Selected(object sender, RoutedEventArgs e)
        {
         
          
        }

        /// <summary>
        /// Closes the popup, then acts only when the chosen menu row's Tag reads "del". A p_webext
        /// favourite is removed from WebButtonManager before FavManager deletes the item.
        /// </summary>
        private void ListViewItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.pop1.IsOpen = false;

            if(linkMenu.SelectedIndex < 0)
            {
                return;
            }

            ListBoxItem item = (ListBoxItem)linkMenu.SelectedItem;
            if (item.Tag == null)
            {
                return;
            }
            if (item.Tag.ToString() == "del")
            {
                ButtonBase btn = (ButtonBase)this.pop1.Tag;
                ItemInfo itemInfo = btn.Content as ItemInfo;
				if(itemInfo.Category=="p_webext")
                {
					WebButtonManager.RemoveButton(btn as CheckBox, WebExt_Layout_ForWebExt, web_isextend);
                }
                FavManager.GetIntance().DeleteItem(itemInfo);
            }
        }

        private void linkMenu_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
         
        }

        /// <summary>
        /// DragMove returns only when the drag ends, so dragmoveEnd runs after the window has been
        /// released.
        /// </summary>
        private void Grid_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
                this.dragmoveEnd();

				
			}
        }

		protected virtual void dragmoveBegin()
        {

        }

		protected virtual void dragmoveEnd()
        {
		}



		private void Window_MouseEnter(object sender, MouseEventArgs e)
		{
			LogHelper.WriteLog("TextSearch\tWindow_MouseEnter \t\t" + currentState);

            //鼠标在上方的时候，不得隐藏悬窗
            this.CancelHiding();
		}

		/// <summary>
		/// The decision is queued at ApplicationIdle, so it runs after pending input and layout
		/// work, when the cursor position and activation state have settled.
		/// </summary>
		private void Window_MouseLeave(object sender, MouseEventArgs e)
		{
			LogHelper.WriteLog("TextSearch\tWindow_MouseLeave + >>" + currentState);
			LogHelper.WriteLog("is mouse pos1 " + Mouse.GetPosition(( (IInputElement)this )).ToString());
			POINT pm;
			pm = default(POINT);
			WindowsHelper.GetCursorPos(out pm);
			LogHelper.WriteLog("is mouse point " + pm.x.ToString() + "," + pm.y.ToString());
            //对方法进行封装
            this.Dispatcher.BeginInvoke(new Action(DealwithMouseLeave), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
		}

		/// <summary>
		/// Only an unused panel (hasWorked false) auto-hides on mouse leave. It also stays open
		/// when the browser is active, when the popup is open, or when the cursor is still inside
		/// the window bounds.
		/// </summary>
		private void DealwithMouseLeave()
        {

			if (this.hasWorked == false)
            {
				//是否是目前活动窗口
				emActive active = this.checkIsActive();
				if(active==emActive.WebBrowser)
                {
					return;
                }
				if(pop1.IsOpen)
                {
					return;
				}
				POINT pm;
				pm = default(POINT);
				WindowsHelper.GetCursorPos(out pm);
				LogHelper.WriteLog("is mouse point2 " + pm.x.ToString() + "," + pm.y.ToString());
                Point p = new Point(pm.x, pm.y);
				// GetCursorPos gives screen pixels, and PointFromScreen converts them to window
				// coordinates for the RenderSize test; a leave event with the cursor still inside
				// the bounds is ignored.
				Point innerP = PointFromScreen(p);

				LogHelper.WriteLog("is mouse innerp " + innerP + (new Rect( RenderSize ).Contains( innerP )) );

				if (new Rect(this.RenderSize).Contains(innerP))
                {
					return;//在区域内，则不做处理
				}

				LogHelper.WriteLog("鼠标离开,2s后消失 " + active.ToString());
				LogHelper.WriteLog("is mouse pos " + Mouse.GetPosition(( (IInputElement)this )).ToString());
				LogHelper.WriteLog("is RenderSize " + ( new Rect(RenderSize) ).ToString() + ( new Rect( RenderSize ).Contains( Mouse.GetPosition( this ) ) ) );
				LogHelper.WriteLog("is mouse over " + IsMouseOver.ToString() + " , " + ucwebbrowser.IsWebOver());
                LogHelper.WriteLog("is front wind " + WindowsHelper.GetForegroundWindow().ToInt32().ToString("X"));

				//鼠标离开，时间足够，则隐藏
				Action<EmHideReason> action = AnimatHide;
				// The hide is delayed so that MouseEnter or a click can withdraw it through
				// CancelHiding.
				DelayWorker.DelayInvoke( TIME_LEAVE_WINDOWN_HIDE, action, EmHideReason.MouseLeave );
			}
		}

		/// <summary>
		/// Any mouse press on the window withdraws a pending delayed hide.
		/// </summary>
		private void Window_PreviewMouseDown( object sender, MouseButtonEventArgs e ) {
			CancelHiding();
		}

		/// <summary>
		/// The first Escape clears non-empty text and keeps focus; an Escape on an empty box hides
		/// the panel 100 ms later with reason Force.
		/// </summary>
		private void TextSearchView_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Escape)
			{
				if (this.txtInput.Text.Length > 0)
				{
					this.txtInput.Clear();
					this.txtInput.Focus();
					return;
				}
				Action<EmHideReason> action = AnimatHide;
                DelayWorker.DelayInvoke(100, action, EmHideReason.Force);
			}
		}

		[System.Obsolete]
		private void Window_Activated(object sender, EventArgs e)
		{
			// Records the activation time that DealwithDeactive compares against.
			LogHelper.WriteLog("text search Window_Activated \t[" + currentState);
			this.isquickActive = true;
			lastActiveTime = DateTime.Now;
		}

        void Current_Deactivated(object sender, EventArgs e)
        {
            LogHelper.WriteLog("Current_Deactivated");
        }


		/// <summary>
		/// Queued at Send priority, the highest dispatcher priority, so the deactivation check runs
		/// before other queued work.
		/// </summary>
		private void Window_Deactivated(object sender, EventArgs e)
		{
			this.Dispatcher.BeginInvoke( new Action(DealwithDeactive),System.Windows.Threading.DispatcherPriority.Send);
		}

		/// <summary>
		/// The panel is checked first, then the browser's own window; anything else counts as None,
		/// which lets DealwithDeactive hide the panel.
		/// </summary>
		private emActive checkIsActive()
        {
			if(WindowsHelper.IsActive(this))
            {
				return emActive.SearchView;
            }

			if(ucwebbrowser.IsWndActived() )
            {
				return emActive.WebBrowser;
            }

			//其他窗口触发的时候，还是要关闭
			return emActive.None;
		}

		/// <summary>
		/// 失去激活时的事件处理
		/// </summary>
		private void DealwithDeactive()
		{
			
			// Decides whether losing activation hides the panel; it returns early when the panel
			// or its browser is still the active window.
			LogHelper.WriteLog("Logme force windows..."+WindowsHelper.GetForegroundWindow().ToInt32().ToString("X"));
			LogHelper.WriteLog("force \t[" + ucwebbrowser.IsFocused);
            LogHelper.WriteLog("force2 \t[" + ucwebbrowser.CheckWndFocused());

		

			if (IS_HIDE_WHEN_DEATIVE == false)
			{
				return;
			}
			{
				//是否是目前活动窗口
				emActive active = this.checkIsActive();
				if (active != emActive.None)
				{
					LogHelper.Debug("窗口关闭被取消,当前激活的窗口是"+active.ToString());
					return;
				}

			}

			// From here on the panel is going away: a late show completion or MakeInputForce will
			// not take focus, and the hide will not hand focus back.
			this.isquickActive = false;
			this.isCancelShowing = true;
			itr_last_window = IntPtr.Zero;
			LogHelper.WriteLog("text search Window_Deactivated \t[" + currentState);

			TimeSpan ts = DateTime.Now - this.lastActiveTime;
			// A gap under 400 ms since activation is only logged; the hide goes ahead anyway.
			if (ts.TotalMilliseconds < 400)
			{
				LogHelper.WriteLog("time too short");
			}

            // A running show animation is stopped before the hide is requested.
            if (this.currentState == EmUIState.Showing)
            {
                LogHelper.WriteLog("sbWindowShow.Stop()");
                this.sbWindowShow.Stop();
            }
            On_Window_Deactivated();

        }

		/// <summary>
		/// 失去激活时的事件处理
		/// </summary>
		protected virtual void On_Window_Deactivated()
		{
			LogHelper.WriteLog("hide window");

			AnimatHide(EmHideReason.Deactive);
		}

		/// <summary>
		/// Hides with reason Deactive when the panel has been marked inactive or the application is
		/// no longer active, stopping a running show animation first.
		/// </summary>
		private void Deactive_Check()
        {
		
			LogHelper.WriteLog("Deactive_Check  " + isquickActive.ToString() + " " + WindowsHelper.ApplicationIsActivated().ToString());

			if (isquickActive == false || WindowsHelper.ApplicationIsActivated() == false)
			{
				if (this.currentState == EmUIState.Showing)
				{
					LogHelper.WriteLog("sbWindowShow.Stop() 2");
					this.sbWindowShow.Stop();

				}
				LogHelper.WriteLog("hide window 2");

				AnimatHide(EmHideReason.Deactive);
			}
		}

		/// <summary>
		/// The south-west thumb grows the window leftwards: a HorizontalChange of -10 adds 10 to
		/// Width and moves Left by -10, so the right edge stays put. At or below the minimum, the
		/// size is set one unit above it so the next drag passes the &gt; checks again.
		/// </summary>
		private void Thumb_DragDelta_SW(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
		{

			if (this.Width > this.MinWidth)//判断是否可以缩小
			{
				if (this.Width - e.HorizontalChange > this.MinWidth)
				{
					this.Width -= e.HorizontalChange;
					this.Left += e.HorizontalChange;
				}
			}
			else
			{
				this.Width = this.MinWidth+1;//让它别消失
			}

			if (this.Height > this.MinHeight)//判断是否可以缩小
			{
				if (this.Height + e.VerticalChange > this.MinHeight)
				{
					this.Height += e.VerticalChange;
				}
			}
			else
			{
				this.Height += 1;//让它别消失
			}
			Console.WriteLine($"Width-{Width},Height-{Height}");

		}

		/// <summary>
		/// The south-east thumb grows the window to the right and downwards; Left is not touched,
		/// and the same one-unit nudge keeps the size above the minimum.
		/// </summary>
		private void Thumb_DragDelta_SE(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
		{
			if (this.Width > this.MinWidth)//判断是否可以缩小
			{
				if (this.Width + e.HorizontalChange > this.MinWidth)
				{
					this.Width += e.HorizontalChange;
				}
			}
			else
			{
				this.Width = this.MinWidth+1;//让它别消失
			}

			if (this.Height > this.MinHeight)//判断是否可以缩小
			{
				if (this.Height + e.VerticalChange > this.MinHeight)
				{
					this.Height += e.VerticalChange;
				}
			}
			else
			{
				this.Height += 1;//让它别消失
			}
		}

		/// <summary>
		/// Walks up at most three parents from the header checkbox to find its ListBoxItem, reports
		/// which header was clicked, then changes visibility of the rows below it until the next
		/// header or "init" row.
		/// </summary>
		private void checkBox_Unfold_Checked(object sender, RoutedEventArgs e)
		{
			CheckBox checkBox = sender as CheckBox;//找到checkbox按钮
			DependencyObject parentObject = VisualTreeHelper.GetParent(sender as FrameworkElement);//从按钮获得父类
			for (int depth = 0; depth < 3 && !(parentObject is ListBoxItem); depth++)
			{
				parentObject = VisualTreeHelper.GetParent(parentObject);
			}
			ListBoxItem listBoxItem = parentObject as ListBoxItem;//获得列表
			SearchItem item = GetSearchItem(listBoxItem);
			if (item == null)
			{
				return;
			}
            switch (item.Category)
            {
				case "apphead":
					BigDataMethod.clickEvent(BigDataEvritraWelcomePageEvent.点击应用标题行);
					break;
				case "filehead":
					BigDataMethod.clickEvent(BigDataEvritraWelcomePageEvent.点击文档标题行);
					break;
				case "webhead":
					BigDataMethod.clickEvent(BigDataEvritraWelcomePageEvent.点击网址推荐标题行);
					break;
			}
			// Checked shows every row of the section; unchecked shows the first NUM_DISPLAY_BASE
			// rows. For example, five rows unchecked leave rows 0-2 visible and rows 3-4
			// collapsed.
			bool hideOrShow = checkBox.IsChecked.Value;//确定状态
			const Int32 showCount = NUM_DISPLAY_BASE;//基准显示数目
			int listnum = this.listResult.Items.IndexOf(listBoxItem) + 1;//从下一个开始，除非另一个表头为止
			int li = 0;
			while (listnum < listResult.Items.Count)
			{
				ListBoxItem lbi = (ListBoxItem)listResult.Items[listnum];
				SearchItem lbisi = lbi.Content as SearchItem;
				if (lbisi == null || IsHeaderItem(lbisi))
				{
					break;
				}
				if (!hideOrShow && li >= showCount)
				{
					lbi.Visibility = Visibility.Collapsed;//隐藏多余的条目
				}
				else
				{
					lbi.Visibility = Visibility.Visible;
				}
				++listnum;
				++li;
			}

		}

        /// <summary>
        /// 重新激活当前输入窗口
        /// </summary>
        protected void Wnd_Activate()
        {
            // Brings the panel's window to the front through WindowsHelper.
            WindowsHelper.SetWindowToFront_PCM(new WindowInteropHelper(this).Handle);
        }

        /// <summary>
        /// Enter is reported every time but runs a search at most once per timeValue milliseconds
        /// of KeyEventArgs.Timestamp. For example, presses at 10000, 11000 and 11600 ms run at
        /// 10000 and 11600; the 11000 press is ignored because lastTimeStamp changes only when a
        /// search runs.
        /// </summary>
        private void txtInput_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                BigDataMethod.clickEvent(BigDataEvritraWelcomePageEvent.搜索框回车, "content", "enter");

                Int32 timeStamp = e.Timestamp;
                if (timeStamp - (this.lastTimeStamp) > timeValue )  
                {
                    SearchContentKeyEnter(this.txtInput.Text);
                    this.lastTimeStamp = timeStamp;
                }
            }
            else if (e.Key == Key.Down)
            {
                SearchContentMoveNext(true);
            }
            else if (e.Key == Key.Up)
            {
                SearchContentMoveNext(false);
            }
        }

        /// <summary>
        /// Blank text does nothing. With no selection, or with a header or "init" row selected, the
        /// typed text goes to web search; otherwise the selected row's action runs.
        /// </summary>
        private void SearchContentKeyEnter(string text)
		{
			//当前位置=-1 搜索输入框内容
			if (text.Trim().Length == 0)
			{
				return;
			}
			SearchItem selectSI = null;
			if (listResult.SelectedIndex != -1)
			{
				selectSI = GetSearchItem((ListBoxItem)listResult.SelectedItem);
			}


			if (listResult.SelectedIndex == -1 || IsHeaderItem(selectSI))
			{
				RunWebSearch(this.txtInput.Text);
			}
			else
			{
				RunSearchItem(selectSI);
			}
		}

		/// <summary>
		/// Headers are categories ending in "head", plus the "init" row; a null item counts as a
		/// body row.
		/// </summary>
		private bool IsHeaderItem(SearchItem si)
		{
            if (si == null)
            {
				return false;
            }
			return si.Category.EndsWith("head") || si.Category == "init"; ;
		}

		private bool IsHeaderItem(ListBoxItem lvi)
		{
            if (lvi == null)
            {
				return false;
            }
			SearchItem si = (SearchItem)lvi.Content;
			return IsHeaderItem(si);
		}

		/// <summary>
		/// Casts the row's Content to SearchItem.
		/// </summary>
		private SearchItem GetSearchItem(ListBoxItem lvi)
		{
			return (SearchItem)lvi.Content;
		}

		/// <summary>
		/// Returns null for an empty list, so callers can test for the trailing "init" row without
		/// checking the count.
		/// </summary>
		private SearchItem GetLastSearchItem()
		{
			if (listResult.Items.Count == 0)
			{
				return null;
			}
			return GetSearchItem((ListBoxItem)listResult.Items[listResult.Items.Count - 1]);
		}

		/// <summary>
		/// Down starts one row below the selection (at most the last row) and moves down past
		/// collapsed rows and header rows. If none is found the index ends at Count and the
		/// selection stays. For example, with no selection and [apphead, app1], it starts at 0,
		/// skips the header and selects row 1.
		/// </summary>
		private void SearchContentMoveNext(bool next)
		{
			if (next)
			{
				int selectedIndex = System.Math.Min(listResult.Items.Count - 1, listResult.SelectedIndex + 1);
				{
                    for (; selectedIndex >= 0 && selectedIndex < listResult.Items.Count; selectedIndex++)
                    {
						ListBoxItem listBoxItem = (ListBoxItem)listResult.Items[selectedIndex];
						if (null != listBoxItem && listBoxItem.Visibility != Visibility.Collapsed && IsHeaderItem(listBoxItem)==false)
                        {
							break;
                        }
                    }


				}
				if (0 <= selectedIndex && selectedIndex < listResult.Items.Count)
				{
					listResult.SelectedIndex = selectedIndex;
					listResult.ScrollIntoView(listResult.SelectedItem);
				}
			}
			else
			{
				// Up starts at max(1, selection - 1) and moves up past collapsed rows and header
				// rows, selecting nothing if it reaches -1. Starting from row 1 it tests row 1
				// itself, so the first body row stays selected beneath a leading header.
				int selectedIndex = System.Math.Max(1, listResult.SelectedIndex - 1);
				{
					for (; selectedIndex >= 0 && selectedIndex < listResult.Items.Count; selectedIndex--)
					{
						ListBoxItem listBoxItem = (ListBoxItem)listResult.Items[selectedIndex];
						if (null != listBoxItem && listBoxItem.Visibility != Visibility.Collapsed && IsHeaderItem(listBoxItem) == false)
						{
							break;
						}
					}


				}
				if (0 <= selectedIndex && selectedIndex < listResult.Items.Count)
				{
					listResult.SelectedIndex = selectedIndex;
					listResult.ScrollIntoView(listResult.SelectedItem);
				}
			}
		}

		/// <summary>
		/// Runs the action of a clicked result row; RunSearchItem ignores null content.
		/// </summary>
		private void Lvi_Click(object sender, RoutedEventArgs e)
		{
			ListBoxItem lvi = sender as ListBoxItem;
			if (lvi != null)
			{
				SearchItem si = lvi.Content as SearchItem;
				RunSearchItem(si);
			}
		}

        /// <summary>
        /// Runs the row's action as soon as the button goes down. Presses within 30 px of the row's
        /// right edge are left to the buttons there: with an ActualWidth of 300, any X above 270 is
        /// ignored.
        /// </summary>
        private void listResult_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
			ListBoxItem item = ItemsControl.ContainerFromElement((ItemsControl)listResult, e.OriginalSource as DependencyObject) as ListBoxItem;
			if (item != null)
			{
				// 去掉按钮区域
				if (new Point(item.ActualWidth - 30, 30).X < e.GetPosition(item).X)
					return;


                SearchItem si = item.Content as SearchItem;
				RunSearchItem(si);
			}
		}

		#region 运行命令
		/// <summary>
		/// Acts on body rows by category; header and "init" rows match no branch and do nothing.
		/// </summary>
		private void RunSearchItem(SearchItem si)
		{
			if (si == null)
			{
				return;
			}

			if (si.Category == "web")
			{
				BigDataMethod.clickEvent(BigDataEvritraWelcomePageEvent.搜索结果点击, "content", "网页+" + si.Title);
                RunWebSearch(si.Title);
			}
			else if ( si.Category == cate_CMS) {
				BigDataMethod.clickEvent(BigDataEvritraWelcomePageEvent.搜索结果点击, "content", "CMS+"+si.Title);
				// CMS rows open their UrlPath, and the row's FilePath is sent as exposure data.
				EvritraBusiness.RunCommand("cmd_web", si.UrlPath);
				BigDataMethod.Commit_CmsExposureData(si.FilePath);
			}
			else if (si.Category == "app")
			{
               try
               {
                    BigDataMethod.clickEvent(BigDataEvritraWelcomePageEvent.搜索结果点击, "content", "应用+" + si.FilePath);
                    EvritraBusiness.RunCommand("cmd_app", si.FilePath);
                }
               catch(Exception e)
                {
					LogHelper.WriteLog(e.Message);
                }
			}
			else if (si.Category == "file")
			{
				try
				{
					BigDataMethod.clickEvent(BigDataEvritraWelcomePageEvent.搜索结果点击, "content", "文档+" + si.FilePath);
					string file_path = si.FilePath;

					// When FilePath is not an existing file, FilePath combined with Title is
					// tried; if that fails too, nothing is opened and nothing is reported.
					if (File.Exists(file_path) == false)
					{
						file_path = System.IO.Path.Combine(si.FilePath, si.Title);
						if (File.Exists(file_path) == false)
						{
							return;
						}
					}

					EvritraBusiness.RunCommand("cmd_file", file_path);
				}
				catch (Exception e)
				{
					LogHelper.WriteLog("RunSearchItem"+e.Message);
				}
			}
		}

		/// <summary>
		/// HttpUtility.UrlEncode turns spaces into '+' and escapes other reserved characters, so "a
		/// b" is appended to the configured search URL as "a+b".
		/// </summary>
		private void RunWebSearch(string word)
		{
            string url = System.Web.HttpUtility.UrlEncode(word);
            String tag = EvritraBusiness.GetConfig_BaiduSearchUrl()+url;
			EvritraBusiness.RunCommand("cmd_web", tag);

			LogHelper.WriteLog("Open url:" + tag);
			BigDataMethod.reportEvent(BigDataEvritraWelcomePageEvent.打开百度搜索, "content", word,"channel","搜索");

		}
		#endregion


		private void btnClear_Click(object sender, RoutedEventArgs e)
		{
			// Setting empty text raises TextChanged, which runs every search with empty text and
			// removes the result sections.
			this.txtInput.Text = "";
			this.txtInput.Focus();
		}

		private void btnSearch_Click(object sender, RoutedEventArgs e)
		{
			BigDataMethod.clickEvent(BigDataEvritraWelcomePageEvent.搜索框回车, "content", "click");
			SearchContentKeyEnter(txtInput.Text);
		}

		/// <summary>
		/// The button's Tag holds the path to open. Marking the event handled stops it bubbling
		/// further up to the containing row.
		/// </summary>
		private void btnOpendir_Click(object sender, RoutedEventArgs e)
		{
			EvritraBusiness.OpenExplore(((Button)sender).Tag.ToString());
			e.Handled = true;
		}

		/// <summary>
		/// The pin level is ignored; only the flag changes.
		/// </summary>
		public void SetPinup(EmPinLevel reason)
        {
            isPinted = true;
        }

        /// <summary>
        /// On unpinning, a visible panel takes focus back into the input box.
        /// </summary>
        public void UnSetPinup(EmPinLevel reason)
        {
            isPinted = false;
			if (this.IsWindowsHide == false)
			{
				MakeInputForce();
			}
        }

        /// <summary>
        /// Up and Down in the list send focus back to the text box, whose PreviewKeyDown handles
        /// row navigation.
        /// </summary>
        private void listResult_KeyDown(object sender, KeyEventArgs e)
        {
            if(e.Key == Key.Up || e.Key == Key.Down)
            {
				this.txtInput.Focus();
            }
        }

        /// <summary>
        /// Collapsed rather than Hidden, so the browser takes no layout space when the extension is
        /// off.
        /// </summary>
        protected void Update_WebbrowserVisible(bool webshowextend)
        {
            if (webshowextend)
            {
                ucwebbrowser.Visibility = Visibility.Visible;
            }
            else
            {
                ucwebbrowser.Visibility = Visibility.Collapsed;
            }
        }

		private void ckWebExt_Checked(object sender, RoutedEventArgs e)
        {
			if (WebButtonManager.CheckBoxList.Count > 0)
			{
				// Reopens the remembered extension entry, using 0 when LastIndex is -1 or past the
				// list; for example, LastIndex 4 with three checkboxes gives 0.
				int lastIndex = WebButtonManager.LastIndex == -1 ? 0 : WebButtonManager.LastIndex;
				if (lastIndex > WebButtonManager.CheckBoxList.Count - 1)
					lastIndex = 0;
				WebButtonManager.ClickBottomButton(sender as CheckBox, (WebButtonManager.CheckBoxList[lastIndex].Content as ItemInfo).Param);
				BigDataMethod.clickEvent( BigDataEvritraWelcomePageEvent.点击搜索框下拉 );
				WebExt_Layout( true );
			}
        }

		private void ckWebExt_Unchecked( object sender, RoutedEventArgs e ) {
			if ( WebButtonManager.CheckBoxList.Count > 0 ) {
				// Looks for the first checked extension checkbox and passes its Param to
				// ClickBottomButton before collapsing the layout.
				int index = 0;
				for ( ; index < WebButtonManager.CheckBoxList.Count; index++ ) {
					if ( WebButtonManager.CheckBoxList[index].IsChecked.GetValueOrDefault() ) {
						break;
					}
				}
				WebButtonManager.ClickBottomButton( sender as CheckBox, ( WebButtonManager.CheckBoxList[index].Content as ItemInfo ).Param );
                BigDataMethod.clickEvent( BigDataEvritraWelcomePageEvent.点击底部收起 );
                WebExt_Layout( false );
			}
		}

		protected void WebExt_Layout(bool ext)
		{

			// The XOR is true only when the requested state differs from the current one, so
			// repeated calls with the same value change nothing and save nothing.
			if (this.web_isextend ^ ext)
			{
				this.web_isextend = ext;
                EvritraBusiness.SaveUsingXiangXiuMode(ext);
                this.UI_Layout_Data_Height(this.web_isextend);
                Update_WebbrowserVisible(this.web_isextend);

			}
		}

		protected void WebExt_Layout_ForWebExt(bool ext)
		{

			if (this.web_isextend ^ ext)
			{
				this.web_isextend = ext;

				// The handlers are detached around the IsChecked assignment, so syncing ckWebExt
				// does not run ckWebExt_Checked/Unchecked and call ClickBottomButton again.
				ckWebExt.Checked -= ckWebExt_Checked;
				ckWebExt.Unchecked -= ckWebExt_Unchecked;

				ckWebExt.IsChecked = ext;
				ckWebExt.Checked += ckWebExt_Checked;
				ckWebExt.Unchecked += ckWebExt_Unchecked;

				EvritraBusiness.SaveUsingXiangXiuMode(ext);
                this.UI_Layout_Data_Height(this.web_isextend);
                Update_WebbrowserVisible(this.web_isextend);

			}
		}


	}
}
