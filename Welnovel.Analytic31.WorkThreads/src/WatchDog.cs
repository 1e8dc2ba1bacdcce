/*
 * Timer that, once started with a finite timeout, polls a Stopwatch every 10 ms on its own
 * background thread. It raises TimeIsPassed when the time runs out, unless Stop has cleared
 * _doWork first. Stop, and a Start that restarts the timer, block until that thread has ended.
 */
using System;
using System.Diagnostics;
using System.Threading;

namespace Welnovel.Analytic31.WorkThreads
{
    public class WatchDog : BaseThread
    {
        public delegate void TimeIsPassedDelegate(WatchDog sender);
        public event TimeIsPassedDelegate TimeIsPassed;
        private readonly Stopwatch _stopwatch;
        private long _timeOut;
        private bool _doWork;

        public WatchDog(string name = "")
            : base("WatchDog:" + name)
        {
            _stopwatch = new Stopwatch();
        }

        public void Start(long timeOut = long.MaxValue)
        {
            if (IsRunning)
                Stop();

            _timeOut = timeOut;
            _doWork = true;
            _stopwatch.Restart();

            // With long.MaxValue no thread is started, so TimeIsPassed never fires and a later
            // Stop returns at once.
            if (timeOut == long.MaxValue)
                return;

            Run();
        }

        public void Stop()
        {
            _doWork = false;

            // Ожидать до освобождения таймера
            while (IsRunning)
                Thread.Sleep(10);
        }

        protected override void ProcessThread(object parameter)
        {
            // Exceptions from a TimeIsPassed handler are swallowed, and BaseThread still clears
            // IsRunning.
            try
            {
                // For example, with timeOut 500 the event fires about 500 to 510 ms after Start.
                // With 0 the loop is skipped and it fires as soon as the thread runs.
                while (_stopwatch.ElapsedMilliseconds < _timeOut && _doWork)
                {
                    Thread.Sleep(10);
                }

                if (_doWork)
                {
                    TimeIsPassedDelegate handler = TimeIsPassed;
                    if (handler != null) handler(this);
                }
            }
            catch (Exception)
            {

            }
        }
    }
}
