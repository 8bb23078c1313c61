/*
 * Routes the app's reminder popups and holds shared UI helpers behind one lazily created instance.
 * Initalize subscribes to the office and long-work watcher singletons and starts them. When either
 * fires, its handler checks the user's switches, reports an event code and builds a MessageInfo
 * for that message type. In the Suspend pattern the message goes to a hover reminder window, and
 * only while BollMode is Sleeping; in any other pattern it goes to the widget message view. The
 * class also times how long the widget pattern has been active and builds three vertical gradient
 * brushes.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
using SpeedBall.Common;
using System.Windows.Media;
using System.Windows.Media.Effects;
using SpeedBall;
using SpeedBall.Widget;

namespace SpeedBall
{
    public class AppManager
    {
        public bool UseOldNetSpeedInterface = true;
        /// <summary>
        /// Start of the current widget session. It is set when the instance is created, reset by
        /// SwitchPattern each time the Widget pattern is entered, and read by GetTimeUsedByWidget.
        /// </summary>
        private DateTime lastwidgettime = DateTime.Now;
        static AppManager _instance = null;
        /// <summary>
        /// Creates the instance on the first call and returns that same object afterwards; the null
        /// check takes no lock.
        /// </summary>
        public static AppManager GetInstance()
        {
            if (_instance == null)
            {
                _instance = new AppManager();
            }
            return _instance;
        }

        /// <summary>
        /// Handlers are attached before StartWatch, so a notification raised as soon as watching
        /// begins still reaches them. Calling this twice subscribes each handler twice, so every
        /// event would then pop two reminders.
        /// </summary>
        public void Initalize()
        {
            WatcherOffice.GetInstance().OnOfficeOpend += WatcherOffice_OnOfficeOpend;
            WatcherOffice.GetInstance().StartWatch();

            WatcherLTWork.GetInstance().OnNeedRestNotify += WatcherLTWork_OnNeedRestNotify;
            WatcherLTWork.GetInstance().StartWatch();
        }

        /// <summary>
        /// Only detaches the handlers and does not stop the watchers, so they keep running with
        /// nothing in this class reacting.
        /// </summary>
        public void UnInitalize()
        {
            WatcherOffice.GetInstance().OnOfficeOpend -= WatcherOffice_OnOfficeOpend;
            WatcherLTWork.GetInstance().OnNeedRestNotify -= WatcherLTWork_OnNeedRestNotify;
        }

        public static MainWindow GetMainBall()
        {
            return MainWindow.GetInstance();
        }

        public static SpeedBall.Widget.WTextSearchView GetTextSearchView()
        {
            return WTextSearchView.GetInstance();
        }

        public void UpdateAllConfig()
        {

        }

        private void WatcherOffice_OnOfficeOpend()
        {
            // The suite's switch and the user's "don't remind" date come first.
            if (!AppContext.GetInstance().UseOfficeReminder || !EvritraBusiness.MessageIsVailable(EmMessage.OfficeFind))
            {
                return;
            }
            // The mode is read once so the log line and the branch below see the same value.
            EmBallMode old_Mode = AppContext.GetInstance().BollMode;
            Evritra.BigData.BigDataMethod.reportEvent("S0036", null, null, null, null, null, null);
            LogHelper.WriteLog(string.Format("ShowOfficeReminder {0} 计时器时间到了 {1} current_Mode{2} ", AppContext.GetInstance().ShowOfficeReminder, WatcherOffice.GetInstance().Status, old_Mode));

            if (AppContext.GetInstance().UIPattern == EmUIPattern.Suspend)
            {
                if (old_Mode == EmBallMode.Sleeping)
                {
                    MessageInfo msgInfo = MessageCreateInfo(EmMessage.OfficeFind);
                    MessagePopSuspend(new ViewModel.MessageViewModel(msgInfo));
                }
                else
                {
                    LogHelper.WriteLog("不显示 office reminder");
                    return;
                }
            }
            else
            {
                MessageInfo msgInfo = MessageCreateInfo(EmMessage.OfficeFind);
                MessagePopWidget(new ViewModel.MessageViewModel(msgInfo));
            }
        }


        /// <summary>
        /// Uses the same routing as the office handler with one more rule. In the Suspend pattern
        /// with BollMode Sleeping, the reminder appears only while the text search view reports
        /// IsWindowsHide; if that view is showing, the event is dropped without a log line.
        /// </summary>
        private void WatcherLTWork_OnNeedRestNotify()
        {
            // Both the long-time switch and the availability check for this message must pass;
            // otherwise nothing is reported or logged.
            if (!AppContext.GetInstance().UseLongtimeReminder || !EvritraBusiness.MessageIsVailable(EmMessage.LongTimeWork))
            {
                return;
            }
            Evritra.BigData.BigDataMethod.reportEvent("S0042", null, null, null, null, null, null);
            LogHelper.Info("长时间使用电脑了");

            if (AppContext.GetInstance().UIPattern == EmUIPattern.Suspend)
            {
                if (AppContext.GetInstance().BollMode == EmBallMode.Sleeping)
                {
                    if (GetTextSearchView().IsWindowsHide)
                    {
                        MessageInfo msgInfo = MessageCreateInfo(EmMessage.LongTimeWork);
                        MessagePopSuspend(new ViewModel.MessageViewModel(msgInfo));
                    }
                }
                else
                {
                    LogHelper.WriteLog("不显示 office reminder");
                    return;
                }
            }
            else
            {
                MessageInfo msgInfo = MessageCreateInfo(EmMessage.LongTimeWork);
                MessagePopWidget(new ViewModel.MessageViewModel(msgInfo));
            }
        }

        /// <summary>
        /// Hands the view model to the widget's message view through its IMessage interface.
        /// </summary>
        public void MessagePopWidget(SpeedBall.ViewModel.MessageViewModel messageViewModel)
        {
            ((IMessage)WMessageView.GetInstance()).ShowRevicedMsg(messageViewModel);
        }

        #region 悬停框
        /// <summary>
        /// Each call builds a new WReminder owned by and hosted on the main ball window and kept
        /// out of the taskbar. The gate is ShowOfficeReminder for every message type passed in,
        /// long-time-work included.
        /// </summary>
        public void MessagePopSuspend(SpeedBall.ViewModel.MessageViewModel mv)
        {
            if (AppContext.GetInstance().ShowOfficeReminder)
            {
                Evritra.BigData.BigDataMethod.reportEvent(Evritra.BigData.BigDataEvritraWelcomePageEvent.消息提醒展示, null, null, null, null, null, null);
                WReminder wReminder = new WReminder();
                wReminder.Owner = AppManager.GetMainBall();
                wReminder.SetHost(GetMainBall());
                wReminder.ShowInTaskbar = false;
                wReminder.SetMessageData(mv);
                wReminder.Show();
            }
        }

        /// <summary>
        /// Fills the button text, relative image paths and info text for each known type. Any other
        /// type returns a MessageInfo with only MessageType set.
        /// </summary>
        private MessageInfo MessageCreateInfo(EmMessage messType)
        {
            MessageInfo msgInfo = new MessageInfo();
            msgInfo.MessageType = messType;
            switch (messType)
            {
                case EmMessage.OfficeFind:
                    msgInfo.ButtonTitle = "立即查找";
                    msgInfo.BackgroundImage = "../SkinImage/WidgetIcon/bubble_office.png";
                    msgInfo.IcoImage = "../SkinImage/WidgetIcon/icon_office.png";
                    msgInfo.InformationImage = "../SkinImage/WidgetIcon/message_officetext.png";
                    msgInfo.Info = "写文档的时候，我可以帮你查找更多文件哦！";
                    break;
                case EmMessage.LongTimeWork:
                    msgInfo.ButtonTitle = "好的";
                    msgInfo.BackgroundImage = "../SkinImage/WidgetIcon/bubble_common.png";
                    msgInfo.IcoImage = "../SkinImage/WidgetIcon/icon_rest.png";
                    msgInfo.InformationImage = "../SkinImage/WidgetIcon/message_resttext.png";
                    msgInfo.Info = "在电脑前太久，要注意休息哦";
                    break;
                default:
                    break;
            }
            return msgInfo;
        }
        #endregion
        internal void ShowWidgetView()
        {
            GetTextSearchView().ShowWidgetView();
        }

        internal void ShowSuspendView()
        {
            GetTextSearchView().ShowSuspendView();
        }

        public void PopTextSearchView()
        {
            GetTextSearchView().DelayShow(0);
        }

        internal void ShowSuggestWidget()
        {
            if (AppContext.GetInstance().UIPattern == EmUIPattern.Widget)
            {
                return; //主界面是 Widget,就不显示这个 Suggest
            }
            // Builds a fresh suggest window on every call and parents it to the text search view
            // so it belongs to that window.
            WSuggestWidget wWgt = new WSuggestWidget();

            wWgt.Owner = AppManager.GetTextSearchView();
            wWgt.SetHost(AppManager.GetTextSearchView());

            wWgt.AnimatShow();
        }

        /// <summary>
        /// Runs on every pattern change; entering Widget restarts the clock that
        /// GetTimeUsedByWidget reads.
        /// </summary>
        internal void SwitchPattern(EmUIPattern cur_ui_Pattern)
        {
            LVAResiteLocation();
            if (cur_ui_Pattern == EmUIPattern.Widget)
            {
                lastwidgettime = DateTime.Now;
            }
        }

        public string GetTimeUsedByWidget()
        {
            TimeSpan sp = DateTime.Now - lastwidgettime;

            // Hours come from the truncated TotalHours, so they are not capped at 24: 1 day 2 h 5
            // min 9 s formats as 26:05:09.
            return string.Format("{0:00}:{1:00}:{2:00}", (int)sp.TotalHours, sp.Minutes, sp.Seconds);
        }

        #region 处理LVA不接着主球
        public void LVAResiteLocation()
        {
            return;
        }
        #endregion

        #region 
        /// <summary>
        /// The low, middle and high brushes share one shape: two opaque stops at offsets 0 and 1
        /// with angle 90. In the LinearGradientBrush angle constructor that runs the gradient from
        /// top to bottom. Each call returns a new brush.
        /// </summary>
        public System.Windows.Media.Brush GetLowBrsh()
        {
            GradientStopCollection gsCol = new GradientStopCollection();
            gsCol.Add(new GradientStop(Color.FromArgb(0xFF, 0x7C, 0xD0, 0xFF), 0.0));
            gsCol.Add(new GradientStop(Color.FromArgb(0xFF, 0x3A, 0x89, 0xFF), 1.0));
            double angle = 90;
            System.Windows.Media.Brush gb = new System.Windows.Media.LinearGradientBrush(gsCol, angle);
            return gb;
        }

        public System.Windows.Media.Brush GetMiddleBrsh()
        {
            GradientStopCollection gsCol = new GradientStopCollection();
            gsCol.Add(new GradientStop(Color.FromArgb(0xFF, 0xFF, 0xC9, 0x8A), 0.0));
            gsCol.Add(new GradientStop(Color.FromArgb(0xFF, 0xFF, 0x88, 0x3C), 1.0));
            double angle = 90;
            System.Windows.Media.Brush gb = new System.Windows.Media.LinearGradientBrush(gsCol, angle);

            return gb;
        }



        public System.Windows.Media.Brush GetHighBrsh()
        {
            GradientStopCollection gsCol = new GradientStopCollection();
            gsCol.Add(new GradientStop(Color.FromArgb(0xFF, 0xFF, 0xA6, 0x5D), 0.0));
            gsCol.Add(new GradientStop(Color.FromArgb(0xFF, 0xFF, 0x41, 0x41), 1.0));
            double angle = 90;
            System.Windows.Media.Brush gb = new System.Windows.Media.LinearGradientBrush(gsCol, angle);
            return gb;
        }
        #endregion
    }
}
