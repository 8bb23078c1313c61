/*
 * Shows a tip window for one of three Status values, owned by the main window. The constructor
 * records the status, and StatusChanged maps it to a flag for each helper, which shows one icon
 * and one arrow and sets the texts and a text colour. Clicking the coloured text starts the
 * manager executable with arguments chosen by the same status. The window closes itself when it
 * loses activation or when its close button is pressed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace SpeedBall.Views
{
    /// <summary>
    /// WarningTip.xaml 的交互逻辑
    /// </summary>
    public partial class WarningTip : Window
    {
        /// <summary>
        /// Both StatusChanged and the click handler read this field, and it is set only in the
        /// constructor, so the shown tip and the launched command match.
        /// </summary>
        private Status status;

        public WarningTip(Status statusPara)
        {
            InitializeComponent();
            this.Owner = MainWindow.GetInstance();
            // An undefined Status value leaves status at its default, LowBattery, the first enum
            // member.
            switch (statusPara)
            {
                case Status.LowBattery:
                    status = Status.LowBattery;
                    break;
                case Status.OpeningAcceleract:
                    status = Status.OpeningAcceleract;
                    break;
                case Status.CleanTrash:
                    status = Status.CleanTrash;
                    break;
                default:
                    break;
            }
            // Runs after InitializeComponent because it touches named elements.
            StatusChanged();
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            WndHelper.SetExStyle(this);
            Window mainWnd = MainWindow.GetInstance();
            WndHelper.TieWnd(this, mainWnd, false);
            // Any later loss of focus, such as clicking another window, closes the tip.
            this.Deactivated += WarningTip_Deactivated;
        }
        private void StatusChanged()
        {
            // OpeningAcceleract uses flag 0 for all four helpers (service image, blue arrow, blue
            // text). LowBattery uses flag 1 (battery image, green). CleanTrash uses flag 2 for the
            // image and words but 1 for the arrow and colour, so it shares LowBattery's green
            // styling.
            switch (status)
            {
                case Status.LowBattery:
                    {
                        SwitchImage(1);
                        SwitchWord(1);
                        SwitchArrowImage(1);
                        SwitchWordColor(1);
                        break;
                    }
                case Status.OpeningAcceleract:
                    {
                        SwitchImage(0);
                        SwitchWord(0);
                        SwitchArrowImage(0);
                        SwitchWordColor(0);
                        break;
                    }
                case Status.CleanTrash:
                    {
                        SwitchImage(2);
                        SwitchWord(2);
                        SwitchArrowImage(1);
                        SwitchWordColor(1);
                        break;
                    }
                default :
                    break;
            }
            return;
        }
        private void WarningTip_Deactivated(object sender, EventArgs e)
        {
            // Close is queued on the dispatcher instead of being called inside the Deactivated
            // event, so it runs after that event has finished.
            this.Dispatcher.BeginInvoke(new Action(Close), null);
        }
        private void SwitchImage(int flag)
        {
            // All images are hidden first, so exactly one is visible afterwards, or none for an
            // unknown flag.
            clean_Image.Visibility = Visibility.Hidden;
            battery_Image.Visibility = Visibility.Hidden;
            servicepeople_Image.Visibility = Visibility.Hidden;
            switch (flag)
            {
                case 0:
                    {
                        servicepeople_Image.Visibility = Visibility.Visible;
                        break;
                    }
                case 1:
                    {
                        battery_Image.Visibility = Visibility.Visible;
                        break;
                    }
                case 2:
                    {
                        clean_Image.Visibility = Visibility.Visible;
                        break;
                    }

                default:
                    break;
            }
            return;
        }

        private void SwitchWordColor(int flag)
        {
            // Flag 0 gives a blue brush and flag 1 a green one; any other flag keeps the current
            // foreground.
            switch (flag)
            {
                case 0:
                    {
                        color_text.Foreground = new SolidColorBrush(Color.FromRgb(23,92,230));
                        break;
                    }
                case 1:
                    {
                        color_text.Foreground = new SolidColorBrush(Color.FromRgb(0,144,9));
                        break;
                    }
                default:
                    break;
            }
            return;
        }
        private void SwitchArrowImage(int flag)
        {
            // Both arrows are hidden first, so at most one shows.
            arrowBlue.Visibility = Visibility.Hidden;
            arrowGreen.Visibility = Visibility.Hidden;
            switch (flag)
            {
                case 0:
                    {
                        arrowBlue.Visibility = Visibility.Visible;
                        break;
                    }
                case 1:
                    {
                        arrowGreen.Visibility = Visibility.Visible;
                        break;
                    }
                default:
                    break;
            }
            return;
        }
        private void SwitchWord(int flag)
        {
            // Sets all three texts together; color_text is also the clickable label whose handler
            // launches the manager.
            switch (flag)
            {
                case 0:
                    {
                        word_one.Text = "主人，开机有点慢咯，优化下~";
                        word_two.Text = "点此优化开机项";
                        color_text.Text = "开机加速项";
                        break;
                    }
                case 1:
                    {
                        word_one.Text = "哎呦呦，电量变的辣么低了！";
                        word_two.Text = "快试试";
                        color_text.Text = "超省电模式";
                        break;
                    }
                case 2:
                    {
                        word_one.Text = "主人，您的电脑垃圾太多啦！";
                        word_two.Text = "快来清理一下吧";
                        color_text.Text = "垃圾清理";
                        break;
                    }

                default:
                    break;
            }
            return;
        }
        /// <summary>
        /// Each status opens the PC manager with its own arguments. A failed start is logged.
        /// </summary>
        private void color_text_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            string target = "../EvritraPcManager.exe";
            string args = "";
            // LowBattery starts the manager with no arguments; an unknown status does the same,
            // because args stays empty.
            switch (status)
            {
                case Status.CleanTrash:
                    {
                        args = "cleanup autostart";
                        break;
                    }
                case Status.LowBattery:
                    {
                        args = "";
                        break;
                    }
                case Status.OpeningAcceleract:
                    {
                        args = "startacce";
                        break;
                    }
                default:
                    break;
            }
            try
            {
                System.Diagnostics.Process.Start(target, args);
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, after a fixed prefix.
                LogHelper.WriteLog("color_te" + ex.Message);
            }


        }

        private void Button_Close(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

    }

    /// <summary>
    /// LowBattery, as the first member, is the enum's default value, which is what the constructor
    /// leaves for unknown input.
    /// </summary>
    public enum Status
    {
        LowBattery,
        OpeningAcceleract,
        CleanTrash,
    }
}
