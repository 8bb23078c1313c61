/*
 * Declares P/Invoke bindings and constants for a native browser wrapper DLL loaded from the parent
 * folder. The bindings cover init, browser creation, URL loading, the message loop, shutdown,
 * running script and showing dev tools. Two callbacks can be registered that the native side
 * invokes with a browser handle or method name, a category or content string, and an IntPtr
 * response slot. WriteResponse fills that slot with a BSTR.
 */
using System;
using System.Windows;
using System.Runtime.InteropServices;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using System.Web.Script.Serialization;
using System.Runtime.InteropServices.ComTypes;
using System.Runtime.InteropServices.Expando;
using System.Windows.Interop;
using System.Runtime.CompilerServices;
using System.Web;

namespace SpeedBall
{
    public class CelWrap
    {
        /// <summary>
        /// Category codes arrive as the category argument of the wrapper callback; the numbering
        /// skips 6 and 10.
        /// </summary>
        public const int CEF_WRAPPER_ERROR_NOERROR = 0;
        public const int CEF_WRAPPPER_CATEGORY_UNKNOW = 0;
        public const int CEF_WRAPPPER_CATEGORY_ONWINDOW_CREATE = 1;
        public const int CEF_WRAPPPER_CATEGORY_ONLOAD_START = 2;
        public const int CEF_WRAPPPER_CATEGORY_ONLOAD_END = 3;
        public const int CEF_WRAPPPER_CATEGORY_ONLOAD_ERROR = 4;
        public const int CEF_WRAPPPER_CATEGORY_ONJSQUERY = 5;
        public const int CEF_WRAPPPER_CATEGORY_ONBEFOREPOPUP = 7;
        public const int CEF_WRAPPPER_CATEGORY_ONLOADINGCHANG = 8;
        public const int CEF_WRAPPPER_CATEGORY_ONCLOSE = 9;
        public const int CEF_WRAPPPER_CATEGORY_ONMESSAGE_ESC = 11;
        public const int CEF_WRAPPPER_CATEGORY_ONMESSAGE_ACTIVE = 12;
        public const int CEF_WRAPPPER_CATEGORY_ONMESSAGE_MOUSEHOVER = 13;
        public const int CEF_WRAPPPER_CATEGORY_ONMESSAGE_MOUSELEAVE = 14;

        /// <summary>
        /// These are Win32 window style bits. The POPWINDOW variants combine WS_POPUP and
        /// WS_MINIMIZEBOX, and the visible form adds WS_VISIBLE. The unchecked cast is needed
        /// because WS_POPUP sets the top bit, so 0x80000000 | 0x10000000 | 0x00020000 = 0x90020000
        /// becomes a negative int.
        /// </summary>
        public const uint WS_POPUP = 0x80000000u;
        public const uint WS_VISIBLE = 0x10000000;
        public const uint WS_MINIMIZEBOX = 0x00020000;
        public const int CEF_WRAPPER_WINDOW_STYLE_CHIILD = 0x56000000;
        public const int CEF_WRAPPER_WINDOW_STYLE_POPWINDOW = unchecked((int)(WS_POPUP | WS_VISIBLE | WS_MINIMIZEBOX));
        public const int CEF_WRAPPER_WINDOW_STYLE_POPWINDOW_HIDE = unchecked((int)(WS_POPUP | WS_MINIMIZEBOX));
        public const int CEF_WRAPPER_WINDOW_STYLE_POPWINDOW_SHOW = unchecked((int)(WS_POPUP | WS_VISIBLE | WS_MINIMIZEBOX));
        /// <summary>
        /// Callback delegates are marshalled as unmanaged function pointers, and the native side
        /// holds only the pointer. The managed delegate passed to the setter must stay referenced
        /// for as long as the DLL may call it, or the garbage collector can reclaim it.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public delegate int delegate_fp_cef_wraper_callback(int browserhandle, int category, string content, IntPtr response);
        [DllImport("../libcefwrapper.dll", CharSet = CharSet.Unicode, CallingConvention= CallingConvention.StdCall)]
        public static extern void cef_wraper_set_callback(delegate_fp_cef_wraper_callback callback);

        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public delegate int fp_cef_wraper_render_request_callback(string method, string content, IntPtr response);
        [DllImport("../libcefwrapper.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern void cef_wraper_set_render_request_callback(fp_cef_wraper_render_request_callback callback);

        [DllImport("../libcefwrapper.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern int cef_wraper_init(string command, string parmaters);
        [DllImport("../libcefwrapper.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern int cef_wraper_create_browser(string url, IntPtr parent, string parmaters);
        [DllImport("../libcefwrapper.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern int cef_wraper_load_url(int browserhandle, string url);
        [DllImport("../libcefwrapper.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern int cef_wraper_run_messageloop();
        [DllImport("../libcefwrapper.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern void cef_wraper_run_shutdown();
        [DllImport("../libcefwrapper.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern int cef_wraper_run_js(int browserhandle, string js);
        [DllImport("../libcefwrapper.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern void cef_wraper_show_devtool(int browserhandle);

        /// <summary>
        /// Allocates a BSTR copy of response and writes its address as a 32-bit value into buff.
        /// The BSTR is not freed here, so whoever reads buff receives it. The method returns true
        /// on every path.
        /// </summary>
        internal static bool WriteResponse(IntPtr buff, string response)
        {
                            IntPtr strptr = Marshal.StringToBSTR(response);
                    Marshal.WriteInt32(buff, (int)strptr);
            return true;
        }
    }
}
