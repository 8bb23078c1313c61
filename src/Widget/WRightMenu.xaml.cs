/*
 * Drives the floating ball's pop-up menu window. It builds function and software buttons from
 * configuration, loads and saves the top-most, edge-docking and quick-search toggles, and runs
 * each button's command. Window_SourceInitialized creates the buttons and hooks Deactivated, so
 * losing focus closes the menu. Window_Loaded docks the window, pins the main ball through host,
 * copies saved settings into the check boxes before hooking their handlers, and caches two
 * storyboards. The pin is released by the Unloaded handler that Window_Loaded attaches. A separate
 * set of name-based visibility helpers (MergeData, RenderUI, CheckStatus, the Update methods)
 * works on displayCollectionMerge.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using Newtonsoft.Json.Linq;
using Evritra.BigData;
using SpeedBall.Controls;
using SpeedBall.Common;
using System.Diagnostics;

namespace SpeedBall.Widget
{
    /// <summary>
    /// WRightMenu.xaml 的交互逻辑
    /// </summary>
    public partial class WRightMenu : Window
    {
        /// <summary>
        /// Thresholds that CheckStatus compares with the number of visible children of funcPanel to
        /// pick FuncDisPlayState.Normal or More.
        /// </summary>
        private const int Amount_FuncNormal = 4;
        private const int Amount_FuncMore = 6;

        /// <summary>
        /// The same thresholds for visible children of softPanel, feeding softwareDisPlayState.
        /// </summary>
        private const int Amount_SoftNormal = 2;
        private const int Amount_SoftMore = 4;

        private const string pcmName = "\\EvritraPcManager.exe";

        private bool FuncPanelHasMore = false;
        private bool SoftPanelHasMore = false;

        private FuncDisPlayState funcDisPlayState;
        private SoftwareDisPlayState softwareDisPlayState;
        /// <summary>
        /// Main ball handle taken in Window_Loaded. It receives SetPinup there and UnSetPinup in
        /// WRightMenu_Unloaded, so the two calls stay paired for one menu instance.
        /// </summary>
        private IUIPinup host;

        /// <summary>
        /// Storyboards taken from the window's resources in Window_Loaded and started by the
        /// settings and back buttons. They stay null until Window_Loaded has run.
        /// </summary>
        private Storyboard animation_Forward;
        private Storyboard animation_Backward;

        private MenuMode rightMenuMode;

        /// <summary>
        /// Parses a JSON string and reads three fields from it. A parse failure is logged and ends
        /// the method without an exception.
        /// </summary>
        static private void LoginInfo(string info)
        {
            string str = info;
            JObject jobj = null;
            try
            {
                LogHelper.WriteLog("parse Evritra Info");
                jobj = JObject.Parse(str);
                LogHelper.WriteLog(string.Format("After parsered json. root {0}", jobj.ToString()));
            }
            catch (System.Exception ex)
            {
                LogHelper.WriteLog("parse Evritra Info" + ex.Message);
                return;
            }
            // For a missing key the JObject indexer returns null, so ToString throws here. Only
            // parse errors are caught above.
            string headImg = jobj["headimg"].ToString();
            string nickName = jobj["sensitivename"].ToString();
            string userName = jobj["realusername"].ToString();
        }

        /// <summary>
        /// Write-only property. bigIcon shows modeStack and weight collapses it. Any other value
        /// leaves the visibility as it is, but is still stored in rightMenuMode.
        /// </summary>
        private MenuMode RightMenuMode
        {
            set
            {
                if (value == MenuMode.bigIcon)
                {
                    modeStack.Visibility = Visibility.Visible;
                }else if(value == MenuMode.weight)
                {
                    modeStack.Visibility = Visibility.Collapsed;
                }
                this.rightMenuMode = value;
            }
        }



        /// <summary>
        /// Local default visibility for each named button, used by MergeData as the base of
        /// displayCollectionMerge. Four function entries (cbBallWuRao, btnDeep, btnClean, btnSkin)
        /// and all four software entries are Visible, which CheckStatus maps to Normal and More.
        /// </summary>
        private DisplayCollection DefaultDisplayCollection = new DisplayCollection
        {
            funcList = new List<DisplayItemModel>
            {
                new DisplayItemModel{name = "btnInput", visiblity = Visibility.Collapsed},
                new DisplayItemModel{name = "btnTranslate", visiblity = Visibility.Collapsed},
                new DisplayItemModel{name = "cbBallWuRao", visiblity = Visibility.Visible},
                new DisplayItemModel{name = "btnDeep", visiblity = Visibility.Visible},
                new DisplayItemModel{name = "btnClean", visiblity = Visibility.Visible},
                new DisplayItemModel{name = "btnSkin", visiblity = Visibility.Visible},
            },
            softList = new List<DisplayItemModel>
            {
                new DisplayItemModel{name = "btnEvritraVideo", visiblity = Visibility.Visible},
                new DisplayItemModel{name = "btnEvritraGame", visiblity = Visibility.Visible},
                new DisplayItemModel{name = "btnEvritraVideo1", visiblity = Visibility.Visible},
                new DisplayItemModel{name = "btnEvritraGame1", visiblity = Visibility.Visible},
            },
            state = DataState.Local
        };

        DataDictionaryItem[] dictionaryItem =
         
            { 
                new DataDictionaryItem{itemName = "a", itemJsonName = "语音录入"},
                new DataDictionaryItem{itemName = "a", itemJsonName = "翻译"},
                new DataDictionaryItem{itemName = "a", itemJsonName = "极速模式"},
                new DataDictionaryItem{itemName = "a", itemJsonName = "深度加速"},
                new DataDictionaryItem{itemName = "a", itemJsonName = "垃圾清理"},
                new DataDictionaryItem{itemName = "a", itemJsonName = "皮肤中心"},
            };

        /// <summary>
        /// 菜单右键 构造函数
        /// </summary>
        public WRightMenu()
        {
            InitializeComponent();

            // With the main window as Owner, WPF keeps this menu above it and closes the menu when
            // the main window closes.
            this.Owner = MainWindow.GetInstance();
            this.Loaded += WRightMenu_Loaded;
        }

        private void WRightMenu_Loaded(object sender, RoutedEventArgs e)
        {
            // This is the only shown call, and it passes true, so the pcmSupportGrid layout is
            // shown and originGrid is collapsed.
            SwitchUI(true);
        }

        private void PrepareControl()
        {
            Button button = new Button();
            this.funcPanel.Children.Add(button);
        }

        private void AddFuncButton()
        {
            // Buttons are appended in the order the configuration returns them. A null list adds
            // nothing.
            List<ItemInfo> itemInfos = ConfigFacade.GetInstance().GetMenuBigItem();

            if (itemInfos == null)
            {
                return;
            }

            foreach (ItemInfo buttonInfo in itemInfos)
            {
                ButtonBase bt = null;
                // The cmd_speed item becomes a check box bound to speed mode rather than a command
                // button. The chained assignment also writes the current speed state into the
                // ItemInfo. IsChecked is set in the initializer before Checked/Unchecked are
                // attached, so the initial state does not fire cbBallWuRao_Checked, which would
                // close the menu.
                if (buttonInfo.Command == "cmd_speed")
                {
                    CheckBox checkBoxBt = new CheckBox() { 
                        IsChecked = buttonInfo.IsChecked = AppContext.GetInstance().IsSpeedMode,
                        Content = buttonInfo,
                        Style = Application.Current.Resources["MenuChkSpeed"] as Style,
                    };
                    bt = checkBoxBt;
                    checkBoxBt.Checked += cbBallWuRao_Checked;
                    checkBoxBt.Unchecked += cbBallWuRao_Unchecked;
                }
                else
                {
                    bt = new Button();
                    bt.Style = Application.Current.Resources["BigMenuBtn"] as Style;
                    bt.Content = buttonInfo;
                    // Content holds the ItemInfo so that menu_click can read Command and Param
                    // back from the sender.
                    bt.Click += menu_click;
                }
                this.funcPanel.Children.Add(bt);
            }
        }

        private void AddSoftButton()
        {
            // Same flow as AddFuncButton, but for the software panel.
            List<ItemInfo> itemInfos = ConfigFacade.GetInstance().GetMenuSmallItem();

            if (itemInfos == null)
            {
                return;
            }

            foreach (ItemInfo buttonInfo in itemInfos)
            {
                ButtonBase bt = null;
                bt = new Button();
                bt.Style = Application.Current.Resources["SmallMenuBtn"] as Style;
                bt.Content = buttonInfo;
                bt.Click += menu_click;

                // Each software item becomes a plain Button wired to menu_click. Unlike the
                // function panel, no check box variant is made here.
                this.softPanel.Children.Add(bt as Button);
            }
        }

        /// <summary>
        /// 界面加载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            WndHelper.SetExStyle(this);

            // Docks the menu to a different window depending on UIPattern; see
            // BindingParentWindow.
            BindingParentWindow();

            // 获取悬浮球样式
            host = AppManager.GetMainBall();
            // The ball stays pinned while the menu is shown. WRightMenu_Unloaded releases this
            // same level.
            host.SetPinup(EmPinLevel.OtherViewShow);

            LogHelper.WriteLog("菜单Load WPop_Window|Load");
            BigDataMethod.clickEvent("S0004");

            //个性化不可见
            SettingUIByWidgetState();

            EvritraBusiness.GetGameNoDisStatus();

            //置顶与贴边
            int topMostModel = EvritraBusiness.GetTopMostModel();
            int tieModel = EvritraBusiness.GetTieModel();

            // A stored value of 1 means on, and any other value leaves the box unchecked.
            // IsChecked is assigned before the handlers below are attached, so loading the saved
            // values does not save them again or report click events.
            cbBallTopMost.IsChecked = (topMostModel == 1);
            cbBallTie.IsChecked = (tieModel == 1);

            // The _new boxes show the same stored values and share the same handlers. Toggling
            // either set saves the setting, but the other box is not refreshed in this window.
            cbBallTopMost_new.IsChecked = (topMostModel == 1);
            cbBallTie_new.IsChecked = (tieModel == 1);

            //搜索方框
            int usingSearchModel = EvritraBusiness.GetBallUsingSearchModel();
            cbQuickSearch.IsChecked = (usingSearchModel == 1);

            //注册置顶与贴边事件
            cbBallTopMost.Checked += new RoutedEventHandler(cbBallTopMost_Checked);
            cbBallTopMost.Unchecked += new RoutedEventHandler(cbBallTopMost_Unchecked);
            cbBallTie.Checked += new RoutedEventHandler(cbBallTie_Checked);
            cbBallTie.Unchecked += new RoutedEventHandler(cbBallTie_Unchecked);

            cbBallTopMost_new.Checked += new RoutedEventHandler(cbBallTopMost_Checked);
            cbBallTopMost_new.Unchecked += new RoutedEventHandler(cbBallTopMost_Unchecked);
            cbBallTie_new.Checked += new RoutedEventHandler(cbBallTie_Checked);
            cbBallTie_new.Unchecked += new RoutedEventHandler(cbBallTie_Unchecked);

            //搜索勾选事件
            cbQuickSearch.Checked += CbQuickSearch_Checked;
            cbQuickSearch.Unchecked += CbQuickSearch_Unchecked;

            // Because of the "as" cast, a missing resource key leaves the field null.
            // btnSettingPop_Click or btnBack_Click would then throw on Begin.
            animation_Forward = this.Resources["Storyboard_Forward"] as Storyboard;
            animation_Backward = this.Resources["Storyboard_Backward"] as Storyboard;
            
            //皮肤和搜索
            if (AppContext.GetInstance().UIPattern == EmUIPattern.Normal)
            {
                // Quick search is offered only in the Normal pattern; Widget and any other pattern
                // hide it.
                cbQuickSearch.Visibility = Visibility.Visible;
            }
            else
            {
                cbQuickSearch.Visibility = Visibility.Collapsed;
            }

            DisplayLoginInfo();
            // Attached only here, so the pin set above is released only when this method has run
            // and host is assigned.
            this.Unloaded += WRightMenu_Unloaded;
        }

        private void WRightMenu_Unloaded(object sender, RoutedEventArgs e)
        {
            // Undoes the SetPinup made in Window_Loaded with the same level.
            this.host.UnSetPinup(EmPinLevel.OtherViewShow);
        }

        void cbBallTie_Unchecked(object sender, RoutedEventArgs e)
        {
            // Both tie check boxes route here, so the saved model follows whichever box was
            // toggled last.
            OnTieModel(0);
        }

        void cbBallTie_Checked(object sender, RoutedEventArgs e)
        {
            OnTieModel(1);
        }

        /// <summary>
        /// 置顶控制UI
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void cbBallTopMost_Unchecked(object sender, RoutedEventArgs e)
        {
            // Shared by cbBallTopMost and cbBallTopMost_new.
            OnTopMost(0);
        }

        /// <summary>
        /// 置顶控制UI
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void cbBallTopMost_Checked(object sender, RoutedEventArgs e)
        {
            OnTopMost(1);
        }

        private void GetDataFromServer()
        {
            // Fills serverDisplayCollection with fixed values tagged Server; this method makes no
            // request. Both software entries are Collapsed, while four function entries are
            // Visible.
            serverDisplayCollection = new DisplayCollection
            {
                funcList = new List<DisplayItemModel>
                {
                    new DisplayItemModel{name = "btnInput", visiblity = Visibility.Collapsed},
                    new DisplayItemModel{name = "btnTranslate", visiblity = Visibility.Collapsed},
                    new DisplayItemModel{name = "cbBallWuRao", visiblity = Visibility.Visible},
                    new DisplayItemModel{name = "btnDeep", visiblity = Visibility.Visible},
                    new DisplayItemModel{name = "btnClean", visiblity = Visibility.Visible},
                    new DisplayItemModel{name = "btnSkin", visiblity = Visibility.Visible},
                },
                softList = new List<DisplayItemModel>
                {
                    new DisplayItemModel{name = "btnEvritraVideo", visiblity = Visibility.Collapsed},
                    new DisplayItemModel{name = "btnEvritraGame", visiblity = Visibility.Collapsed},
                },
                state = DataState.Server
            };
        }

        /// <summary>
        /// Applies displayCollectionMerge visibility to each panel child by Name and counts the
        /// visible ones, so MergeData must run first. Every child must be a ButtonBase whose Name
        /// appears in the matching list. Otherwise the cast yields null and Name throws, or First
        /// throws InvalidOperationException.
        /// </summary>
        private void CheckStatus()
        {
            var funcVisible = 0;
            var softVisible = 0;

            for (int i = 0; i < funcPanel.Children.Count; i++)
            {
                var visibly = from items in displayCollectionMerge.funcList
                              where (funcPanel.Children[i] as ButtonBase).Name == items.name
                              select items.visiblity;

                // The query runs again at each First call. Only the first entry with a matching
                // name counts, so later duplicates are ignored.
                funcPanel.Children[i].Visibility = visibly.First();

                if (visibly.First() == Visibility.Visible)
                {
                    funcVisible++;
                }
            }

            // Only exact counts change the state. For example, 4 visible buttons set Normal, 6 set
            // More, and any other count keeps the previous value.
            if (funcVisible == Amount_FuncNormal)
            {
                funcDisPlayState = FuncDisPlayState.Normal;
            }
            if (funcVisible == Amount_FuncMore)
            {
                funcDisPlayState = FuncDisPlayState.More;
            }

            // Same pass for softPanel. With the default collection, 4 software buttons are
            // visible, so the state becomes More.
            for (int i = 0; i < softPanel.Children.Count; i++)
            {
                var visibly = from items in displayCollectionMerge.softList
                              where (softPanel.Children[i] as ButtonBase).Name == items.name
                              select items.visiblity;

                softPanel.Children[i].Visibility = visibly.First();

                if (visibly.First() == Visibility.Visible)
                {
                    softVisible++;
                }
            }

            if (softVisible == Amount_SoftNormal)
            {
                softwareDisPlayState = SoftwareDisPlayState.Normal;
            }
            if (softVisible == Amount_SoftMore)
            {
                softwareDisPlayState = SoftwareDisPlayState.More;
            }
        }

         private void BindingParentWindow()
        {
            // In the Normal pattern the menu is tied to the main window; every other pattern ties
            // it to the text search view.
            if (AppContext.GetInstance().UIPattern == EmUIPattern.Normal)
            {
                WndHelper.TieWnd(this, MainWindow.GetInstance(), false);
            }
            else
            {
                WndHelper.TieToWidgetWndForWeightRightMenu(this, WTextSearchView.GetInstance());
            }   
        }

        /// <summary>
        /// 动态界面
        /// </summary>
        private void SettingUIByWidgetState()
        {
            // Only Widget hides modeStack; Normal and any other pattern show it. This differs from
            // the quick-search rule in Window_Loaded, which shows only for Normal.
            if (AppContext.GetInstance().UIPattern == EmUIPattern.Widget)
            {
                modeStack.Visibility = Visibility.Collapsed;
            }
            else
            {
                modeStack.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Unlike CheckStatus, a child without a matching name keeps its current visibility, and
        /// nothing is counted. Every child of both panels must still be a ButtonBase, or the
        /// foreach cast throws.
        /// </summary>
        private void RenderUI()
        {
            //根据displayCollectionMerge来显示界面
            SettingUIByWidgetState();

            foreach (ButtonBase item in funcPanel.Children)
            {
                foreach (var display in displayCollectionMerge.funcList)
                {
                    if (display.name == item.Name)
                    {
                        item.Visibility = display.visiblity;
                        break;
                    }
                }
            }

            foreach (ButtonBase item in softPanel.Children)
            {
                foreach (var display in displayCollectionMerge.softList)
                {
                    if (display.name == item.Name)
                    {
                        item.Visibility = display.visiblity;
                        break;
                    }
                }
            }
        }

        private void ResetHeight()
        {
        }

        private void OnTopMost(int Model)
        {
            // The raw value is saved before the branch, and the branch treats only 1 as on. For
            // example, 2 is saved as 2 but applied as off.
            EvritraBusiness.SaveTopMostModel(Model);

            if (Model == 1)
            {
                BigDataMethod.clickEvent("S0031");
                MainWindow.GetInstance().SetTopMostMode(true);
            }
            else
            {
                BigDataMethod.clickEvent("S0030");
                MainWindow.GetInstance().SetTopMostMode(false);
            }
        }

        private void OnTieModel(int Model)
        {
            // Here only 0 means off, and any other value turns edge mode on. For example, 2 is
            // saved as 2 and applied as on, the reverse of OnTopMost's test.
            EvritraBusiness.SaveTieModel(Model);

            if (Model == 0)
            {
                //悬浮球贴边模式关闭
                BigDataMethod.clickEvent("S0032");
                AppContext.GetInstance().IsBallTieMode = false;
            }
            else
            {
                AppContext.GetInstance().IsBallTieMode = true;
                //悬浮球贴边模式开启
                BigDataMethod.clickEvent("S0033");
            }
        }
        /// <summary>
        /// Applies speed mode to the main window, saves it, then closes the menu. The handler is
        /// attached only after AddFuncButton sets the initial state, so building the box does not
        /// close the menu.
        /// </summary>
        private void cbBallWuRao_Checked(object sender, RoutedEventArgs e)
        {
            BigDataMethod.clickEvent("S0021", "mode", "1");

            MainWindow.GetInstance().SetTopSpeed(EmInnerState.TopSpeed);

            // 保存设置
            EvritraBusiness.SetGameNoDisStatus(true);

            this.Close();
        }

        private void cbBallWuRao_Unchecked(object sender, RoutedEventArgs e)
        {
            BigDataMethod.clickEvent("S0021", "mode", "0");

            // Same sequence as the checked case, returning the main window to the normal state.
            MainWindow.GetInstance().SetTopSpeed(EmInnerState.Normal);
            // 保存设置
            EvritraBusiness.SetGameNoDisStatus(false);

            this.Close();
        }

        private void Window_SourceInitialized(object sender, EventArgs e)
        {
            // Focus loss closes the menu, so it behaves like a transient pop-up.
            this.Deactivated += WRightMenu_Deactivated;

            //添加按钮
            AddFuncButton();
            // Buttons are appended to panels that may already hold XAML children. The name-based
            // helpers match them only by Name.
            AddSoftButton();
        }

        void WRightMenu_Deactivated(object sender, EventArgs e)
        {
            LogHelper.WriteLog("菜单失去焦点  WPop_Window|Deactivate");
            LogHelper.Debug("active wnd " + WTextSearchView.GetInstance().getWinActiveType().ToString());
            LogHelper.Debug("wtextsearch state " + WTextSearchView.GetInstance().CurrentState.ToString());

            try
            {
                // Close is queued on the dispatcher rather than called inside the Deactivated
                // handler, so the deactivation finishes before the window closes. The catch covers
                // only the queuing, not errors raised later by Close.
                Action action = new Action(this.Close);

                this.Dispatcher.BeginInvoke(action);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        private void SetUI()
        {
        }

        private void GetSettings()
        { }

        private void MergeCollection()
        { }

        private void btnExitPop_Click(object sender, RoutedEventArgs e)
        {
            BigDataMethod.clickEvent("S0035");

            this.Close();
            // The menu is closed before the application quit is requested.
            EvritraBusiness.ApplicationQuit();
        }

        /// <summary>
        /// 更多菜单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void menu_click(object sender, RoutedEventArgs e)
        {
            // Only a Button whose Content is an ItemInfo gets past these checks. The speed
            // CheckBox from AddFuncButton is not a Button, so it never takes this path.
            Button menu = sender as Button;

            if (menu == null || menu.Content == null)
            {
                return;
            }

            ItemInfo itemInfo = menu.Content as ItemInfo;

            if (itemInfo == null)
            {
                return;
            }

            // The command runs before its click event is reported. A null Command skips both,
            // because none of the compared strings is null.
            if (itemInfo.Command != null)
            {
                EvritraBusiness.RunCommand(itemInfo.Command, itemInfo.Param);
            }

            if (itemInfo.Command == "cmd_skin")
            {
                BigDataMethod.clickEvent("S0024");
            }
            else if (itemInfo.Command == "cmd_clean")
            {
                BigDataMethod.clickEvent("S0023");
            }
            else if (itemInfo.Command == "cmd_deep")
            {
                BigDataMethod.clickEvent("S0022");
            }else if (itemInfo.Command == "cmd_voicedict")
            {
                BigDataMethod.clickEvent("S0025");
            }
            else if (itemInfo.Command == "cmd_voicetrans")
            {
                BigDataMethod.clickEvent("S0026");
            }
            else if (itemInfo.Command == "cmd_video")
            {
                BigDataMethod.clickEvent("S0027");
            }
            else if (itemInfo.Command == "cmd_gamecenter")
            {
                BigDataMethod.clickEvent("S0028");
            }

            // Only deep, skin and clean close the menu; every other command leaves it open.
            if (itemInfo.Command == "cmd_deep" || itemInfo.Command == "cmd_skin" || itemInfo.Command == "cmd_clean")
            {
                Close();
            }
        }

        private void btnSettingPop_Click(object sender, RoutedEventArgs e)
        {
            BigDataMethod.clickEvent("S0029");
            // Plays the switch to the settings view; btnBack_Click plays animation_Backward to
            // return.
            animation_Forward.Begin();
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {

            BigDataMethod.clickEvent("S0034");
            animation_Backward.Begin();
        }

        private void DisplayLoginInfo()
        {
            // When no user is logged in, the image, name and tooltip keep their XAML values.
            if (!LoginManager.GetInstance().IsLogined)
            {
                return;
            }

            string headImgURL = LoginManager.GetInstance().GetIconPath();
            string userSensitiveName = LoginManager.GetInstance().GetDesensitiveUserName();
            string loginUserName = LoginManager.GetInstance().GetUserName();

            // Only the first argument fills the single placeholder, so only the icon path appears
            // in the log line.
            LogHelper.WriteLog(string.Format("登陆信息 :{0}", headImgURL, userSensitiveName, loginUserName));

            if(!string.IsNullOrEmpty(headImgURL))
            {
                // The Uri(string) constructor needs an absolute URI, so a non-empty relative or
                // malformed path throws here.
                userImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(headImgURL));
            }
            
            // Prefers the desensitized name and falls back to the login name. If both are empty
            // the text is left as it was, while the tooltip is always set to the login name.
            if(!string.IsNullOrEmpty(userSensitiveName))
            {
                userName.Text = userSensitiveName;
            }
            else if(!string.IsNullOrEmpty(loginUserName))
            {
                userName.Text = loginUserName;
            }
            userName.ToolTip = loginUserName;
        }
        DisplayCollection serverDisplayCollection;

        DisplayCollection displayCollectionMerge;

        void UnitTesting()
        {
            // Builds a fixed Server-tagged collection in which only the first two software entries
            // are visible. Nothing in this method reads it back.
            serverDisplayCollection = new DisplayCollection
            {
                funcList = new List<DisplayItemModel>
                {
                    new DisplayItemModel{name = "btnInput", visiblity = Visibility.Collapsed},
                    new DisplayItemModel{name = "btnTranslate", visiblity = Visibility.Collapsed},
                    new DisplayItemModel{name = "cbBallWuRao", visiblity = Visibility.Visible},
                    new DisplayItemModel{name = "btnDeep", visiblity = Visibility.Visible},
                    new DisplayItemModel{name = "btnClean", visiblity = Visibility.Visible},
                    new DisplayItemModel{name = "btnSkin", visiblity = Visibility.Visible},
                },
                softList = new List<DisplayItemModel>
                {
                    new DisplayItemModel{name = "btnEvritraVideo", visiblity = Visibility.Visible},
                    new DisplayItemModel{name = "btnEvritraGame", visiblity = Visibility.Visible},
                    new DisplayItemModel{name = "btnEvritraVideo1", visiblity = Visibility.Collapsed},
                    new DisplayItemModel{name = "btnEvritraGame1", visiblity = Visibility.Collapsed},
                },
                state = DataState.Server
            };
        }

        void MergeData()
        {
            // Starts the merged view from DefaultDisplayCollection and marks it Merged. No server
            // values are applied here, so it carries the local visibilities. CheckStatus, RenderUI
            // and both Update methods read displayCollectionMerge and need this call first.
            displayCollectionMerge = DefaultDisplayCollection;

            displayCollectionMerge.SoftList = displayCollectionMerge.softList;
            displayCollectionMerge.FuncList = displayCollectionMerge.funcList;

            displayCollectionMerge.state = DataState.Merged;
        }

        void UpdateFuncDataItem(DisplayItemModel dataItem)
        {
            bool found = false;
            // Replaces the first entry with the same name, or appends if none matches. For
            // example, an item named btnInput replaces index 0 of the default list, while a new
            // name is appended as a seventh entry.
            for (int i = 0; i < displayCollectionMerge.funcList.Count; i++)
            {
                if (displayCollectionMerge.funcList[i].name == dataItem.name)
                {
                    displayCollectionMerge.funcList[i] = dataItem;
                    found = true;
                    break;
                }
            }
            if (!found)
            {
                displayCollectionMerge.funcList.Add(dataItem);
            }
        }

        void UpdateSoftDataItem(DisplayItemModel dataItem)
        {
            bool found = false;
            // Same replace-or-append rule for software entries. A new name becomes the fifth entry
            // after the default four.
            for (int i = 0; i < displayCollectionMerge.softList.Count; i++)
            {
                if (displayCollectionMerge.softList[i].name == dataItem.name)
                {
                    displayCollectionMerge.softList[i] = dataItem;
                    found = true;
                    break;
                }
            }
            if (!found)
            {
                displayCollectionMerge.softList.Add(dataItem);
            }
        }

        void OnSwitchSearch(int Model)
        {
            // 0 turns quick search off and any other value turns it on. Both the in-memory flag
            // and the saved setting are updated in either case.
            if (Model == 0)
            {
                //关闭悬浮球快速搜索
                BigDataMethod.clickEvent(BigDataEvritraWelcomePageEvent.关闭快速搜索);
                AppContext.GetInstance().IsBallShowSearch = false;
                EvritraBusiness.SaveUsingSearchModel(false);
            }
            else
            {
                //开启悬浮球快速搜索
                BigDataMethod.clickEvent(BigDataEvritraWelcomePageEvent.开启快速搜索);
                AppContext.GetInstance().IsBallShowSearch = true;
                EvritraBusiness.SaveUsingSearchModel(true);
            }
        }

        void CbQuickSearch_Checked(object sender, RoutedEventArgs e)
        {
            BigDataMethod.clickEvent("S0059");
            // This handler reports its own event, and OnSwitchSearch then reports a second one for
            // the same change.
            OnSwitchSearch(1);
        }

        void CbQuickSearch_Unchecked(object sender, RoutedEventArgs e)
        {
            BigDataMethod.clickEvent("S0060");
            OnSwitchSearch(0);
        }

        private void SwitchUI(bool pcmVersionSupport)
        {
            // true shows pcmSupportGrid and false shows originGrid. Exactly one of the two grids
            // is visible after each call.
            if (pcmVersionSupport)
            {
                this.pcmSupportGrid.Visibility = Visibility.Visible;
                this.originGrid.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.pcmSupportGrid.Visibility = Visibility.Collapsed;
                this.originGrid.Visibility = Visibility.Visible;
            }
        }

        private void btnLaunchPcm_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string installPath = EvritraBusiness.GetInstallPath();
                // The executable name is appended directly, so the returned install path must
                // already end with a separator.
                installPath += "EvritraPcManager.exe";

                // A missing file is skipped without a message. Errors from the path lookup or
                // Process.Start are logged, and the click event below is reported in every case.
                if(File.Exists(installPath))
                {
                    Process.Start(installPath);
                }
            }
            catch(Exception ex)
            {
                LogHelper.WriteLog("Can not open pcm." + ex.Message);
            }

            BigDataMethod.clickEvent("S0000");
        }
    }
}
