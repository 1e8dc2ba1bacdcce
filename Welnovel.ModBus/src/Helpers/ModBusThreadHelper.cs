/*
 * Runs work on or off a dispatcher thread with a shared culture and error logging. A static
 * constructor records the thread that first touches the class as the GUI thread, captures its
 * culture and resizes the thread pool. Invoke and BeginInvoke route through delegates that
 * InitDispatcher may replace. Pool work, dedicated threads and LaunchTimer callbacks apply the
 * stored culture and register their thread in KnownThreads, and wrapped work passes exceptions to
 * ErrorLogger.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;

namespace Welnovel.ModBus.Helpers
{
    internal class ModBusThreadHelper
    {
        /// <summary>
        /// Until InitDispatcher runs, Invoke executes synchronously on the calling thread and
        /// BeginInvoke queues to the thread pool.
        /// </summary>
        private static Action<Action> _invoke = action => action();

        private static Action<Action> _beginInvoke = action => QueueUserWorkItem(action);

        private static readonly int MainThreadId;
        public static readonly Thread MainThread;
        private static readonly ConcurrentDictionary<Thread, bool> KnownThreads;

        public static void InitDispatcher(Action<Action> invoke, Action<Action> beginInvoke)
        {
            _invoke = invoke;
            _beginInvoke = beginInvoke;
        }

        private static Action<Exception> _errorLogger;

        public static Action<Exception> ErrorLogger
        {
            private get { return _errorLogger; }
            set { _errorLogger = value; }
        }

        public static CultureInfo CultureInfo;

        /// <summary>
        /// Runs once, on whichever thread first uses the class, so that thread becomes MainThread
        /// even if it is not a UI thread; it also sets the pool to at least 256 and at most 1024
        /// worker and I/O threads.
        /// </summary>
        static ModBusThreadHelper()
        {
            MainThreadId = Thread.CurrentThread.ManagedThreadId;
            MainThread = Thread.CurrentThread;
            KnownThreads = new ConcurrentDictionary<Thread, bool>();
            ThreadPool.SetMaxThreads(1024, 1024);
            ThreadPool.SetMinThreads(256, 256);
            CultureInfo = Thread.CurrentThread.CurrentCulture;
        }

        public static void SetCulture(CultureInfo cultureInfo)
        {
            CultureInfo = cultureInfo;
        }

        /// <summary>
        /// ставит задачу в очередь потоков
        /// </summary>
        public static bool QueueUserWorkItem(Action item)
        {
            // A pool thread whose id equals MainThreadId, as when the class was first used from a
            // pool thread, requeues the item so it never runs on the GUI thread. The result is
            // ThreadPool's acceptance flag, not the item's outcome.
            return ThreadPool.QueueUserWorkItem(state =>
            {
                try
                {
                    var thread = Thread.CurrentThread;
                    thread.CurrentUICulture = thread.CurrentCulture = CultureInfo;
                    KnownThreads[thread] = true;
                    if (IsGuiThread())
                        QueueUserWorkItem(item);
                    else
                        item();
                }
                catch (Exception error)
                {
                    OnError(error);
                }
            });
        }
        /// <summary>
        /// является ли текущий поток gui потоком
        /// </summary>
        public static bool IsGuiThread()
        {
            return Thread.CurrentThread.ManagedThreadId == MainThreadId;
        }

        /// <summary>
        /// старт потока
        /// </summary>
        /// <param name="isBackGround">фоновый поток</param>
        public static Thread StartThread(ThreadStart action, string name = "", bool isBackGround = true, ApartmentState apartmentState = ApartmentState.Unknown)
        {
            // Thread aborts end the thread silently, while other exceptions go to OnError.
            // SetApartmentState must precede Start, which is why it runs before the thread is
            // started.
            var thread = new Thread(() =>
            {
                try
                {
                    action();
                }
                catch (ThreadAbortException)
                {
                }
                catch (Exception error)
                {
                    OnError(error);
                }
            }) { IsBackground = isBackGround, Name = name, CurrentCulture = CultureInfo, CurrentUICulture = CultureInfo };
            thread.SetApartmentState(apartmentState);
            KnownThreads[thread] = true;
            thread.Start();
            return thread;
        }
        /// <summary>
        /// выполнить метод в gui потоке
        /// </summary>
        public static void Invoke(Action action)
        {
            _invoke.Invoke(() =>
            {
                try
                {
                    action();
                }
                catch (Exception error)
                {
                    OnError(error);
                }
            });
        }

        /// <summary>
        /// Unlike Invoke, exceptions are not caught here; with the default synchronous delegate
        /// they reach the caller.
        /// </summary>
        public static void InvokeEx(Action action)
        {
            _invoke.Invoke(action);
        }

        /// <summary>
        /// выполнить метод и не дожидася в созданном потоке 
        /// </summary>
        public static void BeginInvoke(Action action)
        {
            _beginInvoke.Invoke(() =>
            {
                try
                {
                    action();
                }
                catch (Exception error)
                {
                    OnError(error);
                }
            });
        }

        /// <summary>
        /// Without an ErrorLogger, exceptions from wrapped work are dropped silently.
        /// </summary>
        private static void OnError(Exception exception)
        {
            if (ErrorLogger == null)
                return;
            ErrorLogger(exception);
        }

        /// <summary>
        /// запустить блок через определенный промежуток времени
        /// </summary>
        /// <param name="interval">задержка между вызовами action</param>
        /// <param name="dueTime">задержка перед первым вызовом action</param>
        /// <returns>Timer</returns>
        public static Timer LaunchTimer(Action action, int interval, int dueTime = 0)
        {
            // Change starts the timer: with dueTime 0 and interval 1000, the action runs at once
            // and then every second on pool threads, each tick reapplying the stored culture.
            var timer = new Timer(state =>
            {
                try
                {
                    SetCurrentThreadCulture();
                    action();
                }
                catch (Exception error)
                {
                    OnError(error);
                }
            });
            timer.Change(dueTime, interval);
            return timer;
        }

        /// <summary>
        /// создает таймер с блоком проверки ошибок блока
        /// </summary>
        public static Timer CreateTimer(Action action)
        {
            // Timer(TimerCallback) starts with an infinite due time and period, so nothing runs
            // until the caller calls Change; ticks do not adjust the culture.
            return new Timer(state =>
            {
                try
                {
                    action();
                }
                catch (Exception error)
                {
                    OnError(error);
                }
            });
        }

        public static void AdjustCurrentThreadCulture()
        {
            SetCurrentThreadCulture();
        }

        /// <summary>
        /// A null culture falls back to the shared CultureInfo, and the thread is recorded as known
        /// either way.
        /// </summary>
        public static void SetCurrentThreadCulture(CultureInfo culture = null)
        {
            var thread = Thread.CurrentThread;
            KnownThreads[thread] = true;
            thread.CurrentCulture = culture ?? CultureInfo;
            thread.CurrentUICulture = culture ?? CultureInfo;
        }

        public static IEnumerable<Thread> GetKnownThreads()
        {
            return KnownThreads.Keys;
        }
    }
}
