/*
 * Runs one memory clean at a time on a background worker and reports how much physical memory it
 * freed. StartClear builds a TaskWork on first use, posts OnCleanStart to the UI dispatcher and
 * starts the job. Clearwork_DoWork reads available memory before and after the business-layer
 * ClearMemory call and stores the gain as the task result. Clearwork_WorkCompleted raises
 * OnCleanComplate with the type given to StartClear and refreshes the shared memory ratio.
 * currentAcceler carries that type from start to completion, and a StartClear call made while the
 * worker is busy is dropped instead of overwriting it.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace SpeedBall.Common
{
    public class Accelerater
    {
        /// <summary>
        /// Created on the first GetInstance call; the constructor is private, so GetInstance is the
        /// only way to get an instance.
        /// </summary>
        private static Accelerater _instance;


        public static Accelerater GetInstance()
        {
            if (_instance == null)
            {
                _instance = new Accelerater();
            }
            return _instance;
        }

        /// <summary>
        /// Serializes subscribing and unsubscribing on both events; raising the events does not
        /// take this lock.
        /// </summary>
        private readonly Object m_eventLock = new Object();
        private Accelerater()
        {
        }
        private event Action<EmAccelerater, UInt64> _onCleanComplate;
        public event Action<EmAccelerater, UInt64> OnCleanComplate
        {
            add
            {
                lock (m_eventLock)
                {
                    _onCleanComplate += value;
                }
            }
            remove
            {
                lock (m_eventLock)
                {
                    _onCleanComplate -= value;
                }
            }
        }

        private event Action<EmAccelerater> _onCleanStart;
        public event Action<EmAccelerater> OnCleanStart
        {
            add
            {
                lock (m_eventLock)
                {
                    _onCleanStart += value;
                }
            }
            remove
            {
                lock (m_eventLock)
                {
                    _onCleanStart -= value;
                }
            }
        }


        private EmAccelerater currentAcceler;
        private TaskWork clearwork = null;


        public void StartClear(EmAccelerater type)
        {
            // The worker and its handlers are wired once, on the first call, and later calls reuse
            // them.
            if (clearwork == null)
            {
                clearwork = new TaskWork();
                clearwork.DispatcherPriorityLevel = System.Windows.Threading.DispatcherPriority.Send;
                clearwork.DoWork += Clearwork_DoWork;
                clearwork.WorkCompleted += Clearwork_WorkCompleted;
                CM_Callback = new APIWraper.pfClearMemoryCallback(ClearMemoryCallback);
            }
            if (!clearwork.IsBusy)
            {
                // Stored before the start event and the job begin, so the completion handler
                // reports the same type.
                this.currentAcceler = type;

                if (_onCleanStart != null)
                {
                    // BeginInvoke queues the handlers at Normal priority and returns at once, so
                    // they may run after the job has started.
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, _onCleanStart, currentAcceler);
                }

                clearwork.StartAsync(type);
                if (type == EmAccelerater.PowerSave)
                {
                    Evritra.BigData.BigDataMethod.clickEvent("S0002");
                }
            }
            else
            {
                return;
            }
        }

        private void Clearwork_DoWork(object sender, TaskDataArg ret)
        {
            Evritra.BigData.BigDataMethod.clickEvent(Evritra.BigData.BigDataEvritraWelcomePageEvent.加速);
            MEMORYSTATUSEX memBefore = new MEMORYSTATUSEX();
            WindowsHelper.GlobalMemoryStatusEx(memBefore);
            EvritraBusiness.ClearMemory(null);
            MEMORYSTATUSEX memAfter = new MEMORYSTATUSEX();
            WindowsHelper.GlobalMemoryStatusEx(memAfter);

            LogHelper.Debug(string.Format("[{2}]Clear=={0} -> {1} ", memBefore.ullAvailPhys, memAfter.ullAvailPhys, Thread.CurrentThread.ManagedThreadId));
            // Example: 2,000,000,000 bytes available before and 2,300,000,000 after gives
            // 300,000,000; if less is available afterwards, the result is 0 instead of a
            // wrapped-around unsigned difference.
            ulong addValue = memAfter.ullAvailPhys > memBefore.ullAvailPhys ? memAfter.ullAvailPhys - memBefore.ullAvailPhys : 0;
            ret.Result = addValue;
        }

        static APIWraper.pfClearMemoryCallback CM_Callback;

        /// <summary>
        /// Only logs the progress value; it is wrapped in CM_Callback on the first StartClear.
        /// </summary>
        private void ClearMemoryCallback(int progress, IntPtr o)
        {
            LogHelper.Debug("Clear Memory : " + progress.ToString());
        }

        private void Clearwork_WorkCompleted(object sender, TaskDataArg ret)
        {
            // The cast matches the ulong that Clearwork_DoWork stored in the result.
            ulong addValue = (ulong)ret.Result;
            if (_onCleanComplate != null)
            {
                _onCleanComplate(currentAcceler, addValue);
            }
            // The log shows the old ratio before it is replaced by a fresh reading from
            // APIWraper.GetMemoryRatio.
            LogHelper.Info(string.Format("dev Clearwork_WorkCompleted   MemoryRatio = {0}", Model.WraperData.GetInstance().MemoryRatio));
            Model.WraperData.GetInstance().MemoryRatio = APIWraper.GetMemoryRatio();

        }
    }
}
