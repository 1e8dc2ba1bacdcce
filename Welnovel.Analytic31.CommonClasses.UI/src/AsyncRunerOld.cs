/*
 * Debounces calls on a dedicated lowest-priority background thread that waits on a manual-reset
 * event. AsyncExecute stores the latest parameter and call time under a lock and then sets the
 * event. The thread runs Execute only once Timeout ms have passed since the last call. A private
 * sentinel object sent through AsyncExecute ends the thread, and Dispose sends it after setting
 * Block.
 */
using System;
using System.Threading;

namespace Welnovel.Analytic31.CommonClasses.UI
{
    public class AsyncRunerOld : IDisposable
    {
        
        private object _parameter;
        private readonly EventWaitHandle _event;
        private Thread _asyncThread;
        private bool _isExit;

        /// <summary>
        /// When true, ordinary calls are ignored, but the exit sentinel still passes.
        /// </summary>
        public bool Block { get; set; }

        public long Timeout { get; set; }

        private long _lastCall { get; set; }

        public AsyncRunerDelegate Execute { get; private set; }
        
        private void ReCreateThread()
        {
            if (_asyncThread != null)
            {
                _asyncThread.Abort();
            }
            _asyncThread = new Thread(AsyncProcedure)
                               {
                                   IsBackground = true,
                                   Priority = ThreadPriority.Lowest,
                                   Name = "ChromatogramsCache.AsyncRuner"
                               };
            _asyncThread.Start();
        }

        private readonly System.Diagnostics.Stopwatch _stopwatch = new System.Diagnostics.Stopwatch();

        private readonly object _lockObject = new object();
        private readonly object _exit = new object();

        public AsyncRunerOld(AsyncRunerDelegate execute)
        {
            _stopwatch.Start();
            Execute = execute;
            _event = new EventWaitHandle(false, EventResetMode.ManualReset);
            ReCreateThread();
            Timeout = 100;
        }

        public void Abort()
        {
            _asyncThread.Abort();
        }

        private long GetCurTime()
        {
            if (!_stopwatch.IsRunning)
            {
                _stopwatch.Start();
            }
            return _stopwatch.ElapsedMilliseconds;
        }

        public void AsyncExecute(object parameter)
        {
            // Once the sentinel has been seen, every later call is ignored.
            if (_isExit) return;
            _isExit = parameter == _exit;
            if (!_isExit && Block) return;

            lock (_lockObject)
            {
                _parameter = parameter;
                _lastCall = GetCurTime();
            }
            _event.Set();
        }

        public void Cancel()
        {
            // Drops a pending signal, but the stored parameter is kept.
            lock (_lockObject)
            {
                _event.Reset();
            }
        }

        /// <summary>
        /// The parameter is unused, since the thread is started without one.
        /// </summary>
        private void AsyncProcedure(object parameter)
        {
            while (_event.WaitOne())
            {
                object para;
                lock (_lockObject)
                {
                    para = _parameter;
                    if (para == _exit) break;
                    // While the last call is newer than Timeout, the event stays set, so WaitOne
                    // returns at once and the check repeats. With Timeout 100 and calls with A at
                    // 0 ms and B at 60 ms, Execute runs once, with B, at about 160 ms.
                    if (GetCurTime() - _lastCall < Timeout)
                    {
                        continue;
                    }
                    // The reset and the clearing happen under the lock, so a call arriving during
                    // Execute sets the event again and is handled on the next pass.
                    _event.Reset();
                    _parameter = null;
                }

                // Runs outside the lock, so AsyncExecute does not wait on the delegate.
                Execute(para);
                para = null;
            }
            _event.Reset();
        }

        public void Dispose()
        {
            Block = true;
            AsyncExecute(_exit);
        }
    }
}
