using System;
using System.Runtime.InteropServices;
using System.Windows.Threading;

namespace SpeedBall
{
    /// <summary>
    /// Raises OnNeedRestNotify on the UI thread after LONG_WORK_MINUTES of continuous use, that is
    /// with no break of REST_MINUTES without input. The count starts again after each notice.
    /// </summary>
    public class WatcherLTWork
    {
        public const int LONG_WORK_MINUTES = 60;
        public const int REST_MINUTES = 5;

        private static WatcherLTWork _instance;

        private readonly DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromMinutes(1) };

        private DateTime workStart = DateTime.Now;

        public event Action OnNeedRestNotify;

        [StructLayout(LayoutKind.Sequential)]
        private struct LASTINPUTINFO
        {
            public uint cbSize;
            public uint dwTime;
        }

        [DllImport("user32.dll")]
        private static extern bool GetLastInputInfo(ref LASTINPUTINFO plii);

        public static WatcherLTWork GetInstance()
        {
            if (_instance == null)
            {
                _instance = new WatcherLTWork();
            }
            return _instance;
        }

        public void StartWatch()
        {
            workStart = DateTime.Now;
            timer.Tick += (sender, e) => Check(DateTime.Now, GetIdleTime());
            timer.Start();
        }

        internal void Check(DateTime now, TimeSpan idle)
        {
            if (idle >= TimeSpan.FromMinutes(REST_MINUTES))
            {
                workStart = now;
                return;
            }
            if (now - workStart >= TimeSpan.FromMinutes(LONG_WORK_MINUTES))
            {
                workStart = now;
                OnNeedRestNotify?.Invoke();
            }
        }

        private static TimeSpan GetIdleTime()
        {
            var info = new LASTINPUTINFO { cbSize = (uint)Marshal.SizeOf(typeof(LASTINPUTINFO)) };
            GetLastInputInfo(ref info);
            return TimeSpan.FromMilliseconds(unchecked((uint)Environment.TickCount - info.dwTime));
        }
    }
}
