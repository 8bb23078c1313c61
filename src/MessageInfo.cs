using System.ComponentModel;

namespace SpeedBall
{
    /// <summary>
    /// One notification bubble with icon, text, optional button and a command. Its properties raise
    /// no change events, so edits after binding do not reach the display.
    /// </summary>
    public class MessageInfo: INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChg(string name)
        {
            // The event is null until a handler subscribes; invoking it then would throw.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// ICO地址
        /// </summary>
        public string IcoImage { get; set; }
        /// <summary>
        /// 详细信息的图片地址
        /// </summary>
        public string InformationImage { get; set; }
        /// <summary>
        /// 按钮显示的文本，空则不显示
        /// </summary>
        public string ButtonTitle { get; set; }
        /// <summary>
        /// 气泡提示信息
        /// </summary>
        public string Info { get; set; }
        

        /// <summary>
        /// 执行命令  Command必选 Parameter可为空  消息类型必须为MessageCommand
        /// process/openFile/openUrl/play
        /// </summary>
        public string Command { get; set; }
        /// <summary>
        /// 命令参数
        /// </summary>
        public string Parameter { get; set; }

        /// <summary>
        /// 消息类型
        /// </summary>
        public EmMessage MessageType { get; set; }

        /// <summary>
        /// 背景图片
        /// </summary>
        public string BackgroundImage { get; set; } = "../SkinImage/WidgetIcon/bubble_common.png";
    }
}
