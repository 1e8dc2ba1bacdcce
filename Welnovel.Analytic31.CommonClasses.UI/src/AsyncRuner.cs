/*
 * Debounces calls with a one-shot System.Threading.Timer. Each AsyncExecute restarts the
 * countdown, so the delegate runs once, with the parameter of the latest call. It runs on a timer
 * thread or, with forceGui, synchronously on the application dispatcher.
 */
using System;
using System.Threading;
using System.Windows;

namespace Welnovel.Analytic31.CommonClasses.UI
{
    public class AsyncRuner: IDisposable
    {
        private Timer _timer;
        public long Timeout { get; set; }

        public AsyncRuner(AsyncRunerDelegate execute, bool forceGui = false, long timeout = 100)
        {
            _timer = new Timer(TimerProc);
            _execute = execute;
            Timeout = timeout;
            _forceGui = forceGui;
        }

        private void TimerProc(object state)
        {
            // IsStarted is cleared before the delegate runs, not after.
            IsStarted = false;
            if (_forceGui)
            {
                var app = Application.Current;
                // Without a current Application the run is dropped.
                if (app != null)
                {
                    app.Dispatcher.Invoke(new Action(() => _execute(Obj)));
                }                
            }
            else
            {
                _execute(Obj);
            }
        }

        private readonly AsyncRunerDelegate _execute;

        private object Obj { get; set; }

        public bool IsStarted { get; private set; }

        public void AsyncExecute(object parameter)
        {
            IsStarted = true;
            // A due time of Timeout with period 0 fires once. With Timeout 100 and calls at 0, 50
            // and 120 ms, there is one run at about 220 ms with the last parameter.
            _timer.Change(Timeout, 0);
            Obj = parameter;
        }

        public void Dispose()
        {
            // -1 disables the timer before it is disposed.
            _timer.Change(-1, 0);
            _timer.Dispose();
            _timer = null;
        }

        private readonly bool _forceGui;
    }
}
