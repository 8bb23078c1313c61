/*
 * Drives the browser window's private native callback through reflection and checks which reports
 * become events on the window returned by GetInstance, and what each call returns. SetState forces
 * the private load state first, because how a report is handled depends on that state. All
 * handlers append to one list, so the final list fixes both which calls were raised and their
 * order. The finally block removes the handlers and stops the re-check timer so no later test sees
 * them.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Threading;
using SpeedBall.Controls;
using Xunit;

namespace SpeedBall.Tests
{
    public class CefWindowTests
    {
        /// <summary>
        /// Invokes the private static cef_callback with a leading 1, then the category, content and
        /// response pointer, and unboxes the int it returns; the response defaults to IntPtr.Zero.
        /// </summary>
        private static int Callback(int category, string content, IntPtr response = default(IntPtr))
        {
            MethodInfo callback = typeof(CefWindow).GetMethod("cef_callback", BindingFlags.Static | BindingFlags.NonPublic);
            return (int)callback.Invoke(null, new object[] { 1, category, content, response });
        }

        /// <summary>
        /// Writes the private _innerState field directly so a sequence can start from loading
        /// whatever earlier calls left behind.
        /// </summary>
        private static void SetState(CefWindow cef, CefWindow.EmCefState state)
        {
            typeof(CefWindow).GetField("_innerState", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(cef, state);
        }

        [Fact]
        public void BrowserCallbacksReachTheEvents()
        {
            CefWindow cef = CefWindow.GetInstance();
            var seen = new List<string>();
            Action<int> loaded = n => seen.Add("loaded");
            Action<int> error = n => seen.Add("error " + n);
            Action<bool> active = a => seen.Add("active " + a);
            Action<bool> mouse = a => seen.Add("mouse " + a);
            Action<string> open = u => seen.Add("open " + u);
            Func<string, string> query = q => q.Contains("known") ? "answer" : "";
            cef.OnLoaded += loaded;
            cef.OnWebError += error;
            cef.OnActiveChanged += active;
            cef.OnMouseEnter += mouse;
            cef.OnUrlOpen += open;
            cef.OnAsyncQuery += query;
            // Eight bytes of unmanaged memory for the callback to write an answer into; it is
            // freed in the finally block.
            IntPtr response = Marshal.AllocHGlobal(8);
            try
            {
                SetState(cef, CefWindow.EmCefState.IsLoading);
                // Only the -106 report reaches OnWebError: the expected list has no entry for -3,
                // nor for the -105 sent after loading.
                Assert.Equal(0, Callback(4, "-3"));
                Assert.Equal(0, Callback(4, "-106"));
                Assert.True(cef.IsError);
                // This load report comes while in error, and of the three load reports only one
                // adds "loaded" to the list.
                Assert.Equal(0, Callback(3, ""));

                SetState(cef, CefWindow.EmCefState.IsLoading);
                Callback(3, "");
                Callback(3, "");
                Assert.True(cef.IsLoaded);
                Callback(4, "-105");

                // The repeated "1" adds no second entry, so only changes of the active flag are
                // raised.
                Callback(12, "1");
                Callback(12, "1");
                Callback(12, "0");
                Callback(13, "");
                Callback(14, "");
                Assert.Equal(1, Callback(7, "https://example.org/"));
                // "request other" gets an empty answer and 0; the bare "known" also expects 0
                // although the handler's Contains test holds for it, so a non-empty answer alone
                // does not give 1.
                Assert.Equal(1, Callback(5, "request known", response));
                Assert.Equal(0, Callback(5, "request other", response));
                Assert.Equal(0, Callback(5, "known", response));

                Assert.Equal(new[] { "error -106", "loaded", "active True", "active False", "mouse True", "mouse False", "open https://example.org/" }, seen);
            }
            finally
            {
                Marshal.FreeHGlobal(response);
                cef.OnLoaded -= loaded;
                cef.OnWebError -= error;
                cef.OnActiveChanged -= active;
                cef.OnMouseEnter -= mouse;
                cef.OnUrlOpen -= open;
                cef.OnAsyncQuery -= query;
                // The activation reports queued the one-shot focus re-check; it needs Win32, so
                // it is stopped as soon as it starts.
                var timer = (DispatcherTimer)typeof(CefWindow).GetField("check_timer", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(cef);
                // Waits until the dispatcher has started the timer, then stops it.
                Assert.True(TestDispatcher.PumpUntil(() => timer.IsEnabled));
                timer.Stop();
            }
        }
    }
}
