/*
 * Drives a search text box that fans each text change out to three background searches and passes
 * their results to listeners through OnResultSearched, tagged "app", "web" or "file". Web and app
 * searches start on every change. The file search waits for a 200 ms pause in typing, through a
 * DispatcherTimer that each change restarts. While the box is empty, a hotword is painted into its
 * background as a VisualBrush, in a light or dark style chosen from the UI pattern and skin.
 * Enter, the search button and the hotword all lead to OpenSearch, which URL-encodes the query and
 * hands it to the host given by SetUIHost. ConversationUtility follows one typing session and
 * reports the first character of the word it captured.
 */
using SpeedBall.SearchEngine;
using SpeedBall.Common;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace SpeedBall.Widget
{
    /// <summary>
    /// Tracks one typing session. ConversationStart opens it, UpdateWord follows the box's text
    /// while it is open, and ConversationFinish reports the captured word's first character and
    /// resets the session to Init.
    /// </summary>
    public class ConversationUtility
    {
        public enum ConversationInput
        {
            Init,
            Start,
            Finish
        }

        public enum StringInputState
        {
            init,
            Inputing,
            Inputed
        }

        private ConversationInput state;
        private StringInputState inputState;
        private int inputStrLength;
        /// <summary>
        /// Static, so every instance shares one captured word, and a ConversationFinish on any
        /// instance clears it for all of them.
        /// </summary>
        static string conversationWord = "";

        public ConversationInput State
        {
            get
            {
                return state;
            }
        }

        public ConversationUtility()
        {
            this.state = ConversationInput.Init;
        }


        static event System.Action OnConversationStart;
        static event System.Action OnConversationFinish;

        /// <summary>
        /// Only acts between ConversationStart and an empty text. Example: "a" stores "a", "ab"
        /// keeps "a", and "xy" replaces it with "xy". A later report then sends "x".
        /// </summary>
        public void UpdateWord(string word)
        {
            if (state == ConversationInput.Start && inputState == StringInputState.Inputing)
            {
                // Keeps the longest text length seen in the session. ConversationFinish resets it
                // to 0.
                if (word.Length >= inputStrLength)
                {
                    Console.WriteLine(string.Format("字符串长度  length :{0}", word.Length));
                    inputStrLength = word.Length;
                }
                // An empty text ends capture: with inputState at Inputed, later calls do nothing
                // until ConversationStart sets Inputing again.
                if (word.Length == 0)
                {
                    inputState = StringInputState.Inputed;
                    return;
                }
                if (conversationWord == "")
                {
                    if (word.Length >= 1)
                    {
                        conversationWord = word[0].ToString();
                    }
                }
                else
                {
                    // Only a change of first character replaces the stored word, because the
                    // report uses just that first character.
                    if (word.Length >= 1 && word[0] != conversationWord[0])
                    {
                        conversationWord = word;
                    }
                }
            }
        }

        void Clear_ConversationInput_Word()
        {
            conversationWord = "";
        }

        void ReportconversationWord()
        {
            // When no word was captured in the session, nothing is reported.
            if (conversationWord.Length >= 1)
            {
                string mode = EvritraBusiness.BigDataGetMode();

                Evritra.BigData.BigDataMethod.clickEvent("S0062", "mode", mode, "content", conversationWord[0].ToString());
                LogHelper.WriteLog(string.Format("s0062 上报 content  {0}", conversationWord[0]));
            }
        }

        /// <summary>
        /// Returns 1 when starting from Init, 3 from Finish, and 2 when already started. Every path
        /// sets Inputing, so a call also re-arms capture after an empty text stopped it.
        /// </summary>
        public int ConversationStart()
        {
            int res = 0;
            if (state == ConversationInput.Finish)
            {
                state = ConversationInput.Start;
                res = 3;
            }
            else if (state == ConversationInput.Init)
            {
                state = ConversationInput.Start;
                res = 1;
            }
            else
            {
                res = 2;
            }
            inputState = StringInputState.Inputing;
            return res;
        }

        public void ConversationFinish()
        {
            // The report must run before the clear, because clearing empties the word being
            // reported.
            ReportconversationWord();
            Clear_ConversationInput_Word();
            state = ConversationInput.Finish;
            state = ConversationInput.Init;
            inputState = StringInputState.init;
            inputStrLength = 0;
        }
    }

    /// <summary>
    /// WCTextInput.xaml 的交互逻辑
    /// </summary>
    public partial class WCTextInput : UserControl, ISkin
    {
        /// <summary>
        /// Timestamp of the last accepted Enter. It starts at 0, so the first Enter is accepted
        /// once the tick count is more than 1500 past zero.
        /// </summary>
        private int lastTimeStamp = 0;
        private const int timeValue = 1500;

        #region 定时器，延时导致检索
        const int DELAY_LOCAL_FILE_QUERY_TIME = 200;
        #endregion

        

        /// <summary>
        /// One session tracker per text box. Callers reach it through ConversationUti to start and
        /// finish sessions, while txtInput_TextChanged feeds it text.
        /// </summary>
        ConversationUtility conversationInput = new ConversationUtility();

        public bool HasWord { get; set; }

        /// <summary>
        /// One worker per source, so web, app and file searches can run at the same time. The web
        /// worker is created with an MTA apartment.
        /// </summary>
        SpeedBall.Common.TaskWork work_web = new SpeedBall.Common.TaskWork(ApartmentState.MTA);
        SpeedBall.Common.TaskWork work_app = new SpeedBall.Common.TaskWork();

        SpeedBall.Common.TaskWork work_file = new SpeedBall.Common.TaskWork();

        System.Windows.Threading.DispatcherTimer file_search_delay_timer = new System.Windows.Threading.DispatcherTimer();
        /// <summary>
        /// Null until SetUIHost is called. OpenSearch does nothing while it is null.
        /// </summary>
        IExecute uihost;
        public WCTextInput()
        {
            InitializeComponent();
            this.Loaded += WCTextInput_Loaded;


        }



        /// <summary>
        /// Raised on every text change, and also on the first key-up after load or Clear.
        /// </summary>
        public event Action OnTextChanged;

        /// <summary>
        /// The first argument names the source: "app", "web" or "file".
        /// </summary>
        public event Action<string, List<SearchItem>> OnResultSearched;
        public System.Windows.Controls.TextBox TextBox
        {
            get { return this.txtInput; }
        }

        public ConversationUtility ConversationUti
        {
            get { return conversationInput; }
        }


        public string Text
        {
            get
            {
                return this.txtInput.Text;
            }
        }
        #region 加载
        private void WCTextInput_Loaded(object sender, RoutedEventArgs e)
        {
            // In the designer the method returns early, so no workers, timer, engines or listeners
            // are set up.
            if (GlobleVeriable.IsDesignMode(this))
            {
                return;
            }

            //搜索页面下，异步任务
            work_web.DoWork += Work_web_DoWork;
            work_web.WorkCompleted += Work_web_RunWorkerCompleted;

            work_app.DoWork += Work_app_DoWork;
            work_app.WorkCompleted += Work_app_RunWorkerCompleted;


            work_file.DoWork += Work_file_DoWork;
            work_file.WorkCompleted += Work_file_RunWorkerCompleted;

            //延迟发起全盘文件检索
            file_search_delay_timer = new System.Windows.Threading.DispatcherTimer();
            file_search_delay_timer.Interval = TimeSpan.FromMilliseconds(DELAY_LOCAL_FILE_QUERY_TIME);
            file_search_delay_timer.Tick += File_timer_Tick;
            // The app and file engines are initialized on a background STA thread, so Loaded does
            // not wait for them.
            var t = new Thread(() =>
            {
                EnginFactory.GetAppEngine().Initialize();
                EnginFactory.GetLocalFileEngine().Initialize();
            });
            t.SetApartmentState(ApartmentState.STA);
            t.IsBackground = true;
            t.Start();

            //注册监听
            this.txtInput.KeyUp -= TxtInput_KeyUp;
            this.txtInput.KeyUp += TxtInput_KeyUp;
            //加载皮肤变更监听
            SkinManager.GetInstance().RegistListen(this);
            LoadMicIcon();
        }

        public void SetUIHost(IExecute ex)
        {
            uihost = ex;
        }

        private void LoadMicIcon()
        {
            // Without support, the mic is Hidden rather than Collapsed, so it keeps its space. It
            // still carries a tooltip, which btnMic_MouseEnter checks.
            if (AppContext.GetInstance().IsSupportLVA)
            {
                this.btnMic.Visibility = System.Windows.Visibility.Visible;
                this.btnMic.IsEnabled = true;
            }
            else
            {
                //no support  lva
                this.btnMic.IsEnabled = false;
                this.btnMic.Visibility = System.Windows.Visibility.Hidden;
                this.btnMic.ToolTip = "更多智能体验，敬请期待";
            }
            // Applies the current skin's icon to the mic button at load time; later skin changes
            // arrive through SkinManager.
            OnSkinChanged(AppContext.GetInstance().CurrentSkin);
        }

        private void LoadSearchIcon()
        {
            var list = ConfigFacade.GetInstance().GetSuggectionUrlList();
            // Hides the search icon when the suggestion list is null or empty.
            if (list == null || list.Count < 1)
            {
                searchIcon.Visibility = Visibility.Collapsed;
            }
        }

        public void Clear()
        {
            txtInput.Clear();
            // Re-arms the key-up hook, which unhooks itself after one key-up.
            this.txtInput.KeyUp -= TxtInput_KeyUp;
            this.txtInput.KeyUp += TxtInput_KeyUp;
        }

        /// <summary>
        /// Fires OnTextChanged and then detaches itself, so only the first key-up after Loaded or
        /// Clear raises the event from here.
        /// </summary>
        private void TxtInput_KeyUp(object sender, KeyEventArgs e)
        {
            OnTextChanged?.Invoke();
            LogHelper.Debug($"TxtInput_KeyUp {e.Key.ToString()}");
            txtInput.KeyUp -= TxtInput_KeyUp;
        }

        private void txtInput_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Typed text removes the hotword background. An empty box restores it at
            // ApplicationIdle priority, which runs after the pending layout and input work.
            if (txtInput.Text.Length > 0)
            {
                HasWord = true;
                RemovevisualBrush();
            }
            else
            {
                HasWord = false;
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
                {
                    UpdateVisualBrush();
                }));

            }
            // Searches start even for empty text. The workers return empty lists for blank keys,
            // so listeners still receive a result for each source.
            Search_Data();
            // Reported 5 seconds later, using the box's text at that moment, so a box emptied in
            // the meantime sends nothing.
            DelayWorker.DelayInvoke(5000, new Action(BigData_ReportText));

            //conversation
            conversationInput.UpdateWord(txtInput.Text);

            OnTextChanged?.Invoke();
        }
        /// <summary>
        /// Enter does nothing while the search view state is Null.
        /// </summary>
        private void txtInput_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (WTextSearchView.GetInstance().CurrentState == EmUIState.Null)
                {
                    return;
                }

                Evritra.BigData.BigDataMethod.clickEvent(
                    Evritra.BigData.BigDataEvritraWelcomePageEvent.搜索框回车,
                    "content","enter");
                // Enter presses within 1500 ms of the last accepted one are dropped. For example,
                // with a press accepted at 10000, a press at 11200 is ignored and one at 11600 is
                // accepted. The difference is taken unsigned, so it holds once the tick count has
                // wrapped to negative.
                int current = e.Timestamp;
                if ((uint)(current - lastTimeStamp) > timeValue)
                {
                    WTextSearchView.GetInstance().SearchContentKeyEnter(this.txtInput.Text);
                    lastTimeStamp = current;
                }
            }
            else if (e.Key == Key.Down)
            {
                // Down moves the search view's selection forward and Up moves it back; other keys
                // pass through untouched.
                WTextSearchView.GetInstance().SearchContentMoveNext(true);
            }
            else if (e.Key == Key.Up)
            {
                WTextSearchView.GetInstance().SearchContentMoveNext(false);
            }
        }

        /// <summary>
        /// The placeholder currently painted in the empty box. It stays "" until UpdateHotword
        /// runs.
        /// </summary>
        string hotword = "";
        /// <summary>
        /// With an empty box, the hotword is searched unless it is the fallback sentence. With
        /// text, the typed text is searched. In Widget mode a new hotword is then picked and the
        /// search view's timer restarted.
        /// </summary>
        internal void EnterPressed()
        {
            if (this.txtInput.Text == "")
            {
                // This sentence is the fallback UpdateHotword sets when no hotword is available.
                if (this.hotword != "主人，试试网页搜索吧")
                {
                    var mode = AppContext.GetInstance().UIPattern == EmUIPattern.Common ? "common" : "widget";

                    Evritra.BigData.BigDataMethod.clickEvent("S0061",
                                                                "mode", mode,
                                                                "content", this.hotword);
                    Evritra.BigData.BigDataMethod.big_data_report_OneWord("hotword + " + this.hotword.ToString());
                    this.OpenSearch(this.hotword);
                }
                else
                {
                    this.OpenSearch(this.txtInput.Text);
                    Evritra.BigData.BigDataMethod.big_data_report_OneWord("no hotword + " + this.txtInput.Text);
                }
                if (AppContext.GetInstance().UIPattern == EmUIPattern.Widget)
                {
                    this.UpdateHotword();
                    WTextSearchView.GetInstance().RestartTimer();
                }
            }
            else
            {
                Evritra.BigData.BigDataMethod.big_data_report("百度 + " + txtInput.Text);
                Evritra.BigData.BigDataMethod.big_data_report_OneWord("baidu + " + txtInput.Text);
                OpenSearch(this.txtInput.Text);
                if (AppContext.GetInstance().UIPattern == EmUIPattern.Widget)
                {
                    this.UpdateHotword();
                    WTextSearchView.GetInstance().RestartTimer();
                }
            }
        }

        private void OpenSearch(string value)
        {
            // UrlEncode turns spaces into '+' and escapes other reserved characters, so "a b&c"
            // becomes "a+b%26c".
            string encodeVal = HttpUtility.UrlEncode(value);

            uihost?.OpenSearch(encodeVal);
        }

        #endregion


        #region file 异步全盘搜索


        /// <summary>
        /// 当搜索词发生变化
        /// </summary>
        private void Search_Data()
        {
            TextBox input = txtInput;
            LogHelper.WriteLog("text_changed " + input.Text);
            // Both tasks receive the text as it is now.
            this.StartWebTask(input.Text);
            this.StartAppTask(input.Text);
            // Stop then Start resets the interval, so only a 200 ms pause fires the file search.
            // Keystrokes at 0, 150 and 300 ms give a single file search at 500 ms.
            file_search_delay_timer.Stop();
            file_search_delay_timer.Start();
        }
        /// <summary>
        /// 延时结束，则开始搜索
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void File_timer_Tick(object sender, EventArgs e)
        {
            // Stopping makes the timer one-shot. The search then reads the box's current text, not
            // the text at the keystroke.
            file_search_delay_timer.Stop();
            StartFileTask(txtInput.Text);
        }

        private void StartAppTask(string text)
        {
            work_app.StartAsync(text);
        }


        private void StartWebTask(string text)
        {
            work_web.StartAsync(text);
        }

        private void StartFileTask(string text)
        {
            work_file.StartAsync(text);
        }

        private void BigData_ReportText()
        {
            // Skips the report when the box has been emptied during the delay.
            if (this.txtInput.Text.Length > 0)
            {
                var mode = EvritraBusiness.BigDataGetMode();
                Evritra.BigData.BigDataMethod.reportEvent("S0005", "mode", mode,"content", this.txtInput.Text);

            }
        }

        #region app

        private void Work_app_DoWork(object sender, TaskDataArg e)
        {
            //app搜索关键词
            string key = e.Param.ToString();

            // A blank or whitespace-only key skips the engine and still yields an empty list for
            // the completion handler.
            if (string.IsNullOrEmpty(key.Trim()))
            {
                e.Result = new List<SearchItem>();
                return;
            }
            LogHelper.WriteLog("Work_file_DoWork  app " + key.ToString());
            var engin = EnginFactory.GetAppEngine();
            List<SearchItem> list = new List<SearchItem>();
            // The engine fills the list passed by ref, and the filled list becomes the task
            // result.
            engin.SearchText(key, ref list);
            e.Result = list;
            LogHelper.WriteLog("Work_file_DoWork  app  " + list.Count.ToString());
        }

        private void Work_app_RunWorkerCompleted(object sender, TaskDataArg e)
        {
            List<SearchItem> itemList = e.Result as List<SearchItem>;

            // Hands the app results to listeners unchanged.
            OnResultSearched?.Invoke("app", itemList);
        }

        #endregion

        #region web
        /// <summary>
        /// 异步网页搜索
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Work_web_DoWork(object sender, TaskDataArg e)
        {
            //web搜索关键词
            string key = e.Param.ToString();

            if (string.IsNullOrEmpty(key.Trim()))
            {
                e.Result = new List<SearchItem>();
                return;
            }
            LogHelper.WriteLog("Work_file_DoWork  web " + key.ToString());
            var engin = EnginFactory.GetWebEngine();
            List<SearchItem> list = new List<SearchItem>();
            engin.SearchText(key, ref list);
            e.Result = list;
            LogHelper.WriteLog("Work_file_DoWork  web  " + list.Count.ToString());
        }

        private void Work_web_RunWorkerCompleted(object sender, TaskDataArg e)
        {
            //网页搜索结果
            List<SearchItem> itemList = e.Result as List<SearchItem>;

            foreach (var item in itemList)
            {
                // Web results without an icon get the packaged website icon before they are passed
                // on.
                if (string.IsNullOrEmpty(item.ICO))
                {
                    item.ICO = "/SkinImage/Search/website.png";
                }
            }
            OnResultSearched?.Invoke("web", itemList);
        }

        #endregion

        #region 文件
        /// <summary>
        /// 异步全盘文件搜索
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Work_file_DoWork(object sender, TaskDataArg e)
        {
            //file搜索关键词
            string key = e.Param.ToString();

            if (string.IsNullOrEmpty(key.Trim()))
            {
                e.Result = new List<SearchItem>();
                return;
            }
            LogHelper.WriteLog("Work_file_DoWork  file" + key.ToString());
            var engin = EnginFactory.GetLocalFileEngine();
            List<SearchItem> list = new List<SearchItem>();
            engin.SearchText(key, ref list);
            e.Result = list;
            LogHelper.WriteLog("Work_file_DoWork  result" + list.Count.ToString());
        }

        public void Work_file_RunWorkerCompleted(object sender, TaskDataArg e)
        {
            //文件搜索结果
            List<SearchItem> itemList = e.Result as List<SearchItem>;

            // Only the first 20 results get a system file icon; later ones keep whatever ICO the
            // engine set. With 50 results, items 0 to 19 get icons.
            for (int i = 0; i < itemList.Count && i < 20; i++)
            {
                SearchItem item = itemList[i];
                item.ICO = FileIconHelper.GetFileIconFromSys(item.FilePath);
            }
            OnResultSearched?.Invoke("file", itemList);
        }



        #endregion






        #endregion


        private void btnMic_Click(object sender, RoutedEventArgs e)
        {
            // Repositions the voice assistant before sending it its command.
            AppManager.GetInstance().LVAResiteLocation();
            EvritraBusiness.RunCommand("cmd_lva", string.Empty);

            var mode = EvritraBusiness.BigDataGetMode();

            Evritra.BigData.BigDataMethod.clickEvent("S0007", "mode", mode);
        }

        #region ISkin

        /// <summary>
        /// Picks the mic button's icon for the given skin, with the same image for normal and
        /// hover. For any other skin value, a fresh ItemInfo with none of its icons set is still
        /// assigned.
        /// </summary>
        public void OnSkinChanged(EmSkin skin)
        {
            ItemInfo item = new ItemInfo();
            switch (skin)
            {
                case EmSkin.Normal:
                    {
                        item.Ico = "pack://application:,,,/SpeedBall;component/SkinImage/head_evritra.png";
                        item.IcoHover = "pack://application:,,,/SpeedBall;component/SkinImage/head_evritra.png";

                        break;
                    }
                case EmSkin.DrariBex:
                    {
                        item.Ico = "pack://application:,,,/SpeedBall;component/SkinImage/head_draribex.png";
                        item.IcoHover = "pack://application:,,,/SpeedBall;component/SkinImage/head_draribex.png";
                        break;
                    }
                case EmSkin.Rescuer:
                    {
                        item.Ico = "pack://application:,,,/SpeedBall;component/SkinImage/head_zhengjiuzhe.png";
                        item.IcoHover = "pack://application:,,,/SpeedBall;component/SkinImage/head_zhengjiuzhe.png";
                        break;
                    }
                case EmSkin.Cloud:
                    {
                        item.Ico = "pack://application:,,,/SpeedBall;component/SkinImage/head_angel.png";
                        item.IcoHover = "pack://application:,,,/SpeedBall;component/SkinImage/head_angel.png";
                        break;
                    }
            }
            this.btnMic.Content = item;
        }

        #endregion

        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            // Setting the text to empty raises TextChanged, which restores the hotword background
            // and restarts the searches with empty text.
            txtInput.Text = "";
            txtInput.Focus();
        }

        private void btnMic_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Reported only when the mic button has a tooltip, which LoadMicIcon sets when voice
            // support is missing.
            if (this.btnMic.ToolTip != null)
            {
                Evritra.BigData.BigDataMethod.clickEvent("S0008", "mode", EvritraBusiness.BigDataGetMode());
            }
        }

        public void UpdateHotword()
        {
            // Only runs while the box is empty, so a hotword never covers typed text.
            if (this.txtInput.Text == "")
            {
                hotword = SpeedBall.HotWords.GetInstance().GetAHotWord();
                // An empty hotword falls back to a fixed sentence, which EnterPressed treats as
                // having no hotword.
                if (hotword == "")
                {
                    hotword = "主人，试试网页搜索吧";
                }

                SetBrush(hotword);
            }
        }

        //搜索皮肤区分
        private void SetBrush(string text)
        {
            // The light brush is used only in the Common pattern with the Cloud or Normal skin.
            // Every other combination gets the dark brush.
            if (AppContext.GetInstance().UIPattern == EmUIPattern.Common)
            {
                if (AppContext.GetInstance().CurrentSkin == EmSkin.Cloud || AppContext.GetInstance().CurrentSkin == EmSkin.Normal)
                {
                    txtInput.Background = GetVisualBrush_Light(text);
                }
                else
                {
                    txtInput.Background = GetVisualBrush_Black(text);
                }
            }
            else
            {
                txtInput.Background = GetVisualBrush_Black(text);
            }
        }

        //搜索
        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            this.EnterPressed();
        }

        private void fresh_Click(object sender, RoutedEventArgs e)
        {
            this.RemovevisualBrush();
        }

        /// <summary>
        /// Ends a nested DispatcherFrame loop by clearing Continue. It returns null to match a
        /// dispatcher callback's object-returning signature.
        /// </summary>
        public object ExitFrames(object frame)
        {
            ((DispatcherFrame)frame).Continue = false;

            return null;
        }

        private void hotWordTextblock_TextChanged(object sender, TextChangedEventArgs e)
        {
        }
        /// <summary>
        /// Grey placeholder text, shifted 45 px right by the transform and unstretched, so it sits
        /// left-aligned at its natural size.
        /// </summary>
        private System.Windows.Media.VisualBrush GetVisualBrush_Light(string text)
        {
            System.Windows.Media.VisualBrush vb = new System.Windows.Media.VisualBrush();
            vb.AlignmentX = System.Windows.Media.AlignmentX.Left;
            vb.AlignmentY = System.Windows.Media.AlignmentY.Center;
            vb.Transform = new TranslateTransform(45, 0);
            vb.Stretch = System.Windows.Media.Stretch.None;
            System.Windows.Controls.TextBlock txtblock = new System.Windows.Controls.TextBlock();
            txtblock.Text = text;
            txtblock.FontFamily = new System.Windows.Media.FontFamily("Microsoft YaHei");
            txtblock.FontSize = 16;
            txtblock.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            txtblock.Foreground = new System.Windows.Media.SolidColorBrush(Color.FromArgb(255, 153, 153, 153));
            vb.Visual = txtblock;
            return vb;
        }

        /// <summary>
        /// Draws the text on a 900 by 40 border filled with translucent grey (alpha 100). The
        /// text's 45 px left margin replaces the transform offset of the light brush.
        /// </summary>
        private System.Windows.Media.VisualBrush GetVisualBrush_Black(string text)
        {
            System.Windows.Media.VisualBrush vb = new System.Windows.Media.VisualBrush();
            vb.AlignmentX = System.Windows.Media.AlignmentX.Left;
            vb.AlignmentY = System.Windows.Media.AlignmentY.Center;
            vb.Transform = new TranslateTransform(0, 0);
            vb.Stretch = System.Windows.Media.Stretch.None;

            System.Windows.Controls.Border board = new System.Windows.Controls.Border();
            board.Height = 40;
            board.Width = 900;
            board.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(100, 98, 98, 98));

            System.Windows.Controls.TextBlock txtblock = new System.Windows.Controls.TextBlock();
            txtblock.Text = text;
            txtblock.FontFamily = new System.Windows.Media.FontFamily("Microsoft YaHei");
            txtblock.FontSize = 16;
            txtblock.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            txtblock.Margin = new Thickness(45f, 8f, 0f, -8f);
            txtblock.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(112, 255, 255, 255));
            board.Child = txtblock;
            vb.Visual = board;
            return vb;
        }

        /// <summary>
        /// Makes the same light-or-dark choice as SetBrush, but paints the stored hotword.
        /// </summary>
        public void UpdateVisualBrush()
        {
            if (AppContext.GetInstance().UIPattern == EmUIPattern.Common)
            {
                if (AppContext.GetInstance().CurrentSkin == EmSkin.Cloud || AppContext.GetInstance().CurrentSkin == EmSkin.Normal)
                {
                    txtInput.Background = GetVisualBrush_Light(this.hotword);
                }
                else
                {
                    txtInput.Background = GetVisualBrush_Black(this.hotword);
                }
            }
            else
            {
                txtInput.Background = GetVisualBrush_Black(this.hotword);
            }
        }

        /// <summary>
        /// Forces a style by name. Any value other than "light" or "black" leaves the background
        /// unchanged.
        /// </summary>
        public void UpdateVisualBrush(string value)
        {
            if (value == "light")
            {
                txtInput.Background = GetVisualBrush_Light(this.hotword);
            }
            else if (value == "black")
            {
                txtInput.Background = GetVisualBrush_Black(this.hotword);
            }
        }

        /// <summary>
        /// With the light style the background is cleared to null. With the dark style the box
        /// keeps the same translucent grey as the dark brush's border, so only the placeholder text
        /// disappears.
        /// </summary>
        private void RemovevisualBrush()
        {
            if (AppContext.GetInstance().UIPattern == EmUIPattern.Common)
            {
                if (AppContext.GetInstance().CurrentSkin == EmSkin.Cloud || AppContext.GetInstance().CurrentSkin == EmSkin.Normal)
                {
                    txtInput.Background = null;
                }
                else
                {
                    txtInput.Background = new SolidColorBrush(Color.FromArgb(100, 98, 98, 98));
                }
            }
            else
            {
                txtInput.Background = new SolidColorBrush(Color.FromArgb(100, 98, 98, 98));
            }
        }

        private void txtInput_FocusableChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is System.Windows.Controls.TextBox)
            {
                LogHelper.WriteLog("Focus name -----------" + ((System.Windows.Controls.TextBox)(e.NewValue)).Name);
            }
        }
    }
}
