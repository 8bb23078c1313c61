/*
 * Runs a pop-up menu window that is owned by the main window, placed beside it when loaded and
 * closed as soon as it loses focus. On load it pins the main ball at the OtherViewShow level, and
 * Window_Deactivated releases that pin when the menu goes away. Each action button launches PCM
 * with a fixed argument string and logs a click event, while the exit button closes the menu and
 * quits the application. The two check boxes start from AppContext state and, when clicked, save
 * and apply the topmost or tie mode.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Evritra.BigData;

namespace SpeedBall.Widget
{
    /// <summary>
    /// WRightMenuOptimiz.xaml 的交互逻辑
    /// </summary>
    public partial class WRightMenuOptimiz : Window
    {
        /// <summary>
        /// Set in SetWinPostion on Loaded and used again in Window_Deactivated. It stays null if
        /// the window is deactivated before Loaded has run, and then no pin is held to release.
        /// </summary>
        private IUIPinup host;
        public WRightMenuOptimiz()
        {
            InitializeComponent();
            // The check boxes mirror the current AppContext flags, so the menu opens showing the
            // live settings rather than the XAML defaults.
            this.cbBallTopMost_new.IsChecked = AppContext.GetInstance().IsBallTopMost;
            this.cbBallTie_new.IsChecked = AppContext.GetInstance().IsBallTieMode;
            this.btn_lj.Content = "空间清理";
            // 设置主窗口对象
            this.Owner = MainWindow.GetInstance();
            this.Loaded += WRightMenuOptimiz_Loaded;
        }

        //================================
        // Function : WRightMenuOptimiz_Loaded
        // Purpose : WRightMenuOptimiz_Loaded
        // Parameters : sender,e
        // Return value : 
        //================================
        private void WRightMenuOptimiz_Loaded(object sender, RoutedEventArgs e)
        {
            // Positioning waits for Loaded, so Width and Height are read after the window has been
            // initialised.
            this.SetWinPostion();
            BigDataMethod.clickEvent("S0004");
        }
        //================================
        // Function : SetWinPostion
        // Purpose : 设置窗口的位置
        // Parameters : 
        // Return value : 
        //================================
        private void SetWinPostion()
        {
            host = AppManager.GetMainBall();
            // The pin taken here is released in Window_Deactivated with the same level, so the two
            // calls must stay paired.
            host.SetPinup(EmPinLevel.OtherViewShow);

            double screenWidth = SystemParameters.PrimaryScreenWidth;
            double screenHeight = SystemParameters.PrimaryScreenHeight;

            double parentTop = Owner.Top;
            double parentLeft = Owner.Left;

            double x = 0;
            double y = 0;

            x = parentLeft;
            // If the menu would run within 40 pixels of the right screen edge, it is shifted left.
            // For example, with screen width 1920, Width 300 and parentLeft 1700, 2000 > 1880, so
            // x = 1700 + 120 - 300 = 1520. Otherwise it sits 20 pixels right of the owner.
            if (parentLeft + this.Width > screenWidth - 40)
            {
                Console.WriteLine("left66");
                x = parentLeft + 120 - this.Width;
            }
            else
            {
                x += 20;
            }

            // The menu sits below the owner when there is room above the bottom 110 pixels, and
            // above it otherwise. With screen height 1080 and Height 400, parentTop 200 gives 600
            // < 970, so y = 200 + 400 - 170 = 430. parentTop 800 gives 1200 ≥ 970, so y = 800 -
            // 400 + 40 = 440.
            if (parentTop + this.Height < screenHeight - 110)
            {
                y = parentTop + this.Height - 170;
                Console.WriteLine("top 1");
            }
            else
            {
                y = parentTop - this.Height + 40;
                Console.WriteLine("top 2");
            }

            this.Left = x;
            this.Top = y;
        }


        //================================
        // Function : btnExitPop_Click
        // Purpose : 退出程序
        // Parameters : sender,e
        // Return value : 
        //================================
        private void btnExitPop_Click(object sender, RoutedEventArgs e)
        {
            BigDataMethod.clickEvent("S0035");

            // The menu is closed before the application quit is requested.
            this.Close();
            // 退出程序
            EvritraBusiness.ApplicationQuit();
        }
        
        //================================
        // Function : Window_Deactivated
        // Purpose : 窗口失去焦点自动关闭
        // Parameters : sender,e
        // Return value : 
        //================================
        private void Window_Deactivated(object sender, EventArgs e)
        {
           
            BigDataMethod.reportEvent("S0005");
            
            //此处实现窗口失去焦点关闭，使用异步方法，防止当异步执行后面的动画操作时，关闭窗体会出现异常
            Action action = new Action(this.Close);
            // Close is queued on the dispatcher rather than called inside the Deactivated handler.
            // The pin release on the next line therefore runs before the window has actually
            // closed.
            this.Dispatcher.BeginInvoke(action);
            // The null check covers a deactivation that arrives before Loaded has set host.
            host?.UnSetPinup(EmPinLevel.OtherViewShow);
        }
         

        private void btn_tj_Click(object sender, RoutedEventArgs e)
        {
            // Each action button passes its own fixed argument string to CallPCM, then logs its
            // own click event code.
            AppContext.GetInstance().CallPCM("--source=speedball --pcmsourcetab=home --pcmtabname=home");

            BigDataMethod.clickEvent("S0036");
           
        }

        private void btn_js_Click(object sender, RoutedEventArgs e)
        {
            AppContext.GetInstance().CallPCM("--source=speedball --pcmsourcetab=newoptopen --pcmtabname=home --pcmtabpage=home/index --pcmtabparam=DeviceinfoAccel --pcmtabtimer=1");

            BigDataMethod.clickEvent("S0037");

        }

        private void btn_sd_Click(object sender, RoutedEventArgs e)
        {
            AppContext.GetInstance().CallPCM("--source=speedball --pcmsourcetab=service --pcmtabname=service --pcmtabpage=service");

            BigDataMethod.clickEvent("S0107");

        }

        private void btn_lj_Click(object sender, RoutedEventArgs e)
        {
            AppContext.GetInstance().CallPCM("--source=speedball --pcmsourcetab=clean --pcmtabname=clean");

            BigDataMethod.clickEvent("S0039");

        }

        //================================
        // Function : OnTieModel
        // Purpose : 跟随模式
        // Parameters : Model
        // Return value : 
        //================================
        private void OnTieModel(int Model)
        {
            EvritraBusiness.SaveTieModel(Model);
            // Only 0 turns tie mode off. Any other value turns it on, and the value is saved
            // before AppContext is updated.
            if (Model == 0)
            {
                BigDataMethod.clickEvent("S0032");
                AppContext.GetInstance().IsBallTieMode = false;
            }
            else
            {
                AppContext.GetInstance().IsBallTieMode = true;
                BigDataMethod.clickEvent("S0033");
            }
        }
        /// <summary>
        /// 跟随模式
        /// </summary>   
        private void cbBallTie_new_Click(object sender, RoutedEventArgs e)
        {
            // An unchecked or indeterminate (null) state maps to 0, and only a checked state maps
            // to 1.
            int Model = this.cbBallTie_new.IsChecked == true ? 1 : 0;
            this.OnTieModel(Model);
        }

        //================================
        // Function : OnTopMost
        // Purpose : 置顶
        // Parameters : Model
        // Return value : 
        //================================
        private void OnTopMost(int Model)
        {
            EvritraBusiness.SaveTopMostModel(Model);
            // Only 1 enables topmost mode. Every other value disables it on the main window after
            // the choice is saved.
            if (1 == Model)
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

        //================================
        // Function : cbBallTopMost_new_Click
        // Purpose : 置顶
        // Parameters : sender,e
        // Return value : 
        //================================
        private void cbBallTopMost_new_Click(object sender, RoutedEventArgs e)
        {
            // This uses the same mapping as the tie check box: checked gives 1, and unchecked or
            // null gives 0.
            int Model = this.cbBallTopMost_new.IsChecked == true ? 1 : 0;
            this.OnTopMost(Model);
        }



    }


}
