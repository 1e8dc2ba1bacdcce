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
           // Compares only the time of day, so a target earlier than now returns at once rather
           // than waiting for the next day.
           Wait(() => DateTime.Now.TimeOfDay >= time, stopped: stopped);
       }
    }
}
