using System;
using System.Globalization;
using System.Threading;

namespace Welnovel.Converter.CommonTypes.Helpers
{
    /// <summary>
    /// Starts the converter's worker threads with the program's culture and reports their
    /// unhandled errors to ErrorLogger; the host hands in its dispatcher through InitDispatcher.
    /// </summary>
    public static class ThreadHelper
    {
        private static CultureInfo _culture;

        public static Action<Exception> ErrorLogger { get; set; }

        public static Action<Action> Invoke { get; private set; }

        public static Action<Action> BeginInvoke { get; private set; }

        public static void InitDispatcher(Action<Action> invoke, Action<Action> beginInvoke)
        {
            Invoke = invoke;
            BeginInvoke = beginInvoke;
        }

        public static void SetCulture(CultureInfo culture)
        {
            _culture = culture;
        }

        /// <summary>
        /// Background by default, so the thread does not keep the process running.
        /// </summary>
        public static Thread StartThread(Action action, string name = null, bool isBackground = true, ApartmentState apartmentState = ApartmentState.Unknown)
        {
            var thread = new Thread(() => Run(action)) { Name = name, IsBackground = isBackground };
            // Unknown keeps the runtime's default apartment. SetApartmentState must come before
            // Start.
            if (apartmentState != ApartmentState.Unknown)
                thread.SetApartmentState(apartmentState);
            thread.Start();
            return thread;
        }

        public static void QueueUserWorkItem(Action action)
        {
            ThreadPool.QueueUserWorkItem(state => Run(action));
        }

        private static void Run(Action action)
        {
            // Set on every run, since pool threads may have run other work under another culture.
            if (_culture != null)
                Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = _culture;
            // ThreadAbortException is swallowed without logging. Any other error goes to
            // ErrorLogger if one is set, and is dropped otherwise.
            try
            {
                action();
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception exception)
            {
                // Read once so the logger cannot turn null between the check and the call.
                var logger = ErrorLogger;
                if (logger != null)
                    logger(exception);
            }
        }
    }
}
