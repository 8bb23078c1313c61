/*
 * Carries one menu entry as string-only properties with no validation or conversion, so values
 * such as Index and ModifyAt stay text that callers must parse.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;

namespace SpeedBall.Widget
{
    /// <summary>
    /// 事项窗体，向功能界面发送的数据存储类
    /// 
    /// </summary>
    internal class MenuData
    {
        public string ID { get; set; }
        public string Index { get; set; }
        public string Name { get; set; }
        public string Icon { get; set; }
        public string Title { get; set; }
        public string Parameter { get; set; }
        public string ModifyAt { get; set; }
    }
}
