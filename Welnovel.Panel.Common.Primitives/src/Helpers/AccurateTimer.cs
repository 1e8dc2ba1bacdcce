/*
 * Runs a callback repeatedly on its own thread at a fixed rate, timed with a Stopwatch, and
 * reports start, stop, overruns and exceptions through the OnInfo and OnError callbacks. Start
 * launches the loop and Stop sets a volatile flag that the loop polls after each wait. Deadlines
 * advance by whole Intervals counted from the start, so a late tick does not push back the ticks
 * after it.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace Welnovel.Panel.Common.Primitives.Helpers
{
    public class AccurateTimer
    {
        public TimeSpan Interval { get; set; } = TimeSpan.FromSeconds(1);
        private readonly Action _todo;
        public Action<object, Exception, string> OnError { get; set; }
        public Action<object, string, object> OnInfo { get; set; }
        private readonly string _name;
        private volatile bool _isStopped;

        /// <summary>
        /// Converts ticks per second into a period: 4 gives 0.25 s, while 0 gives infinity, which
        /// TimeSpan.FromSeconds rejects with an OverflowException.
        /// </summary>
        public void SetFrequency(double freq)
        {
            Interval = TimeSpan.FromSeconds(1 / freq);
        }
        public AccurateTimer(Action todo, string name)
        {
            _todo = todo;
            _name = name;
            // No-op handlers let the loop call OnInfo and OnError without null checks until
            // callers assign their own.
            OnInfo = (o, s, p) => { };
            OnError = (o, e, m) => { };
        }

        private Thread _thread;
        public void Start()
        {
            _isStopped = false;
            _thread = PanelThreadHelper.StartThread(() =>
            {
                OnInfo(this, "Таймер {0} запущен.", _name);

                var sw = new Stopwatch();
                sw.Start();
                var nextInterval = sw.Elapsed + Interval;
                while (!_isStopped)
                {
                    // Calculate the number of milliseconds until the end of the next interval
                    while (sw.Elapsed < nextInterval)
                        Thread.Sleep(Math.Max((int)(nextInterval - sw.Elapsed).TotalMilliseconds,0));

                    // Interval is read again at each step, so a changed Interval applies from the
                    // next deadline. If a tick overruns, nextInterval falls behind sw.Elapsed, the
                    // wait is skipped, and ticks fire back to back until the schedule catches up.
                    nextInterval += Interval;
                    // The flag is checked again after the wait, so a Stop that arrives during the
                    // sleep skips the pending tick.
                    if (_isStopped) break;
                    var task = new TaskFactory().StartNew(() =>
                    {
                        try
                        {
                            _todo();
                        }
                        catch (Exception e)
                        {
                            OnError(this, e, "{15aa2f05-83bd-4702-81eb-f00680028bde}");
                        }
                    });
                    // Waits at most 1000 ms for the callback. On timeout it only logs: the task
                    // keeps running and the loop moves on to the next deadline.
                    if (!task.Wait(1000)) OnInfo(this, "Таймер {0} TODO Action TimedOut", _name);

                }
                OnInfo(this, "Таймер {0} остановлен.", _name);
            }, _name, true, ApartmentState.Unknown);
        }

        public void Stop()
        {
            OnInfo(this, "Принудительная остановка таймера {0}.", _name);
            // Does not wait for the thread to end. The loop exits once its current sleep, or its
            // wait of up to one second, is over.
            _isStopped = true;
        }
    }
}
