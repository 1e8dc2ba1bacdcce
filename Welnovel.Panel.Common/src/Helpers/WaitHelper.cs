/*
 * Polling waits that block the calling thread. Each loop checks the condition first, then the
 * optional stopped callback, then sleeps. A false return always means stopped fired; true means
 * the condition held.
 */
using System;
using System.Diagnostics;
using System.Threading;

namespace Welnovel.Panel.Common.Helpers
{
    public static class WaitHelper
    {
        public static bool Wait(Func<bool> condition, int checkInterval = 1000, Func<bool> stopped = null)
        {
            // A null condition returns true at once; a condition already true returns without
            // sleeping.
            while (condition != null && !condition())
            {
                if (stopped != null && stopped())
                    return false;
                Thread.Sleep(checkInterval);
            }
            return true;
        }

        public static bool WaitForTime(TimeSpan time, Func<bool> stopped)
        {
            // Compares time of day only. If the target time has already passed today, this returns
            // immediately.
            return Wait(() => DateTime.Now.TimeOfDay >= time, stopped: stopped);
        }

        public static bool WaitForTime(double minutes, Func<bool> stopped)
        {
            var stopWatch = new Stopwatch();
            stopWatch.Start();
            return Wait(() => stopWatch.Elapsed.TotalMinutes > minutes, stopped: stopped);
        }

        public static bool WaitWhile(Func<bool> condition, int checkInterval, int repeatOnCycle, Action repeatAction, Func<bool> stopped = null)
        {
            int counter = 0;
            while (condition != null && !condition())
            {
                if (stopped != null && stopped())
                    return false;
                
                // Loops until the condition becomes true. With repeatOnCycle 3, repeatAction runs
                // on iterations 0, 3, 6 and so on, and the first call happens before any sleep.
                if ((counter++ % repeatOnCycle) == 0)
                    repeatAction();

                Thread.Sleep(checkInterval);
            }
            return true;
        }
    }
}
