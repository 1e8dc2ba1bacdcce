/*
 * Samples the process working set in a loop that the static constructor hands to
 * PanelThreadHelper.StartThread, sleeping ten seconds between samples. Each sample is published
 * through OnMemorySizeUpdated, and changes larger than 10 are logged. When usage exceeds a moving
 * threshold, OnCriticalMemoryLevel fires and the threshold rises by 100, so the event repeats only
 * while memory keeps growing. Dispose clears the flag the loop checks, so the loop ends after its
 * current sleep.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Welnovel.Converter.Logger;

namespace Welnovel.Panel.UI.Helpers
{
    public static class MemoryWatcher
    {
        const double CriticalMemorySize = 1500;
        const int ControlInterval = 10 * 1000;
       
        /// <summary>
        /// Starts at 1500 and only grows: samples of 1520 and then 1610 fire the event twice and
        /// leave the threshold at 1700.
        /// </summary>
        private static double _criticalMemorySize = CriticalMemorySize;
        private static readonly Thread Thread;

        private static bool _isActual = true;
        private static double _lastMemorySize;

        const double MemoryIncrement = 100;
        const string MemoryWatcherId = "MemoryWatcher";

        static MemoryWatcher()
        {
            Thread = Welnovel.Panel.Common.Primitives.Helpers.PanelThreadHelper.StartThread(() => Work(null), MemoryWatcherId);
        }

        /// <summary>
        /// The body is empty; calling it forces the static constructor to run and so starts the
        /// polling loop.
        /// </summary>
        public  static void Init()
        {
        }

        public static void Dispose()
        {
            _isActual = false;
        }

        private static void Work(object state)
        {
            while (_isActual)
            {
                try
                {
                    double memorySize = GetMemorySize();

                    // IsCitical takes its own fresh sample, so it can differ slightly from
                    // memorySize.
                    if (IsCitical())
                    {
                        lock (Thread)
                        {
                            RaiseCriticalMemoryLevel();
                            _criticalMemorySize += MemoryIncrement;
                        }
                    }
                    // _lastMemorySize starts at 0, so the first sample above 10 is always logged.
                    if (Math.Abs(_lastMemorySize - memorySize) > 10)
                    {
                        var arrow = _lastMemorySize - memorySize < 0 ? "▲" : "▼";
                        EventsLogger.Info(MemoryWatcherId, "Memory {2} : {0:F3} Mb - {1:f3} Mb", memorySize, _criticalMemorySize, arrow);
                        _lastMemorySize = memorySize;
                    }

                    RaiseOnMemorySizeUpdated(memorySize);
                }
                catch (Exception ex)
                {
                    EventsLogger.Error(MemoryWatcherId, ex, "{A47852FE-3157-4DE2-AF16-C58F607BC0FD}");
                }



                Thread.Sleep(ControlInterval);
            }
        }

        public static bool IsCitical()
        {
            return GetMemorySize() > _criticalMemorySize;
        }

        public static double GetMemorySize()
        {
            // Divides bytes by 1024 and then by 1000: 1,572,864,000 bytes gives 1,536,000 and then
            // 1536.
            return Process.GetCurrentProcess().WorkingSet64 / 1024.0 / 1000.0;
        }

        public static event Action OnCriticalMemoryLevel;

        private static void RaiseCriticalMemoryLevel()
        {
            var handler = OnCriticalMemoryLevel;
            if (handler != null) handler();
        }

        public static event Action<double> OnMemorySizeUpdated;

        private static void RaiseOnMemorySizeUpdated(double d)
        {
            var handler = OnMemorySizeUpdated;
            if (handler != null) handler(d);
        }
    }
}
