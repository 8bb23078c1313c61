/*
 * Schedules delegates to run on the WPF application dispatcher after a delay, using a fixed pool
 * of five one-shot DispatcherTimers. Each timer's Tag holds a workdata record with the delegate,
 * its arguments and its delay, and the pool is keyed by delegate. Calling DelayInvoke again for
 * the same delegate reschedules its existing timer with the new arguments, so a burst of calls
 * collapses into one call. A positive delay schedules the call, a negative delay cancels it
 * through DeleteTimer, and zero runs it synchronously. Timers are created on demand and never
 * removed; once all five slots are taken, an idle timer is reassigned to the new delegate.
 */
using System;
using System.Windows.Threading;

namespace SpeedBall.Common
{
    public class DelayWorker
    {
        /// <summary>
        /// Per-timer state. The Tick handler is bound to this instance, so changing del, pars or
        /// msecond retargets the timer without rewiring it.
        /// </summary>
        internal class workdata
        {
            public Delegate del;
            public Object[] pars;
            public int msecond;
            /// <summary>
            /// Stopping first makes the timer fire once per start; the delegate is then queued
            /// asynchronously on the dispatcher with the stored arguments.
            /// </summary>
            public void TimerTask_Tick(object sender, EventArgs e)
            {
                ((DispatcherTimer)sender).Stop();
                System.Windows.Application.Current.Dispatcher.BeginInvoke(this.del, this.pars);
            }
        }


        static DispatcherTimer[] lsTimers;

        const int NUM_COUNT = 5;

        /// <summary>
        /// Wraps the single argument in a one-element array for the params overload.
        /// </summary>
        public static void DelayInvoke<T>(int msecond, Action<T> del, T pars)
        {
            DelayInvoke(msecond, del, new Object[] { pars });
        }
        /// <summary>
        /// Example: DelayInvoke(300, f, a) at 0 ms and DelayInvoke(300, f, b) at 200 ms share one
        /// timer, which is stopped and restarted, so f runs once, near 500 ms, with b.
        /// </summary>
        public static void DelayInvoke(int msecond, Delegate del, params Object[] pars)
        {
            if (msecond > 0)
            {
                DispatcherTimer dt = GetOrCreatTimer(del, pars, msecond);
                // Null means all five timers are running for other delegates; the request is
                // logged and dropped.
                if (dt == null)
                {
                    LogHelper.Debug("Error:Timer is full");
                    return;
                }
                if (dt.IsEnabled)
                {
                    LogHelper.Info(string.Format("delay invoke stop [{0}] {1}", del.Method.Name, dt.Interval));
                    dt.Stop();
                }
                dt.Interval = TimeSpan.FromMilliseconds(msecond);
                LogHelper.Debug(string.Format("delay invoke start [{0}] {1}", del.Method.Name, msecond));
                dt.Start();
            }
            else
                if (msecond < 0)
            {
                DeleteTimer(del);
            }
            else
            {
                // With zero delay, the call blocks until the delegate has run on the dispatcher.
                System.Windows.Application.Current.Dispatcher.Invoke(del, pars);
            }

        }

        /// <summary>
        /// Finds the first timer bound to del. Delegates compare by target and method, so a new
        /// delegate for the same method matches. Returns the record only when a running timer was
        /// stopped; an idle match or no match gives null. The timer stays in its slot for reuse.
        /// </summary>
        private static workdata DeleteTimer(Delegate del)
        {
            if (lsTimers == null)
            {
                return null;
            }
            for (int i = 0; i < NUM_COUNT; i++)
            {
                if (lsTimers[i] != null)
                {
                    workdata wdt = (workdata)lsTimers[i].Tag;
                    if (wdt.del == del)
                    {
                        if (lsTimers[i].IsEnabled)
                        {
                            lsTimers[i].Stop();
                            LogHelper.Debug(string.Format("delay timer be deleted,已停止 index:{0} {1} {2}", i, wdt.del.Method.Name, wdt.msecond));
                            return wdt;
                        }
                        else
                        {
                            return null;
                        }
                    }
                }
            }
            return null;
        }

        private static DispatcherTimer GetOrCreatTimer(Delegate del, Object[] pars, int msecond)
        {
            if (lsTimers == null)
            {
                // Slots fill in order from 0 and are never emptied, so reaching the first null
                // slot means del has no timer yet.
                lsTimers = new DispatcherTimer[NUM_COUNT];
            }
            DispatcherTimer fd = null;
            for (int i = 0; i < NUM_COUNT; i++)
            {
                if (lsTimers[i] == null)
                {
                    lsTimers[i] = new DispatcherTimer();
                    workdata wds = new workdata() { del = del, pars = pars, msecond = msecond };
                    lsTimers[i].Tick += new EventHandler(wds.TimerTask_Tick);
                    lsTimers[i].Tag = wds;
                    fd = lsTimers[i];
                    LogHelper.Debug("delay timer 创建新 index:{0} [{1}]", i, del.Method.Name);
                    break;
                }
                else
                {
                    workdata wds = (workdata)lsTimers[i].Tag;
                    if (wds.del == del)
                    {
                        // del already has a timer: only its arguments and delay change here, and
                        // DelayInvoke restarts it.
                        wds.pars = pars;
                        wds.msecond = msecond;
                        fd = lsTimers[i];
                        LogHelper.Debug("delay timer 发现现有 index:{0} [{1}]", i, del.Method.Name);
                        break;
                    }
                }
            }
            //从5个timer 中随机替换一个
            if (fd == null)
            {
                Random r = new Random();
                double v = r.NextDouble();
                // About one call in five tries a single random slot, which is taken only if its
                // timer is idle.
                if (v < 0.2)
                {
                    int n = r.Next(NUM_COUNT);
                    if (!lsTimers[n].IsEnabled)
                    {
                        workdata wds = (workdata)lsTimers[n].Tag;
                        LogHelper.Debug(string.Format("delay timer 已满随机替换当前无用 index:{0} [{1}] {2} -> {3} {4}", n, wds.del.Method.Name, wds.msecond, del.Method.Name, msecond));
                        wds.del = del;
                        wds.pars = pars;
                        wds.msecond = msecond;
                        fd = lsTimers[n];
                    }
                }
                // Otherwise the first idle timer in slot order is taken over; if every timer is
                // enabled, fd stays null.
                if (fd == null)
                {

                    for (int i = 0; i < NUM_COUNT; i++)
                    {
                        if (!lsTimers[i].IsEnabled)
                        {
                            workdata wds = (workdata)lsTimers[i].Tag;
                            LogHelper.Debug(string.Format("delay timer 随机替换当前无用 index:{0} [{1}] {2} -> {3} {4}", i, wds.del.Method.Name, wds.msecond, del.Method.Name, msecond));
                            wds.del = del;
                            wds.pars = pars;
                            wds.msecond = msecond;
                            fd = lsTimers[i];
                            break;
                        }
                    }
                }



            }
            return fd;
        }

        /// <summary>
        /// Stops a pending call for del and returns its record, or null when no call was running.
        /// </summary>
        internal static workdata CancelInvoke(Delegate del)
        {
            return DeleteTimer(del);
        }
    }
}
