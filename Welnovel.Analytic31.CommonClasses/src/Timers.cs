/*
 * Shares Stopwatch instances, keyed by an integer, across the whole process and creates each one
 * lazily on first use. Start resets and runs a timer. Pause and Stop both halt it and return the
 * elapsed whole milliseconds. GetTime reads the elapsed time without stopping the timer.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace Welnovel.Analytic31.CommonClasses
{
    /// <summary>
    /// Набор именованных таймеров, доступных по номеру
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1052:StaticHolderTypesShouldBeSealed")]
    public static class Timers
    {

        private static readonly Dictionary<int, Stopwatch> _swDic = new Dictionary<int, Stopwatch>();

        public static void Start(int num)
        {
            // Restart zeroes the elapsed time, so calling Start after Pause begins again from zero
            // instead of resuming.
            GetTimer(num).Restart();
        }

        public static double Pause(int num)
        {
            var sw = GetTimer(num); sw.Stop();
            return sw.ElapsedMilliseconds;
        }

        public static double GetTime(int num)
        {
            var sw = GetTimer(num);
            return sw.ElapsedMilliseconds;
        }

        public static double Stop(int num)
        {
            var sw = GetTimer(num);
            sw.Stop();
            return sw.ElapsedMilliseconds;
        }

        private static Stopwatch GetTimer(int num)
        {
            Stopwatch sw = null;
            // Only the dictionary lookup is locked; callers then use the returned Stopwatch
            // without any lock.
            lock (_swDic)
            {
                if (!_swDic.TryGetValue(num, out sw))
                {
                    sw = new Stopwatch();
                    _swDic[num] = sw;
                }
            }
            return sw;
        }
    }
}
