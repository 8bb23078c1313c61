/*
 * Asks the user whether to switch back to the ball or close the widget, with the choice preset
 * from the saved "lastexit" setting. On OK the choice goes into ExitReason, is saved back to
 * "lastexit" and is reported with the widget's usage time before the dialog closes. Cancel and the
 * close button only report an event and close, which leaves ExitReason at its default, Cancel, for
 * the caller to read.
 */
using Evritra.BigData;
using SpeedBall.Common;
using System.Windows;
using System.Windows.Controls;

namespace SpeedBall.Widget
{
    /// <summary>
    /// Logic for WExitAlert.xaml
    /// </summary>
    public partial class WExitAlert : Window
    {
        public enum EmExitReason
        {
            Cancel,//取消
            BackToBall,//回到球
            CloseWin,//关闭小部件
        }

        public EmExitReason ExitReason { get; set; }
        public WExitAlert()
        {
            InitializeComponent();
            // Copies the search view's topmost state so the dialog sits at the same level as that
            // window.
            Topmost = WTextSearchView.GetInstance().Topmost;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Only a saved "2" preselects closing; "1", an empty value or anything else preselects
            // switching back.
            if (EvritraBusiness.GetConfigValueIml("lastexit") == "2")
            {
                rbClose.IsChecked = true;
            }
            else
            {
                rbSwitch.IsChecked = true;
            }

        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            if (rbSwitch.IsChecked.Value)
            {
                BigDataMethod.clickEvent("S0018", "time", AppManager.GetInstance().GetTimeUsedByWidget(), null, null, null, null);
                EvritraBusiness.SaveConfigIml("lastexit", "1");
                ExitReason = EmExitReason.BackToBall;

            }
            else
            {
                BigDataMethod.clickEvent("S0017", "time", AppManager.GetInstance().GetTimeUsedByWidget(), null, null, null, null);
                EvritraBusiness.SaveConfigIml("lastexit", "2");
                ExitReason = EmExitReason.CloseWin;
            }

            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            BigDataMethod.clickEvent("S0019", null, null, null, null, null, null);
            Close();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            BigDataMethod.clickEvent("S0020", null, null, null, null, null, null);
            Close();
        }
    }
}
