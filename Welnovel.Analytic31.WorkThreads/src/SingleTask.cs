/*
 * Reusable worker that runs one action per Run on its own thread, with an optional watchdog
 * timeout, a completion callback and an abort callback. A manual-reset event marks the task idle:
 * Run waits for it and resets it, and ProcessThread's finally sets it again. A timeout or Abort
 * goes through InternalAbort. Under _stlockObject, it clears the completion callback and parameter
 * unless the event shows the action already finished, then reports the abort with a flag that
 * tells a timeout from a manual abort.
 */
using System;
using System.Threading;

namespace Welnovel.Analytic31.WorkThreads
{
    public class SingleTask : BaseThread
    {
        /// <summary>
        /// timeOut is true when the watchdog fired and false for Abort. param is the value passed
        /// to Run.
        /// </summary>
        public delegate void AbortDelegate(SingleTask sender, object param, bool timeOut);
        private readonly ManualResetEvent _event;
        private readonly WatchDog _watchDog;
        private AbortDelegate _taskAborted;
        private Action<object> _action;
        private Action<object> _actionCompleted;
        private object _parameter;
        /// <summary>
        /// Exposes the lock held around the parameter and the idle event, so callers can
        /// synchronise with aborts and completion.
        /// </summary>
        public object StlockObject
        {
            get { return _stlockObject; }
        }

        private readonly object _stlockObject = new object();
        public SingleTask(string name = "") : base("SingleTask:" + name)
        {
            _watchDog = new WatchDog(name);
            _event = new ManualResetEvent(true);
        }

        public void Run(Action<object> action, long timeOut = long.MaxValue)
        {
            Run(null, action, null, null, timeOut);
        }

        public void Run(Action<object> action, Action<object> actionCompleted, long timeOut = long.MaxValue)
        {
            Run(null, action, actionCompleted, null, timeOut);
        }

        public void Run(Action<object> action, AbortDelegate aborted, long timeOut = long.MaxValue)
        {
            Run(null, action, null, aborted, timeOut);
        }

        public void Run(Action<object> action, Action<object> actionCompleted, AbortDelegate aborted, long timeOut = long.MaxValue)
        {
            Run(null, action, actionCompleted, aborted, timeOut);
        }

        public void Run(object param, Action<object> action, Action<object> actionCompleted, long timeOut = long.MaxValue)
        {
            Run(param, action, actionCompleted, null, timeOut);
        }

        public void Run(object param, Action<object> action, Action<object> actionCompleted, AbortDelegate aborted, long timeOut = long.MaxValue)
        {
            // Ожидать до освобождения, занять
            _event.WaitOne();
            // Reset right after the wait, so the task counts as busy until ProcessThread's finally
            // or Abort sets it again.
            _event.Reset();

            // Taken over only after the wait, so a running action's timeout, abort and completion
            // still reach its own callbacks.
            _watchDog.TimeIsPassed -= TimeIsPassed;

            // Инициализация параметров
            _action = action;
            _actionCompleted = actionCompleted;
            _taskAborted = aborted;
            
            lock (_stlockObject)
            {
                _parameter = param;
            }
            // Removing the handler before adding it keeps a single subscription however many times
            // Run is called.
            _watchDog.TimeIsPassed += TimeIsPassed;
            _watchDog.Start(timeOut);
            // The parameter is also handed to the thread directly, so the action still gets it
            // after an abort clears _parameter.
            base.Run(param);
        }

        /// <summary>
        /// Does not stop the running thread. It clears the completion callback, reports the abort,
        /// and marks the task free at once, so a new Run can begin while the old action still
        /// executes.
        /// </summary>
        public void Abort()
        {
            InternalAbort(false);
            _event.Set();
        }

        private void InternalAbort(bool timeOut)
        {
            // Read before the lock, so the abort callback receives the parameter even though it is
            // cleared below.
            var param = _parameter;

            // Критическая секция
            lock (_stlockObject)
            {
                // Если задача уже выполнена, выходим
                if (_event.WaitOne(1))
                    return;

                _actionCompleted = null;
                _parameter = null;
            }

            AbortDelegate handler = _taskAborted;
            // Called outside the lock. When a timeout triggers it, it runs on the watchdog's
            // thread.
            if (handler != null) handler(this, param, timeOut);
            
        }

        private void TimeIsPassed(WatchDog sender)
        {
            // Unlike Abort, a timeout leaves the event reset, so the task stays busy until the
            // action itself returns.
            InternalAbort(true);
        }

        protected override void ProcessThread(object parameter)
        {
            // Exceptions from the action or the completion callback are swallowed, and the finally
            // still frees the task.
            try
            {
                if (_action != null) _action(parameter);

                // Stopped outside the lock: Stop waits for a watchdog that may be inside
                // InternalAbort, which needs the lock. Once it returns no timeout can clear the callback.
                if (_watchDog == null) return;
                _watchDog.Stop();

                if (_actionCompleted != null) _actionCompleted(parameter);
            }
            catch (Exception)
            {

            }
            finally
            {
                // Set under the lock in which InternalAbort tests the event, so an abort that
                // arrives after this point finds the task done and reports nothing.
                lock (_stlockObject)
                {
                    _parameter = null;
                    _event.Set();
                }
            }
        }
    }
}
