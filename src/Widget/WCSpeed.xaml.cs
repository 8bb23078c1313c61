/*
 * Shows one of two buttons, accelerate or game settings, chosen once when the control initializes
 * from the app context's game-setting support. Each button click starts its own action and then
 * reports a click event with the current mode. BigDataOnShow reports which button is showing,
 * along with an open or close status.
 */
using SpeedBall.Common;
using System;
using System.Windows;
using System.Windows.Controls;

namespace SpeedBall.Widget
{
    /// <summary>
    /// WCSpeed.xaml 的交互逻辑
    /// </summary>
    public partial class WCSpeed : UserControl
    {
        public WCSpeed()
        {
            InitializeComponent();
        }

        private void btnAcceler_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The action starts before the mode is read and the click is reported, so the report
            // carries the mode as it stands after the action has been launched.
            Accelerater.GetInstance().StartClear(EmAccelerater.SuspendView);

            var mode = EvritraBusiness.BigDataGetMode();

            Evritra.BigData.BigDataMethod.clickEvent("S0009", "mode", mode);
        }
        //加载皮肤
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

        }


        /// <summary>
        /// Initialized fires before Loaded, and nothing here calls UpdateButton again, so the
        /// button choice stays fixed even if the setting changes later.
        /// </summary>
        private void UserControl_Initialized(object sender, EventArgs e)
        {
            UpdateButton();
        }

        private void UpdateButton()
        {
            // Exactly one of the two buttons is visible. The hidden one is Collapsed, so it takes
            // no layout space.
            if (AppContext.GetInstance().IsSupportGameSetting)
            {
                this.speed.Visibility = Visibility.Collapsed;
                this.gamesetting.Visibility = Visibility.Visible;
            }
            else
            {
                this.speed.Visibility = Visibility.Visible;
                this.gamesetting.Visibility = Visibility.Collapsed;
            }

        }

        /// <summary>
        /// 打开游戏设置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void gamesetting_Click(object sender, RoutedEventArgs e)
        {
            EvritraBusiness.GameSettingStart();

            var mode = EvritraBusiness.BigDataGetMode();

            Evritra.BigData.BigDataMethod.clickEvent("S0010", "mode", mode);
        }

        public void BigDataOnShow(bool isOpen)
        {
            string button = "立即加速";
            // The label follows whichever button UpdateButton made visible: the game label when
            // gamesetting is visible, otherwise the accelerate label.
            if (this.gamesetting.Visibility == System.Windows.Visibility.Visible)
            {
                button = "游戏";
            }
            // The bool has only two branches, so "default" is always overwritten before the event
            // is sent.
            string status = "default";
            if (isOpen)
            {
                status = "open";
            }
            else
            {
                status = "close";
            }

            Evritra.BigData.BigDataMethod.clickEvent("S0003", "button", button, "status", status);
        }
    }
}
