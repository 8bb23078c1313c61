using System;
using System.Threading;
using System.Windows.Threading;

namespace SpeedBall.Common
{
    /// <summary>
    /// Runs DoWork on a thread of its own, in the apartment given (STA by default), and raises
    /// WorkCompleted on the dispatcher of the thread that created it. The newest StartAsync wins:
    /// a run that a later one superseded never completes. A run whose DoWork throws is logged and
    /// raises no WorkCompleted.
    /// </summary>
    public class TaskWork
    {
        private readonly ApartmentState apartment;
        private readonly Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
        private int generation;
        private volatile bool busy;

        public TaskWork() : this(ApartmentState.STA)
        {
        }

        public TaskWork(ApartmentState apartment)
        {
            this.apartment = apartment;
        }

        public event EventHandler<TaskDataArg> DoWork;

        public event EventHandler<TaskDataArg> WorkCompleted;

        public DispatcherPriority DispatcherPriorityLevel { get; set; } = DispatcherPriority.Normal;

        /// <summary>True from StartAsync until the newest run has ended.</summary>
        public bool IsBusy
        {
            get { return busy; }
        }

        public void StartAsync(object param)
        {
            int run = Interlocked.Increment(ref generation);
            var arg = new TaskDataArg(param);
            busy = true;
            var thread = new Thread(() =>
            {
                bool ok = true;
                try
                {
                    DoWork?.Invoke(this, arg);
                }
                catch (Exception ex)
                {
                    ok = false;
                    LogHelper.WriteLog("TaskWork.DoWork failed: " + ex.Message);
                }
                dispatcher.BeginInvoke(DispatcherPriorityLevel, new Action(() =>
                {
                    if (run != Volatile.Read(ref generation))
                    {
                        return;
                    }
                    busy = false;
                    if (ok)
                    {
                        WorkCompleted?.Invoke(this, arg);
                    }
                }));
            });
            thread.SetApartmentState(apartment);
            thread.IsBackground = true;
            thread.Start();
        }
    }
}
