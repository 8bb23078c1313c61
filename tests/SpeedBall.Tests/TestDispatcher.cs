/*
 * Lets a test wait for work that completes on its own thread's dispatcher by pumping it in short
 * rounds and checking the condition between rounds.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Threading;

namespace SpeedBall.Tests
{
    /// <summary>Runs the calling thread's dispatcher until a condition holds or time runs out.</summary>
    internal static class TestDispatcher
    {
        public static bool PumpUntil(Func<bool> done, int milliseconds = 5000)
        {
            var watch = Stopwatch.StartNew();
            while (!done() && watch.ElapsedMilliseconds < milliseconds)
            {
                var frame = new DispatcherFrame();
                // This Background-priority callback ends the frame, so PushFrame returns once the
                // queued work ahead of it has run.
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => frame.Continue = false));
                Dispatcher.PushFrame(frame);
                Thread.Sleep(10);
            }
            // The condition is checked again, so one that became true in the last round still
            // returns true after the time runs out.
            return done();
        }
    }
}
