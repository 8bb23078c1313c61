/*
 * Runs a fixed set of IMTask objects in parallel on the thread pool and waits, up to a timeout,
 * for all of them to finish. Each task is paired with its own ManualResetEvent. wrapRun sets that
 * event after Run returns or throws, and RunWait blocks on all the events together. Cancel only
 * changes task states.
 */
using System;
using System.Threading;

namespace SpeedBall
{
    public class MultiTaskMng
    {
        // Wait handles, one per task.
        private ManualResetEvent[] events;

        private class innerTask
        {
            public IMTask task;
            public ManualResetEvent Event { get; set; }
        }

        private innerTask[] tasks;

        public MultiTaskMng(IMTask[] data)
        {
            this.events = new ManualResetEvent[data.Length];
            this.tasks = new innerTask[data.Length];

            for (int i = 0; i < data.Length; ++i)
            {
                events[i] = new ManualResetEvent(false);
                tasks[i] = new innerTask()
                {
                    Event = events[i],
                    task = data[i]
                };
            }
        }

        public void RunWait(int time)
        {
            for (int i = 0; i < tasks.Length; ++i)
            {
                events[i].Reset();
                ThreadPool.QueueUserWorkItem(new WaitCallback(wrapRun), tasks[i]);
            }

            // Returns when every event is set or after time milliseconds; tasks still running at
            // the timeout are not stopped. WaitAll accepts at most 64 handles.
            WaitHandle.WaitAll(this.events, time);
        }

        void wrapRun(object d)
        {
            innerTask mtask = (innerTask)d;
            var tsk = mtask.task;
            try
            {

                tsk.State = MTaskState.Run;
                tsk.Run();

                // Only a task still in Run moves to Finish, so a Cancel made during Run, or a
                // state the task set itself, is kept.
                if (tsk.State == MTaskState.Run)
                    tsk.State = MTaskState.Finish;

            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex.ToString());
            }


            // Reached whether Run returns or throws, so RunWait does not wait the full timeout.
            mtask.Event.Set();
        }

        public void Cancel()
        {
            foreach (var t in tasks)
            {
                if (t.task.State == MTaskState.Run)
                    t.task.State = MTaskState.Cancel;
            }
        }
    }
}
