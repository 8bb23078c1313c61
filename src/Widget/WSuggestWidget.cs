using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Evritra.BigData;

namespace SpeedBall.Widget
{
    /// <summary>
    /// WSuggestWidget.xaml 的交互逻辑
    /// </summary>
    public partial class WSuggestWidget : MsgWindow
    {
        public WSuggestWidget()
        {
            InitializeComponent();
            // Sets the pin level that this window uses; it is a different level from
            // OtherViewShow, which the right-click menu uses.
            PinLevel = EmPinLevel.MentorShow;
        }

        //================================
        // Function : Window_Loaded
        // Purpose : 窗体加载
        // Parameters : sender,e
        // Return value : 
        //================================
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        //================================
        // Function : Button_Click
        // Purpose : 关闭窗口
        // Parameters : sender,e
        // Return value : 
        //================================
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The × button and the 关闭 button both call this handler, so they close the window in
            // the same way.
            this.AnimatClose();
        }

        //================================
        // Function : btnSwitch_Click
        // Purpose : 切回小窗
        // Parameters : sender,e
        // Return value : 
        //================================
        private void btnSwitch_Click(object sender, RoutedEventArgs e)
        {
            // The widget view is shown before this window starts its closing animation.
            AppManager.GetInstance().ShowWidgetView();
            this.AnimatClose();
        }
    }
}
