/*
 * Backs a message bubble with two commands bound from the view: DoItCommand acts on the message
 * and DelayCommand silences it for a configured number of days. Both read Model.MessageType to
 * pick which analytics event to report, and both do nothing when Model is null.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Evritra.BigData;
namespace SpeedBall.ViewModel
{
    /// <summary>
    /// Message 视图
    /// </summary>
    public class MessageViewModel
    {
        private DelegateCommand _DoItCommand;
        private DelegateCommand _DelayCommand;

        public MessageViewModel()
        {
            // Default content for a find-text prompt; MessageType is not set here, so the command
            // branches depend on MessageInfo's own default for that property.
            this.Model = new MessageInfo
            {
                ButtonTitle = "立即查找",
                BackgroundImage = "../SkinImage/WidgetIcon/bubble_office.png",
                IcoImage = "../SkinImage/WidgetIcon/icon_office.png",
                InformationImage = "../SkinImage/WidgetIcon/message_officetext.png",
                Info = "在电脑前太久，要注意休息哦！",
                Command = "cmd_find"
            };
        }

        public MessageViewModel(MessageInfo info)
        {
            this.Model = info;
        }

        public MessageInfo Model { get; set; }

        public virtual DelegateCommand DoItCommand
        {
            get
            {
                // Created once on first access and cached, so every binding gets the same command
                // instance.
                if (_DoItCommand == null)
                {
                    _DoItCommand = new DelegateCommand(doItCommand);
                }
                return _DoItCommand;
            }
        }
        public virtual DelegateCommand DelayCommand
        {
            get
            {
                if (_DelayCommand == null)
                {
                    _DelayCommand = new DelegateCommand(delayCommand);
                }
                return _DelayCommand;
            }
        }

        private void doItCommand(object obj)
        {
            if (this.Model == null) return;
            // Only OfficeFind opens the text search view; LongTimeWork only reports a click, and
            // any other type does nothing.
            if (this.Model.MessageType == EmMessage.OfficeFind)
            {
                BigDataMethod.showEvent("S0038");
                AppManager.GetInstance().PopTextSearchView();
            }
            else if (this.Model.MessageType == EmMessage.LongTimeWork)
            {
                BigDataMethod.clickEvent("S0044");
            }
        }
        private void delayCommand(object obj)
        {
            if (this.Model == null) return;
            int delayday = ConfigFacade.MSG_NO_DISTURB_DAY;
            if (this.Model.MessageType == EmMessage.OfficeFind){
                BigDataMethod.clickEvent("S0039");
            }
            else if (this.Model.MessageType == EmMessage.LongTimeWork)
            {
                BigDataMethod.clickEvent("S0045");
            }
            // Runs for every message type, after the report; DateTime.Today is midnight, so a
            // setting of 3 yields midnight three days from today.
            EvritraBusiness.MessageDisturbDay(this.Model.MessageType, DateTime.Today.AddDays(delayday));
        }

    }



}
