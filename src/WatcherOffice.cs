using System;
using System.Diagnostics;
using System.Linq;
using System.Windows.Threading;

namespace SpeedBall
{
    /// <summary>
    /// Watches for an Office program (Word, Excel, PowerPoint, or WPS's three) being started and
    /// raises OnOfficeOpend on the UI thread. An opening while the watcher sleeps is not raised.
    /// </summary>
    public class WatcherOffice
    {
        private static readonly string[] OfficeProcesses = { "WINWORD", "EXCEL", "POWERPNT", "wps", "et", "wpp" };

        private static WatcherOffice _instance;

        private readonly DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(5) };

        private DateTime sleepUntil = DateTime.MinValue;

        private bool officeRunning;

        public event Action OnOfficeOpend;

        public static WatcherOffice GetInstance()
        {
            if (_instance == null)
            {
                _instance = new WatcherOffice();
            }
            return _instance;
        }

        public string Status
        {
            get
            {
                if (DateTime.Now < sleepUntil)
                {
                    return "sleeping until " + sleepUntil.ToString("HH:mm:ss");
                }
                return timer.IsEnabled ? "watching" : "stopped";
            }
        }

        /// <summary>Office programs already running when the watch starts do not count.</summary>
        public void StartWatch()
        {
            officeRunning = IsOfficeRunning();
            timer.Tick += (sender, e) => Check();
            timer.Start();
        }

        public void SleepMinutes(int minutes)
        {
            sleepUntil = DateTime.Now.AddMinutes(minutes);
        }

        internal void Check()
        {
            bool running = IsOfficeRunning();
            bool opened = running && !officeRunning;
            officeRunning = running;
            if (opened && DateTime.Now >= sleepUntil)
            {
                OnOfficeOpend?.Invoke();
            }
        }

        private static bool IsOfficeRunning()
        {
            return OfficeProcesses.Any(name => Process.GetProcessesByName(name).Length > 0);
        }
    }
}
