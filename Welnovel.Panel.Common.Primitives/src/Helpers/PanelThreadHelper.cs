/*
 * Routes work onto threads and onto a dispatcher, keeps every thread on one shared culture, and
 * sends caught exceptions to an optional logger. The static constructor runs on whichever thread
 * first touches the class. It records that thread as the main thread and captures its culture, so
 * the first use has to happen on the UI thread. Invoke, InvokeEx and BeginInvoke call two
 * delegates, which run work inline or queue it to the pool until InitDispatcher replaces them.
 * Pool items, started threads and the culture setters add their thread to a shared set that
 * GetKnownThreads returns.
 */
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Threading;

namespace Welnovel.Panel.Common.Primitives.Helpers
{
    public static class PanelThreadHelper
    {
        public static CultureInfo CultureInfo;
        private static Action<Action> _invoke;
        private static Action<Action> _beginInvoke;

        private static readonly int MainThreadId;
        public static readonly Thread MainThread;
        static PanelThreadHelper()
        {
            // Until InitDispatcher is called, Invoke runs the action synchronously on the calling
            // thread and BeginInvoke hands it to QueueUserWorkItem.
            _invoke = action => action.Invoke();
            _beginInvoke = action => QueueUserWorkItem(action);
            MainThreadId = Thread.CurrentThread.ManagedThreadId;
            MainThread = Thread.CurrentThread;
            KnownThreads = new ConcurrentDictionary<Thread, bool>();
            // Raises the pool minimum for both worker and I/O threads to twice the larger of the
            // core count and 8, so 4 cores give 16 and 12 cores give 24.
            var minWorker = Math.Max(Environment.ProcessorCount, 8) * 2;
            var minCio = Math.Max(Environment.ProcessorCount, 8) * 2;
            ThreadPool.SetMinThreads(minWorker, minCio);
            CultureInfo = Thread.CurrentThread.CurrentCulture;
        }

        /// <summary>
        /// Replaces both dispatch delegates, and calls made before this one use the defaults.
        /// </summary>
        public static void InitDispatcher(Action<Action> invoke, Action<Action> beginInvoke)
        {
            _invoke = invoke;
            _beginInvoke = beginInvoke;
        }

        /// <summary>
        /// Affects only threads started and pool items run afterwards; a running thread keeps its
        /// culture until it calls SetCurrentThreadCulture.
        /// </summary>
        public static void SetCulture(CultureInfo cultureInfo)
        {
            CultureInfo = cultureInfo;
        }

        #region Enqueueing work item

        public static bool QueueUserWorkItem(Action item)
        {
            return ThreadPool.QueueUserWorkItem(r =>
            {
                try
                {
                    var current = Thread.CurrentThread;
                    current.CurrentUICulture = current.CurrentCulture = CultureInfo;
                    KnownThreads[current] = true;
                    // An item that lands on the main thread is queued again instead of run, so
                    // work queued here does not execute on the main thread.
                    if (IsGuiThread())
                        QueueUserWorkItem(item);
                    else
                        item();
                }
                catch (Exception exc)
                {
                    // Exceptions from the item go to the logger instead of escaping the pool
                    // thread.
                    OnError(exc);
                }
            });
        }

        public static bool IsGuiThread()
        {
            return Thread.CurrentThread.ManagedThreadId == MainThreadId;
        }
        #endregion

        #region Thread encapsulation

        public static Thread StartThread(ThreadStart action, string name = "", bool isBackGround = true, ApartmentState apartmentState = ApartmentState.Unknown)
        {
            var t = new Thread(() =>
            {
                try
                {
                    action();
                }
                catch (ThreadAbortException)
                {
                }
                catch (Exception ex)
                {
                    // An abort ends the thread silently, and every other exception is logged here.
                    OnError(ex);
                }
            }) { IsBackground = isBackGround, Name = name, CurrentCulture = CultureInfo, CurrentUICulture = CultureInfo};
            // This must come before Start, because the runtime rejects apartment changes once a
            // thread has started.
            t.SetApartmentState(apartmentState);
            // The thread is registered before Start, so it is listed even if it finishes at once.
            KnownThreads[t] = true;
            t.Start();
            return t;
        }
        #endregion

        #region Utility

        public static void Invoke(Action action)
        {
            _invoke(() =>
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    OnError(ex);
                }
            });
        }

        /// <summary>
        /// Unlike Invoke, this passes the action unwrapped, so with the default delegate its
        /// exceptions reach the caller.
        /// </summary>
        public static void InvokeEx(Action action)
        {
            _invoke(action);
        }

        public static void BeginInvoke(Action action)
        {
            _beginInvoke(() =>
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    OnError(ex);
                }
            });
        }

        /// <summary>
        /// It can only be set from outside, and while it is null every error caught by this class
        /// is dropped.
        /// </summary>
        public static Action<Exception> ErrorLogger
        {
            private get;
            set;
        }
        private static void OnError(Exception exception)
        {
            if (ErrorLogger == null)
                return;
            ErrorLogger(exception);
        }

        public static Timer LaunchTimer(Action action, int interval, int dueTime = 0)
        {
            var timer = new Timer(s =>
            {
                try
                {
                    SetCurrentThreadCulture();
                    action();
                }
                catch (Exception ex)
                {
                    OnError(ex);
                }
            });
            // The first run comes after dueTime milliseconds and then repeats every interval
            // milliseconds; an interval of 0 makes it fire once. The caller owns the returned
            // timer and must keep and dispose it.
            timer.Change(dueTime, interval);
            return timer;
        }

        public static Timer CreateTimer(Action action)
        {
            // The timer is built with no due time, so it does not fire until the caller calls
            // Change. Unlike LaunchTimer, it leaves the pool thread's culture untouched.
            return new Timer(s =>
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    OnError(ex);
                }
            });
        }

        public static void AdjustCurrentThreadCulture()
        {
            SetCurrentThreadCulture();
        }

        /// <summary>
        /// A null culture falls back to the shared CultureInfo for both settings.
        /// </summary>
        public static void SetCurrentThreadCulture(CultureInfo culture=null)
        {
            Thread t = Thread.CurrentThread;
            KnownThreads[t] =true;
            t.CurrentCulture = culture??CultureInfo;
            t.CurrentUICulture = culture == null ? CultureInfo : culture;
        }
        #endregion

        /// <summary>
        /// Works as a set: every value is true, and the shown code never removes entries, so
        /// finished threads stay listed.
        /// </summary>
        private static readonly ConcurrentDictionary<Thread,bool> KnownThreads;
        public static System.Collections.Generic.IEnumerable<Thread> GetKnownThreads()
        {
            return KnownThreads.Keys;
        }
    }

    /// <summary>
    /// Both members map a project path and a chromatogram file name to a string path.
    /// </summary>
    public interface IAnalyticPathConverter
    {
        string ChromatogramPath(string projectPath, string chromatogramFileName);
        string MethodPath(string projectPath, string chromatogramFileName);
    }
}
