using System;
using System.Threading;

namespace PassivePeripheryCommon.Helpers
{
   public class WaitHelper
    {
       /// <summary>
       /// Blocks the calling thread, checking first the condition and then the stop request once
       /// per interval in milliseconds; returns false only when stopped.
       /// </summary>
       public static bool Wait(Func<bool> condition, int checkInterval = 1000, Func<bool> stopped = null)
       {
           while (!condition())
           {
               if (stopped != null && stopped())
                   return false;
               Thread.Sleep(checkInterval);
           }
           return true;
       }

       public static void WaitForTime(TimeSpan time, Func<bool> stopped)
       {
           // Waits until the next occurrence of the target time of day, which is tomorrow when
           // that time has already passed today.
           var target = DateTime.Today + time;
           if (target <= DateTime.Now)
               target = target.AddDays(1);
           Wait(() => DateTime.Now >= target, stopped: stopped);
       }
    }
}
