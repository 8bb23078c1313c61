using System;
using System.Runtime.InteropServices;

namespace SpeedBall
{
    /// <summary>Win32 window style access.</summary>
    public static class WindowsStyleAPI
    {
        public enum ExtendedWindowStyles
        {
            WS_EX_ACCEPTFILES = 0x00000010,
            WS_EX_TOOLWINDOW = 0x00000080,
            WS_EX_WINDOWEDGE = 0x00000100,
            WS_EX_APPWINDOW = 0x00040000,
            WS_EX_NOACTIVATE = 0x08000000
        }

        [DllImport("user32.dll")]
        public static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        public static extern int SetWindowLong(IntPtr hWnd, int nIndex, IntPtr dwNewLong);
    }
}
