/*
 * Drives a small pop-up settings window owned by the main window's singleton. On load it reads
 * stored settings into four check boxes and then wires their Checked/Unchecked handlers, which
 * save each change through EvritraBusiness, update MainWindow or AppContext, and call
 * BigDataMethod.clickEvent. Menu buttons run the command string in their Tag, and the window
 * closes itself whenever it loses activation. When AppContext.UseIndependSearch is set, the
 * quick-search check box is hidden and the window shrinks by its height.
 */
using SpeedBall.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using Evritra.BigData;

namespace SpeedBall
{
    /// <summary>
    /// PopWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PopWindow : Window
    {
        /// <summary>
        /// AdjustUI changes the layout only for IndependentMode.
        /// </summary>
        private enum Mode
        {
            IndependentMode,
            DependentMode
        }
        public PopWindow()
        {
            // Making the main window the Owner keeps this pop-up above it and closes or minimizes
            // the pop-up along with it.
            InitializeComponent();
            Owner = MainWindow.GetInstance();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            // Deactivated is hooked once the native window exists, and its handler closes the
            // pop-up.
            Deactivated += PopWindow_Deactivated;

            // In independent-search mode the quick-search option is removed before the window is
            // first shown.
            if(AppContext.GetInstance().UseIndependSearch)
            {
                IndependentMode();
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            WndHelper.SetExStyle(this);
            WndHelper.TieWnd(this, MainWindow.GetInstance(), false);

            LogHelper.WriteLog("Pop_Window|Load");

            //初始化面板上的相关设置
            bool gameNoDisStatus = EvritraBusiness.GetGameNoDisStatus();
            // Check states are assigned before any Checked/Unchecked handler is attached. Loading
            // the stored values therefore does not save them again, report events, or close the
            // window through the cbBallWuRao handlers.
            cbBallWuRao.IsChecked = gameNoDisStatus;


            int gameTopMostModel = EvritraBusiness.GetTopMostModel();
            int gameTieModel = EvritraBusiness.GetTieModel();
            int ballUsingSearchModel = EvritraBusiness.GetBallUsingSearchModel();

            // Each stored model is an int in which only 1 means on, so 0 or any other value leaves
            // the box unchecked.
            cbBallTopMost.IsChecked = (gameTopMostModel == 1);
            cbBallTie.IsChecked = (gameTieModel == 1);
            cbQuickSearch.IsChecked = (ballUsingSearchModel == 1);

            this.cbBallWuRao.Checked += new RoutedEventHandler(cbBallWuRao_Checked);
            this.cbBallWuRao.Unchecked += new RoutedEventHandler(cbBallWuRao_Unchecked);

            this.cbBallTopMost.Checked += new RoutedEventHandler(cbBallTopMost_Checked);
            this.cbBallTopMost.Unchecked += new RoutedEventHandler(cbBallTopMost_Unchecked);

            this.cbBallTie.Checked += new RoutedEventHandler(cbBallTie_Checked);
            this.cbBallTie.Unchecked += new RoutedEventHandler(cbBallTie_Unchecked);

            this.cbQuickSearch.Checked += new RoutedEventHandler(CbQuickSearch_Checked);
            this.cbQuickSearch.Unchecked += new RoutedEventHandler(CbQuickSearch_Unchecked);

            BigDataMethod.clickEvent(BigDataEvritraWelcomePageEvent.右键菜单展示, null, null, null, null, null, null);
        }

        /// <summary>
        /// Toggling quick search makes two clickEvent calls: this one with "select" and "on"/"off",
        /// and a second one inside OnSwitchSearch.
        /// </summary>
        private void CbQuickSearch_Unchecked(object sender, RoutedEventArgs e)
        {
            BigDataMethod.clickEvent(BigDataEvritraWelcomePageEvent.搜索框开关, "select", "off", null, null, null, null);
            OnSwitchSearch(0);
        }

        private void CbQuickSearch_Checked(object sender, RoutedEventArgs e)
        {
            BigDataMethod.clickEvent(BigDataEvritraWelcomePageEvent.搜索框开关, "select", "on", null, null, null, null);
            OnSwitchSearch(1);
        }


        private void PopWindow_Deactivated(object sender, EventArgs e)
        {
            LogHelper.WriteLog("Pop_Window|Deactivate");

            try
            {
                // Close is queued on the dispatcher instead of being called inside the Deactivated
                // event, so it runs after deactivation finishes. Any exception from queuing is
                // only written to the console.
                this.Dispatcher.BeginInvoke(new Action(Close));
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }

        public void ShowPop()
        {
        }

        private void btnExitPop_Click(object sender, RoutedEventArgs e)
        {
            BigDataMethod.clickEvent(BigDataEvritraWelcomePageEvent.本次退出, null, null, null, null, null, null);
            this.Close();
            EvritraBusiness.ApplicationQuit();
        }

        private void btnLPM_Click(object sender, RoutedEventArgs e)
        {
            EvritraBusiness.OpenPCM(null);
        }

        private void cbBallTopMost_Checked(object sender, RoutedEventArgs e)
        {
            this.OnTopMost(1);
        }

        private void cbBallTopMost_Unchecked(object sender, RoutedEventArgs e)
        {
            this.OnTopMost(0);
        }

        private void cbBallTie_Unchecked(object sender, RoutedEventArgs e)
        {
            OnTieModel(0);
        }

        private void cbBallTie_Checked(object sender, RoutedEventArgs e)
        {
            OnTieModel(1);
        }

        private void OnTopMost(int Model)
        {
            // The choice is saved before it is applied. Model 1 turns top-most on, and every other
            // value turns it off.
            EvritraBusiness.SaveTopMostModel(Model);

            if (Model == 1)
            {
                BigDataMethod.clickEvent(BigDataEvritraWelcomePageEvent.开启悬浮球置顶, null, null, null, null, null, null);
                MainWindow.GetInstance().SetTopMostMode(true);
            }
            else
            {
                BigDataMethod.clickEvent(BigDataEvritraWelcomePageEvent.关闭悬浮球置顶, null, null, null, null, null, null);
                MainWindow.GetInstance().SetTopMostMode(false);
            }
        }

        private void OnTieModel(int Model)
        {

            // The test here is on 0, unlike OnTopMost: Model 0 turns tie mode off and any other
            // value turns it on, with the flag kept in AppContext.IsBallTieMode.
            EvritraBusiness.SaveTieModel(Model);

            if (Model == 0)
            {
                BigDataMethod.clickEvent(BigDataEvritraWelcomePageEvent.关闭自动贴边, null, null, null, null, null, null);
                AppContext.GetInstance().IsBallTieMode = false;
            }
            else
            {
                AppContext.GetInstance().IsBallTieMode = true;
                BigDataMethod.clickEvent(BigDataEvritraWelcomePageEvent.开启自动贴边, null, null, null, null, null, null);
            }

        }
        private void OnSwitchSearch(int Model)
        {

            // Model 0 turns quick search off and any other value turns it on. Only the off branch
            // calls RefreshPopBtns, and it does so after IsBallShowSearch is cleared. Both
            // branches save the setting last.
            if (Model == 0)
            {
                BigDataMethod.clickEvent(BigDataEvritraWelcomePageEvent.关闭快速搜索, null, null, null, null, null, null);
                AppContext.GetInstance().IsBallShowSearch = false;
                MainWindow.GetInstance().RefreshPopBtns();
                EvritraBusiness.SaveUsingSearchModel(false);
            }
            else
            {
                BigDataMethod.clickEvent(BigDataEvritraWelcomePageEvent.开启快速搜索, null, null, null, null, null, null);
                AppContext.GetInstance().IsBallShowSearch = true;
                EvritraBusiness.SaveUsingSearchModel(true);
            }

        }

        private void cbBallWuRao_Checked(object sender, RoutedEventArgs e)
        {
            BigDataMethod.clickEvent(BigDataEvritraWelcomePageEvent.开启极速模式, null, null, null, null, null, null);
            // The main window switches to EmInnerState.TopSpeed and the status is stored before
            // the pop-up closes, and unchecking below mirrors this with EmInnerState.Normal.
            MainWindow.GetInstance().SetTopSpeed(EmInnerState.TopSpeed);
            EvritraBusiness.SetGameNoDisStatus(true);
            this.Close();
        }

        private void cbBallWuRao_Unchecked(object sender, RoutedEventArgs e)
        {
            BigDataMethod.clickEvent(BigDataEvritraWelcomePageEvent.关闭极速模式, null, null, null, null, null, null);
            MainWindow.GetInstance().SetTopSpeed(EmInnerState.Normal);
            EvritraBusiness.SetGameNoDisStatus(false);
            this.Close();
        }

        private void menu_click(object sender, RoutedEventArgs e)
        {
            // All menu buttons share this handler and carry their command in Tag. A missing
            // sender, a missing Tag or a non-string Tag does nothing.
            Button btn = sender as Button;
            if (btn == null || btn.Tag == null)
                return;

            string menu_cmd = btn.Tag as string;
            if (menu_cmd != null)
            {
                // Any string command is run, including ones not listed below.
                EvritraBusiness.RunCommand(menu_cmd, null);
            }

            if (menu_cmd == "cmd_skin")
            {
                BigDataMethod.clickEvent(BigDataEvritraWelcomePageEvent.皮肤中心, null, null, null, null, null, null);
            }
            else if (menu_cmd == "cmd_clean")
            {
                BigDataMethod.clickEvent(BigDataEvritraWelcomePageEvent.垃圾清理, null, null, null, null, null, null);
            }
            else if (menu_cmd == "cmd_deep")
            {
                BigDataMethod.clickEvent(BigDataEvritraWelcomePageEvent.深度加速, null, null, null, null, null, null);
            }

            // Only these three commands close the pop-up, and other commands leave it open.
            if(menu_cmd=="cmd_deep"||menu_cmd=="cmd_skin"||menu_cmd=="cmd_clean")
            {
                Close();
            }
        }

        private void IndependentMode()
        {
            AdjustUI(Mode.IndependentMode);
        }

        private void AdjustUI(Mode mode)
        {   
            //独立按钮需求更改:独立按钮模式不显示搜索框开关并不传任何搜索框
            if (mode == Mode.IndependentMode)
            {
                // Height is reduced by the check box's Height before the box is collapsed, so the
                // window does not keep an empty gap.
                this.Height -= this.cbQuickSearch.Height;
                cbQuickSearch.Visibility = Visibility.Collapsed;
            }
        }
    }
}
