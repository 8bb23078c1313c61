using System;
using System.Linq;
using System.Threading;
using System.Windows;

namespace SpeedBall
{
    /// <summary>
    /// The start: logging, the single instance, the suite's DLL folder, the business
    /// initialisation, then the ball, or the independent search panel when the suite asks for
    /// it. A second launch asks the running one to show its search panel and quits.
    /// </summary>
    public partial class App : Application
    {
        /// <summary>The start argument that opens the search panel once the main window has loaded.</summary>
        public const string SearchArgument = "-search";

        /// <summary>The private message that asks a running instance to open its search panel.</summary>
        internal const int WM_SHOWSEARCH = 18258;

        private static Mutex instanceMutex;

        protected override void OnStartup(StartupEventArgs e)
        {
            LogHelper.InitLog();
            bool created;
            instanceMutex = new Mutex(true, "SpeedBall_SingleInstance", out created);
            if (!created)
            {
                IntPtr running = MessageHelper.FindWindow(null, "SpeedBall");
                if (running == IntPtr.Zero)
                {
                    running = MessageHelper.FindWindow(null, "TextSearch");
                }
                LogHelper.WriteLog("already running: " + running);
                MessageHelper.PostMessage(running, WM_SHOWSEARCH, IntPtr.Zero, IntPtr.Zero);
                Shutdown();
                return;
            }
            AppContext ctx = AppContext.GetInstance();
            ctx.StartupByParamSearch = e.Args.Contains(SearchArgument, StringComparer.OrdinalIgnoreCase);

            // The suite's DLLs are imported as "../WrapPlugin.dll" and so on, relative to the
            // current folder.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            APIWraper.SetParentDllDir();
            EvritraBusiness.PreInitialize();
            EvritraBusiness.Initializing();
            base.OnStartup(e);

            if (ctx.UseIndependSearch)
            {
                ctx.EntrancePoint = EmEntrance.SearchPanel;
                new SearchView.DraribexTextSearch().Show();
            }
            else
            {
                new SpeedBall.MainWindow().Show();
            }
        }
    }
}
