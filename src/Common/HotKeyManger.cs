/*
 * Registers one system-wide hot key against the main window and lets listeners subscribe to its
 * presses. The singleton captures the main window's handle when it is first created, so that
 * handle must already exist. RegistShortCutKey and RemoveShortCutKey both use that handle with the
 * fixed id from MainWindow.WM_TestSearch_ID, and ShortCutKeyPressed raises ShortcutEvent when it
 * is called.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;
using Keys = System.Windows.Forms.Keys;

namespace SpeedBall.Common
{
    /// <summary>
    /// 热键管理类
    /// </summary>
    public class HotKeyManger
    {
        private static HotKeyManger _instance;

        [System.Runtime.InteropServices.DllImport("user32.dll", SetLastError = true)]
        private static extern bool RegisterHotKey(IntPtr hWnd, int id, 
            KeyModifiers fsModifiers, System.Windows.Forms.Keys vk);

        [System.Runtime.InteropServices.DllImport("user32.dll", SetLastError = true)]
        private static extern bool UnregisterHotKey(IntPtr hWnd, int id);

        public delegate void shortcutEventHandler();

        public event shortcutEventHandler ShortcutEvent;
        private int messageID = MainWindow.WM_TestSearch_ID;//初始化一个不重复的整数

        /// <summary>
        /// Read once, during construction; WindowInteropHelper.Handle is IntPtr.Zero if the window
        /// has not been created yet.
        /// </summary>
        private IntPtr handle = new WindowInteropHelper(MainWindow.GetInstance()).Handle;

        /// <summary>
        /// 获得消息ID
        /// </summary>
        public int MessageID
        {
            get
            {
                return messageID;
            }
        }

        public static HotKeyManger GetInstance()
        {
            if (_instance == null)
                _instance = new HotKeyManger();
            return _instance;
        }

        /// <summary>
        /// 注册快捷键
        /// </summary>
        /// <param name="modifiers"></param>
        public void RegistShortCutKey(KeyModifiers modifiers, System.Windows.Forms.Keys key)
        {
            // A failure, for example when the key combination is already registered elsewhere, is
            // only logged.
            if (!RegisterHotKey(handle,//当前窗口句柄
                    messageID,//消息名称，整数且不能重复
                    modifiers,//组合键
                    key //具体键
                ))
            {
                LogHelper.WriteLog("注册快捷键失败");
            }
        }

        public void RemoveShortCutKey(IntPtr windowHandle)
        {
            // Uses the handle captured at construction together with the same id.
            UnregisterHotKey(handle, messageID);//移除热键
        }

        public void ShortCutKeyPressed()
        {
            if (ShortcutEvent != null)
            {
                ShortcutEvent();
            }
        }
    }
}
