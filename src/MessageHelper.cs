/*
 * Declares Win32 window-messaging and process working-set functions from User32 and kernel32, plus
 * two message numbers, for finding a window by class or title and sending or posting messages to
 * it.
 */
using System;
using System.Runtime.InteropServices;

namespace SpeedBall
{
    public class MessageHelper
    {
        #region 用户自定义消息

        /// <summary>
        /// This lies above WM_USER (0x0400), the range Windows leaves for application-defined
        /// messages, so it does not clash with system messages.
        /// </summary>
        public const int WM_WURAO = 0x0801;
        public const int WM_CLOSE = 0x0010;
        /// <summary>
        /// 查找窗口
        /// </summary>
        /// <param name="lpClassName">类名</param>
        /// <param name="lpWindowName">窗体名称</param>
        /// <returns></returns>
        [DllImport("User32.dll", EntryPoint = "FindWindow")]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        /// <summary>
        /// 发送消息
        /// </summary>
        /// <param name="wnd">窗口句柄</param>
        /// <param name="msg">消息</param>
        /// <param name="wP">附加参数</param>
        /// <param name="lP">附加参数</param>
        /// <returns></returns>
        [DllImport("User32.dll", EntryPoint = "SendMessage")]
        public static extern int SendMessage(IntPtr wnd, int msg, IntPtr wP, IntPtr lP);

        /// <summary>
        /// SendMessage waits for the target window to handle the message; PostMessage only queues
        /// it and returns at once.
        /// </summary>
        [DllImport("User32.dll", EntryPoint = "PostMessage")]
        public static extern int PostMessage(IntPtr wnd, int msg, IntPtr wP, IntPtr lP);

        [DllImport("kernel32.dll", EntryPoint = "SetProcessWorkingSetSize")]
        public static extern int SetProcessWorkingSetSize(int hProcess,

            int dwMinimumWorkingSetSize, int dwMaximumWorkingSetSize);
        #endregion
    }
}
