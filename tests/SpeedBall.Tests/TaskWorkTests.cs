/*
 * Tests TaskWork and MultiTaskMng through their events. DoWork handlers record the thread and
 * apartment they run on and set a result. WorkCompleted handlers record what arrives, and
 * TestDispatcher.PumpUntil runs the test thread's dispatcher so a completion can reach that
 * thread. The cases cover a default run, a newer StartAsync that supersedes an older one, a
 * handler that throws, and a pool whose throwing task must not hold RunWait until its timeout.
 */
using System.Collections.Generic;
using System.Threading;
using SpeedBall.Common;
using Xunit;

namespace SpeedBall.Tests
{
    public class TaskWorkTests
    {
        [Fact]
        public void DoWorkRunsOffThreadInStaAndCompletesOnCreatorWithResult()
        {
            var work = new TaskWork();
            int creator = Thread.CurrentThread.ManagedThreadId;
            int worker = 0;
            ApartmentState apartment = ApartmentState.Unknown;
            TaskDataArg done = null;
            int completedOn = 0;
            work.DoWork += (s, e) =>
            {
                worker = Thread.CurrentThread.ManagedThreadId;
                apartment = Thread.CurrentThread.GetApartmentState();
                e.Result = e.Param + "!";
            };
            work.WorkCompleted += (s, e) =>
            {
                done = e;
                completedOn = Thread.CurrentThread.ManagedThreadId;
            };

            work.StartAsync("abc");
            Assert.True(work.IsBusy);
            // The test expects the completion on the creating thread, and that can only happen
            // while this thread's dispatcher runs. Without pumping, done would stay null.
            Assert.True(TestDispatcher.PumpUntil(() => done != null));

            Assert.Equal("abc!", done.Result);
            Assert.NotEqual(creator, worker);
            Assert.Equal(ApartmentState.STA, apartment);
            Assert.Equal(creator, completedOn);
            Assert.False(work.IsBusy);
        }

        [Fact]
        public void OnlyTheNewestRunCompletes()
        {
            var work = new TaskWork(ApartmentState.MTA);
            var release = new ManualResetEvent(false);
            var completed = new List<object>();
            work.DoWork += (s, e) =>
            {
                // Only the "old" run blocks, so the "new" run finishes while the old one is still
                // held.
                if ((string)e.Param == "old")
                {
                    release.WaitOne();
                }
                e.Result = e.Param;
            };
            work.WorkCompleted += (s, e) => completed.Add(e.Result);

            work.StartAsync("old");
            work.StartAsync("new");
            // The release happens only after the new run has completed, so any later completion
            // could only come from the stale run. The 300 ms pump that follows is expected to time
            // out with the count still 1, so its result is ignored.
            Assert.True(TestDispatcher.PumpUntil(() => completed.Count == 1));
            release.Set();
            TestDispatcher.PumpUntil(() => completed.Count > 1, 300);

            Assert.Equal(new object[] { "new" }, completed);
            Assert.False(work.IsBusy);
        }

        [Fact]
        public void FailedRunRaisesNoCompletionAndEndsBusy()
        {
            var work = new TaskWork();
            bool completed = false;
            work.DoWork += (s, e) => { throw new System.InvalidOperationException("boom"); };
            work.WorkCompleted += (s, e) => completed = true;

            work.StartAsync(1);
            // A failed run raises no completion, so this waits on IsBusy turning false instead.
            Assert.True(TestDispatcher.PumpUntil(() => !work.IsBusy));
            Assert.False(completed);
        }

        private class PoolTask : IMTask
        {
            public bool Throws;

            public MTaskState State { get; set; }

            public void Run()
            {
                if (Throws)
                {
                    throw new System.InvalidOperationException("boom");
                }
            }
        }

        [Fact]
        public void RunWaitOutlivesAThrowingTaskAndDoesNotWaitItsTimeout()
        {
            var ok = new PoolTask();
            var watch = System.Diagnostics.Stopwatch.StartNew();
            // The timeout is 5000 ms, so finishing under 4000 ms shows that RunWait returned
            // because both tasks ended, even though one of them threw.
            new MultiTaskMng(new IMTask[] { ok, new PoolTask { Throws = true } }).RunWait(5000);

            Assert.True(watch.ElapsedMilliseconds < 4000);
            // PoolTask.Run never sets State, so Finish here must come from the manager.
            Assert.Equal(MTaskState.Finish, ok.State);
        }
    }
}
