/*
 * A dialog, owned by the main window, for adding favorites either as websites or as applications,
 * switched by two radio buttons that set State. Website mode fills its grid at once from
 * FavManager's recommendations. Application mode loads recommended software once on a background
 * thread and hands it back to the UI thread through the Dispatcher. OK gathers the typed entry and
 * every ticked grid item and passes them to FavManager.AddNew; a failure shows a fading popup, and
 * success closes the dialog. Typed entries plus ticks are capped at the free slot count read on
 * load, and losing focus with nothing entered closes the window.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

using SpeedBall.Common;

using Microsoft.Win32;

using Evritra.BigData;

namespace SpeedBall.SearchView
{
    /// <summary>
    /// FavEditView.xaml 的交互逻辑
    /// </summary>
    public partial class FavEditView : Window
    {
        #region 字段
        /// <summary>
        /// Fetched from the window resources in Window_Loaded. FadeIn and FadeOut show and hide
        /// popGrid, the message popup; Loading runs while the software list is being fetched.
        /// </summary>
        Storyboard animation_FadeOut;
        Storyboard animation_FadeIn;
        Storyboard animation_Loading;

        /// <summary>
        /// Defaults to AddWeb as the first enum member, and is set again by each radio handler;
        /// most handlers read it to pick the grid and input box they work on.
        /// </summary>
        State state;
        /// <summary>
        /// Free favorite slots, read once in Window_Loaded; CheckPopDialog compares ticks plus
        /// typed entry against it.
        /// </summary>
        int searchPageIconNum;
        /// <summary>
        /// Ticked items in the grid of the current mode, recounted on every click inside a grid.
        /// </summary>
        int isCheckedCounter;
        /// <summary>
        /// 1 when the current input box counts as an entry (any text in website mode, an existing
        /// file path in application mode), otherwise 0.
        /// </summary>
        int hasWordCount;
        /// <summary>
        /// Non-null only while btnBrowser_Click shows the dialog; Window_Deactivated reads this so
        /// the focus moving to the dialog does not close the window.
        /// </summary>
        OpenFileDialog openFileDialog;

        /// <summary>
        /// 用于解决比较卡，点击下一个RadioButton的时候才会加载前的一个的
        /// </summary>
        bool Radio_Click_FLAG = false;
        #endregion

        #region 构造/初始化
        public FavEditView()
        {
            InitializeComponent();
            Owner = MainWindow.GetInstance() as Window;
            // CheckBox is a ButtonBase, so ticks inside the grid item templates bubble up as
            // Button.ClickEvent and reach RefreshIconCount.
            webSiteGrid.AddHandler(Button.ClickEvent, new RoutedEventHandler(RefreshIconCount));
            appGrid.AddHandler(Button.ClickEvent, new RoutedEventHandler(RefreshIconCount));
            this.KeyDown += new KeyEventHandler(FavEditView_KeyDown);
            // Attached to the website box txtInput with handledEventsToo set to true, because the
            // TextBox marks its own left-button presses as handled and the handler would otherwise
            // never run.
            txtInput.AddHandler(MouseLeftButtonDownEvent, new MouseButtonEventHandler(txtAppInput_MouseLeftButtonDown), true);
        }

        private void FavEditView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return && btnOk.IsEnabled)
            {
                // Enter works like the OK button, and not while it is disabled. A null event
                // argument is fine because btnOk_Click never reads it.
                this.btnOk_Click(this, null);
            }
        }

        /// <summary>
        /// Window已经Loaded时的操作
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Topmost = true; // 避免其他程序弹出到FavEditView
            WndHelper.SetExStyle(this);
            Window mainView = MainWindow.GetInstance();
            WndHelper.TieWnd(this, mainView, true);
            this.Deactivated += new EventHandler(WarningTip_Deactivated);
            //动画初始化绑定
            animation_FadeIn = this.Resources["Storyboard_FadeIn"] as Storyboard;
            // popGrid visibility is set only when each animation finishes, through these Completed
            // handlers.
            animation_FadeIn.Completed += new EventHandler(Animation_FadeIn_Completed);
            animation_FadeOut = this.Resources["Storyboard_FadeOut"] as Storyboard;
            animation_FadeOut.Completed += new EventHandler(Animation_FadeOut_Completed);
            animation_Loading = this.Resources["Storyboard_Loading"] as Storyboard;
            animation_Loading.Completed += new EventHandler(Animation_Loading_Completed);
            //认为是主页网址磁粒来添加，不是应用添加，但有特殊状况，就是添加软件后，此值更改为AddApp
            this.addWebSite.IsChecked = true;
            // Called directly with null arguments to build the website list and layout at start;
            // the handler reads neither argument.
            this.webSiteRadioButton_Click(this, null);
            // Reset after that call, so the window starts with no counted entry even if the
            // website box has text.
            isCheckedCounter = 0;
            hasWordCount = 0;
            // Read only here, so the slot limit stays fixed while the dialog is open.
            searchPageIconNum = FavManager.GetIntance().GetLeftSpaceCount();
        }

        #endregion

        #region 动画帐号箭头
        /// <summary>
        /// The popup stays collapsed until the next PopShow.
        /// </summary>
        private void Animation_FadeOut_Completed(object sender, EventArgs e)
        {
            popGrid.Visibility = Visibility.Collapsed;
        }

        private void Animation_FadeIn_Completed(object sender, EventArgs e)
        {
            popGrid.Visibility = Visibility.Visible;
        }
        #endregion

        private void WarningTip_Deactivated(object sender, EventArgs e)
        {

        }

        #region 关闭按钮
        /// <summary>
        /// Logs the click and closes, adding nothing.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            BigDataMethod.clickEvent(BigDataEvritraWelcomePageEvent.添加_关闭);
            Close();
        }
        #endregion

        #region 确定按钮
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            List<ItemInfo> list = new List<ItemInfo>();
            FailReason reason;
            if(state == State.AddWeb)
            {
                var inputText = this.txtInput.Text;
                if (("https://" != inputText) && ("" != inputText))
                {
                    list.Add(new ItemInfo()
                    {
                        Command = inputText,
                        Title = inputText,
                        Category = "p_web"
                    });
                }
                // webSiteGrid always has a source here because webSiteRadioButton_Click sets it
                // during Window_Loaded, while appGrid's source stays null until the software list
                // arrives, hence the check below.
                foreach (ItemInfoViewModel item in webSiteGrid.ItemsSource)
                {
                    if (item.IsChecked)
                    {
                        list.Add(item.ItemInfo);
                    }
                }
            }
            else //state == State.AddApp
            {
                var inputText = this.txtAppInput.Text;
                if ("" != inputText)
                {
                    list.Add(new ItemInfo()
                    {
                        Command = inputText,
                        Title = inputText,
                        Category = "p_app"
                    });
                }
                if (appGrid.ItemsSource != null)
                {
                    foreach (ItemInfoViewModel item in appGrid.ItemsSource)
                    {
                        if (item.IsChecked)
                        {
                            list.Add(item.ItemInfo);
                        }
                    }
                }
            }
            //添加重复
            BigDataMethod.ClickConfirmButton(BigDataEvritraWelcomePageEvent.添加_确定, (state == State.AddWeb) ? "网址" : "软件", ListToString(list));
            // The list may be empty, for instance with nothing typed or ticked; AddNew reports why
            // it refused through reason. Only the reasons handled below show a message; any other
            // reason leaves the dialog open silently.
            if (!FavManager.GetIntance().AddNew(list, out reason))
            {
                switch (state)
                {
                    case State.AddWeb:
                        if (reason == FailReason.Repeat)
                        {
                            PopShow("啊哦，此项已添加过了\r\n    换一个试试吧");
                        }
                        else if (reason == FailReason.UrlPathError)
                        {
                            PopShow("啊哦，网址不太对\r\n  请确认后重试");
                        }
                        else if (reason == FailReason.Empty)
                        {
                            PopShow("啊哦，记得添加网址哦");
                        }
                        break;
                    case State.AddApp:
                        if (reason == FailReason.Repeat)
                        {
                            PopShow("啊哦，此项已添加过了\r\n    换一个试试吧");
                        }
                        else if (reason == FailReason.FileNotExist)
                        {
                            PopShow("啊哦，路径不太对\r\n  请确认后重试");
                        }
                        else if (reason == FailReason.Empty)
                        {
                            PopShow("啊哦，记得添加软件哦");
                        }
                        break;
                    default:
                        break;
                }
            }
            else
            {
                // The dialog closes before the main window switches to its text search view, and
                // that switch is skipped when there is no main window instance.
                Close();
                if (MainWindow.GetInstance() != null)
                {
                    MainWindow.GetInstance().ShowTextSearchView();
                }
            }
        }
        #endregion

        /// <summary>  
        /// 递归查找XAML内的所有控件  
        /// </summary>  
        /// <typeparam name="T">控件类型</typeparam>  
        /// <param name="obj">上一级类型</param>  
        /// <param name="typename">类型实例</param>  
        /// <returns></returns>  
        List<T> GetChildObjects<T>(DependencyObject obj, Type typename) where T : FrameworkElement
        {
            // Depth-first walk of the visual tree. A child is kept only if its runtime type equals
            // typename exactly, so with typename CheckBox a control of a class derived from
            // CheckBox is skipped, though its descendants are still searched.
            DependencyObject child = null;
            List<T> childList = new List<T>();
            for (int i = 0; i <= VisualTreeHelper.GetChildrenCount(obj) - 1; i++)
            {
                child = VisualTreeHelper.GetChild(obj, i);
                if (child is T && (((T)child).GetType() == typename))
                {
                    childList.Add((T)child);
                }
                childList.AddRange(GetChildObjects<T>(child, typename));
            }

            return childList;
        }

        /// <summary>
        /// 显示选择文件路径对话框
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnBrowser_Click(object sender, RoutedEventArgs e)
        {
            // The field doubles as an "open dialog" marker for Window_Deactivated, so it is
            // created here and set back to null on every way out.
            if (openFileDialog == null)
            {
                openFileDialog = new OpenFileDialog();
            }

            openFileDialog.Multiselect = false;
            // The starting folder follows the path typed so far: empty text starts on the desktop,
            // an existing file starts in its folder (a typed C:\Tools\app.exe opens C:\Tools), an
            // existing folder starts in itself.
            if (txtAppInput.Text == string.Empty)
            {
                openFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            }
            else if (File.Exists(txtAppInput.Text))
            {
                DirectoryInfo path = Directory.GetParent(txtAppInput.Text);
                openFileDialog.InitialDirectory = path.FullName;
            }
            else if (Directory.Exists(txtAppInput.Text))
            {
                openFileDialog.InitialDirectory = txtAppInput.Text;
            }
            else
            {
                // Any other text aborts before a dialog opens, with the same message as a bad
                // application path on OK.
                PopShow("啊哦，路径不太对\r\n  请确认后重试");
                openFileDialog = null;
                return;
            }
            openFileDialog.Filter = "*.exe|*.exe";
            openFileDialog.CheckFileExists = true;
            openFileDialog.CheckPathExists = true;
            try
            {
                // ShowDialog returns a nullable bool; only true, a confirmed file, changes the
                // box, and that change goes through TextChanged, which updates hasWordCount.
                if (openFileDialog.ShowDialog() == true)
                {
                    txtAppInput.Text = openFileDialog.FileName;
                }
            }
            catch (Exception)
            {

            }

            // Cleared after the dialog closes, so a later deactivation can close this window
            // again.
            openFileDialog = null;
        }

        #region UI改变

        /// <summary>
        /// RadioButton选择添加软件时候的操作 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void appRadioButton_Click(object sender, RoutedEventArgs e)
        {
            state = State.AddApp;
            // The counters are taken from this mode's own ticks and input, not the website mode's.
            isCheckedCounter = appGrid.Items.OfType<ItemInfoViewModel>().Count(item => item.IsChecked);
            hasWordCount = File.Exists(txtAppInput.Text) ? 1 : 0;
            // Disables the text box, browse button and OK until a software list is in place.
            BeforeSoftwareUIChanged();
            // Marks a load in progress so one deactivation meanwhile does not close the window;
            // Window_Deactivated and AfterGetSoftwareList both clear it.
            Radio_Click_FLAG = true;
            LogHelper.WriteLog("Before Async");
            // The list is fetched only while the grid is empty, so later visits reuse the loaded
            // grid with its ticks; a load that returned no items is started again on each visit.
            if (appGrid.Items.Count == 0)
            {
                AsyncGetSoftwareList();   //异步操作
            }
            else
            {
                AfterSoftwareUIChanged();
            }
        }

        /// <summary>
        /// WebUI改变
        /// </summary>
        private void WebUIChanged()
        {
            // Stops a software load animation that may still be running, since the user can switch
            // back while the list loads; the late result is ignored by AfterGetSoftwareList.
            LoadingAnimationInterupt();
            txtAppInput.Visibility = Visibility.Hidden;
            btnBrowser.Visibility = Visibility.Hidden;
            txtInput.Visibility = Visibility.Visible;
            webSiteGrid.Visibility = Visibility.Visible;
            appGrid.Visibility = Visibility.Hidden;
            // Re-enables controls that BeforeSoftwareUIChanged may have left disabled during an
            // unfinished load.
            btnBrowser.IsEnabled = true;
            fav_loading.Visibility = Visibility.Hidden;
            btnOk.IsEnabled = true;
        }

        /// <summary>
        /// SoftwareUI改变
        /// </summary>
        private void BeforeSoftwareUIChanged()
        {
            txtInput.Visibility = Visibility.Hidden;
            txtAppInput.Visibility = Visibility.Visible;
            txtAppInput.IsEnabled = false;
            btnBrowser.Visibility = Visibility.Visible;
            btnBrowser.IsEnabled = false;
            webSiteGrid.Visibility = Visibility.Hidden;
            appGrid.Visibility = Visibility.Visible;
            fav_loading.Visibility = Visibility.Visible;
            btnOk.IsEnabled = false;
        }

        /// <summary>
        /// Counterpart of BeforeSoftwareUIChanged, run once the software grid has content or is
        /// reused.
        /// </summary>
        private void AfterSoftwareUIChanged()
        {
            txtAppInput.IsEnabled = true;
            fav_loading.Visibility = Visibility.Hidden;
            btnBrowser.IsEnabled = true;
            btnOk.IsEnabled = true;
        }

        private void Animation_Loading_Completed(object sender, EventArgs e)
        {
            animation_Loading.Stop();
        }

        /// <summary>
        /// The fetch runs on a background STA thread so the window stays responsive; as a
        /// background thread it does not keep the process alive on exit.
        /// </summary>
        private void AsyncGetSoftwareList()
        {
            animation_Loading.Begin();
            Thread thread = new Thread(GetSoftwareList);
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
        }
        /// <summary>
        /// 获得推荐软件
        /// </summary>
        private void GetSoftwareList()
        {
            // Runs off the UI thread, so the result goes back through BeginInvoke; WPF controls
            // may only be touched on their Dispatcher thread.
            var list = FavManager.GetIntance().GetRecommSoftware();
            LogHelper.WriteLog("Before BeginInvoke");
            this.Dispatcher.BeginInvoke(new Action<List<ItemInfo>>(AfterGetSoftwareList), list);
        }
        /// <summary>
        /// 加载完成，隐藏加载动画
        /// </summary>
        private void LoadingAnimationCompleted()
        {
            // Same steps as LoadingAnimationInterupt; the two names only mark whether loading
            // finished or was cut short.
            fav_loading.Visibility = Visibility.Hidden;
            animation_Loading.Stop();
        }

        /// <summary>
        /// 中断加载，隐藏加载动画
        /// </summary>
        private void LoadingAnimationInterupt()
        {
            fav_loading.Visibility = Visibility.Hidden;
            animation_Loading.Stop();
        }

        /// <summary>
        /// 加载推荐软件列表
        /// </summary>
        /// <param name="softList"></param>
        private void AfterGetSoftwareList(List<ItemInfo> softList)
        {
            ObservableCollection<ItemInfoViewModel> viewDataList = new ObservableCollection<ItemInfoViewModel>();
            // Trans assigns a fresh collection to its out parameter, replacing the one created
            // just above.
            Trans(softList, out viewDataList);
            Radio_Click_FLAG = false;    //加载完后，值更改
            LoadingAnimationCompleted();
            // If the user went back to website mode during the load, the list is dropped and
            // appGrid stays empty, so the next switch to applications fetches again.
            if (state == State.AddApp)  //在软件加载完后才选择中这个单选框的情况
            {
                AfterSoftwareUIChanged();
                appGrid.ItemsSource = viewDataList;
                if (softList.Count == 0)
                {
                    text.Text = "快来添加自己喜欢的应用吧";
                    text.Visibility = Visibility.Visible;
                }
                else
                {
                    text.Visibility = Visibility.Hidden;
                }
                this.state = State.AddApp;
                btnBrowser.Visibility = Visibility.Visible;
                BigDataMethod.AddSoftware(BigDataEvritraWelcomePageEvent.添加软件, ListToString(softList));
                LogHelper.WriteLog("After BeginInvoke");
                LogHelper.WriteLog("After Async");
            }

        }
        /// <summary>
        /// RadioButton选择添加网址时候的操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void webSiteRadioButton_Click(object sender, RoutedEventArgs e)
        {
            state = State.AddWeb;
            // The rebuilt list has no ticks; only the typed website still counts.
            isCheckedCounter = 0;
            hasWordCount = txtInput.Text != "" ? 1 : 0;
            this.WebUIChanged();
            // Fetched and wrapped anew on each website click, so earlier ticks in this grid are
            // lost.
            List<ItemInfo> list = FavManager.GetIntance().GetRecommendList();
            ObservableCollection<ItemInfoViewModel> viewDataList = new ObservableCollection<ItemInfoViewModel>();
            Trans(list, out viewDataList);
            webSiteGrid.ItemsSource = viewDataList;
            if (list.Count == 0)
            {
                text.Text = "快来添加自己喜欢的网站吧";
                text.Visibility = Visibility.Visible;
            }
            else
            {
                text.Visibility = Visibility.Hidden;

            }
            BigDataMethod.AddSoftware(BigDataEvritraWelcomePageEvent.添加网址, ListToString(list));
            this.txtInput.Focus();   //显示推荐网址的时候，让光标切换到网址输入框
        }
        #endregion

        #region 取消按钮
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            BigDataMethod.clickEvent(BigDataEvritraWelcomePageEvent.添加_取消);
            Close();
        }
        #endregion

        #region 方法：PreviewKeyDown/鼠标左击空处隐藏提示框
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Escape closes from any state, without the analytics call the close and cancel
            // buttons make.
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }

        /// <summary>
        /// A click on an empty area hides the popup before its delay runs out.
        /// </summary>
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            PopHide();
        }
        /// <summary>
        /// 在弹出框Pop显示提示启动文本
        /// </summary>
        /// <param name="text">显示的提示文本</param>
        private void PopShow(string text = "")
        {
            // N is the popup's text element. PopHide is handed to DelayWorker with a 2000 delay,
            // so the message hides itself unless a click hides it first.
            N.Text = text;
            animation_FadeIn.Begin();
            DelayWorker.DelayInvoke(2000, new Action(PopHide));
        }
        /// <summary>
        /// 隐藏弹出的Pop提示文本
        /// </summary>
        private void PopHide()
        {
            // A new delegate to the same method and target compares equal to the one queued in
            // PopShow, so this cancels that pending call before fading out.
            DelayWorker.CancelInvoke(new Action(PopHide));
            animation_FadeOut.Begin();
        }
        #endregion

        /// <summary>
        /// Joins titles with a comma after each, so "A" and "B" give "A,B," and an empty list gives
        /// an empty builder.
        /// </summary>
        private StringBuilder ListToString(List<ItemInfo> list)
        {
            StringBuilder str = new StringBuilder();
            for (int i = 0; i < list.Count; i++)
            {
                str = str.Append(list[i].Title).Append(",");
            }
            return str;
        }
        private void TextChanged(object sender, TextChangedEventArgs e)
        {
            // Updates hasWordCount for whichever box belongs to the current mode, then checks the
            // slot limit.
            if (state == State.AddWeb)
            {
                string inputText = txtInput.Text;
                if (("" != inputText))
                    hasWordCount = 1;
                else
                    hasWordCount = 0;
            }
            else
            {
                string inputText = txtAppInput.Text;
                // In application mode only a path to an existing file counts as an entry; a folder
                // or partial path gives 0.
                if (File.Exists(inputText))
                {
                    hasWordCount = 1;
                }
                else
                {
                    hasWordCount = 0;
                    string temp = inputText;
                    // The same text is written back to the box after the current event finishes,
                    // through the Dispatcher.
                    Application.Current.Dispatcher.BeginInvoke(new Action(() => { txtAppInput.Text = temp; }));
                }
            }
            // Typing is checked against the limit the same way ticking is.
            CheckPopDialog(isCheckedCounter, hasWordCount, By.Input, e);
        }

        /// <summary>
        /// Recounts ticks in the current grid on every click that bubbles up from it, then checks
        /// the limit.
        /// </summary>
        private void RefreshIconCount(object sender, RoutedEventArgs e)
        {
            int count = 0;
            if (state == State.AddWeb)
            {
                foreach (ItemInfoViewModel item in this.webSiteGrid.ItemsSource)
                {
                    if (item.IsChecked)
                        count++;
                }
            }
            else if (state == State.AddApp)
            {
                // appGrid has no source before the first software list arrives.
                if (appGrid.ItemsSource != null)
                {
                    foreach (ItemInfoViewModel item in this.appGrid.ItemsSource)
                    {
                        if (item.IsChecked)
                            count++;
                    }
                }
            }
            isCheckedCounter = count;

            CheckPopDialog(isCheckedCounter, hasWordCount, By.Click, e);
        }

        private void CheckPopDialog(int count_FromCheckBox, int count_FromTextBlock, By by, RoutedEventArgs e)
        {
            // Only going over the limit is refused. With 3 free slots, two ticks plus a typed
            // entry make 3 and pass; a fourth tick makes 4, shows the popup and is unticked.
            if (count_FromCheckBox + count_FromTextBlock > searchPageIconNum)
            {
                PopShow("啊哦，快捷方式添加已满\r\n 删除后即可再次添加哦");
                if (by == By.Click)
                    (e.OriginalSource as CheckBox).IsChecked = false;
                else
                {
                    if (state == State.AddApp)
                    {
                        // The box is cleared after the current TextChanged event finishes; the
                        // clear raises TextChanged again, which sets hasWordCount back to 0.
                        Application.Current.Dispatcher.BeginInvoke(new Action(() => { txtAppInput.Text = ""; }));
                    }
                    else
                    {
                        Application.Current.Dispatcher.BeginInvoke(new Action(() => { txtInput.Text = ""; }));
                    }
                }
            }
        }

        /// <summary>
        /// ItemInfo转化为ItemInfoViewModel
        /// </summary>
        /// <param name="dataList"></param>
        /// <param name="viewDataList"></param>
        private void Trans(List<ItemInfo> dataList, out ObservableCollection<ItemInfoViewModel> viewDataList)
        {
            // Every wrapped item starts unticked.
            viewDataList = new ObservableCollection<ItemInfoViewModel>();
            foreach (var item in dataList)
            {
                viewDataList.Add(new ItemInfoViewModel
                {
                    ItemInfo = item,
                    IsChecked = false
                });
            }
        }

        private void txtAppInput_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (0 == this.txtInput.Text.Length)
            {
                this.txtInput.Text = "https://";
                this.txtInput.SelectionStart = this.txtInput.Text.Length;
            }
        }

        #region 解决初始化的时候选中状态无法触发的问题
        private void Window_Deactivated(object sender, EventArgs e)
        {
            // True when the current mode has typed text or at least one tick; in application mode
            // any text counts here, not only an existing file.
            bool hasInput = false;
            if(state == State.AddApp)
            {
                if (txtAppInput.Text != "")
                {
                    hasInput = true;
                }
                // appGrid may still have no source while the software list loads.
                if (!hasInput && appGrid.ItemsSource != null)
                {
                    foreach (ItemInfoViewModel item in this.appGrid.ItemsSource)
                    {
                        if (item.IsChecked)
                        {
                            hasInput = true;
                            break;
                        }
                    }
                }
                    
            }else //state == State.AddWeb
            {
                if (txtInput.Text != "")
                {
                    hasInput = true;
                }
                if (!hasInput)
                {
                    foreach (ItemInfoViewModel item in webSiteGrid.ItemsSource)
                    {
                        if (item.IsChecked)
                        {
                            hasInput = true;
                            break;
                        }
                    }
                }
                    
            }
            // Nothing is closed while the file dialog is open. Right after a switch to
            // applications, Radio_Click_FLAG lets one deactivation pass.
            if (!hasInput && openFileDialog == null)
            {
                if (Radio_Click_FLAG == false)
                {
                    try
                    {
                        // BeginInvoke defers Close until the Deactivated event has finished.
                        this.Dispatcher.BeginInvoke(new Action(() => { this.Close(); }));
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                    }
                }
                // Cleared so that only a single deactivation is let through.
                this.Radio_Click_FLAG = false;
            }
        }
        #endregion

        /// <summary>
        /// Tells CheckPopDialog how to undo an entry over the limit: By.Click unticks the box,
        /// By.Input clears the text.
        /// </summary>
        private enum By
        {
            Input,
            Click
        }

        private enum State
        {
            AddWeb,
            AddApp
        }
    }
}
