/*
 * A popup bubble that stands in for the message panel while one message is shown. The host panel
 * calls SetMsgData and SetHost before AnimatShow. On load the bubble copies the host's left, top
 * and width, activates itself and reports a show event by message type. On closing it makes the
 * host visible again and, when auto-closed, reports a timeout event. The three click handlers all
 * end in AnimatClose.
 */
using Evritra.BigData;
using SpeedBall.Common;
using SpeedBall.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace SpeedBall.Widget
{
    /// <summary>
    /// WMessageBubble.xaml 的交互逻辑
    /// </summary>
    public partial class WMessageBubble : MsgWindow
    {
        /// <summary>
        /// Set through SetHost; Loaded and Closing both dereference it, so it must be set before
        /// the bubble is shown.
        /// </summary>
        WMessageView parentwindow;
        public EmMessage messageType;
        public WMessageBubble()
        {
            InitializeComponent();
            Loaded += WMessageBubble_Loaded;
            Closing += WMessageBubble_Closing;
        }

        private void WMessageBubble_Loaded(object sender, RoutedEventArgs e)
        {
            if (messageType == EmMessage.OfficeFind)
            {
                BigDataMethod.showEvent("S0037", null, null, null, null, null, null);
            }
            else if (messageType == EmMessage.LongTimeWork)
            {
                BigDataMethod.showEvent("S0043", null, null, null, null, null, null);
            }
            Left = parentwindow.Left;
            Top = parentwindow.Top;
            Width = parentwindow.Width;

            WindowsHelper.ActivateWindow(this);
            Activate();

            // Passes the configured display timeout to the office watcher's SleepMinutes each time
            // a bubble is shown.
            WatcherOffice.GetInstance().SleepMinutes(ConfigFacade.MSG_DISPLAY_TIMEOUT);

        }

        internal void SetHost(WMessageView wMessageView)
        {
            parentwindow = wMessageView;
        }

        public void SetMsgContext()
        {

        }

        private void WMessageBubble_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Runs on every close path, so the host is asked to reappear whatever closed the
            // bubble; ShowBody itself only does so in widget mode.
            parentwindow.ShowBody();
            
                if (base.IsAutoClosed)
                {
                    if (messageType == EmMessage.OfficeFind)
                    {

                        BigDataMethod.showEvent("S0041", null, null, null, null, null, null);
                    }
                    else if (messageType == EmMessage.LongTimeWork)
                    {
                        BigDataMethod.showEvent("S0047", null, null, null, null, null, null);
                    }

                }
           
        }

        private void close_Click(object sender, RoutedEventArgs e)
        {
            if (messageType == EmMessage.OfficeFind)
            {
                BigDataMethod.showEvent("S0040", null, null, null, null, null, null);
            }
            else if (messageType == EmMessage.LongTimeWork)
            {
                BigDataMethod.showEvent("S0046", null, null, null, null, null, null);
            }
            AnimatClose();

        }

        private void NoRemind_Click(object sender, RoutedEventArgs e)
        {
            AnimatClose();
        }

        private void Search_Click(object sender, RoutedEventArgs e)
        {

            AnimatClose();
        }

        internal void SetMsgData(MessageViewModel mvm)
        {
            DataContext = mvm;
            // Kept in its own field so the event reporting in Loaded, Closing and close_Click need
            // not read the data context.
            messageType = mvm.Model.MessageType;
        }
    }
}
