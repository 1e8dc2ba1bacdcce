using System;
using System.Globalization;
using System.Threading;

namespace Welnovel.Msd.AutoTune.Helpers
{
    /// <summary>
    /// Captures a culture (by default the cultures of the creating thread) and runs calls under it
    /// on whatever thread they run, restoring the thread's own cultures afterwards.
    /// </summary>
    public class CultureWrapper
    {
        private readonly CultureInfo _culture;
        private readonly CultureInfo _uiCulture;

        public CultureWrapper(CultureInfo culture = null)
        {
            _culture = culture ?? CultureInfo.CurrentCulture;
            _uiCulture = culture ?? CultureInfo.CurrentUICulture;
        }

        public T Invoke<T>(Func<T> func)
        {
            var thread = Thread.CurrentThread;
            var culture = thread.CurrentCulture;
            var uiCulture = thread.CurrentUICulture;
            try
            {
                thread.CurrentCulture = _culture;
                thread.CurrentUICulture = _uiCulture;
                return func();
            }
            finally
            {
                thread.CurrentCulture = culture;
                thread.CurrentUICulture = uiCulture;
            }
        }

        public void Invoke(Action action)
        {
            Invoke(() =>
            {
                action();
                return true;
            });
        }
    }
}
