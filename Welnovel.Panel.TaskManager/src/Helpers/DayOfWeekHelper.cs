/*
 * Tests whether a DaysOfWeek bit set includes the current local weekday. Each System.DayOfWeek
 * value is mapped to its matching flag and checked with a bitwise AND.
 */
using System;

namespace Welnovel.Panel.TaskManager.Helpers
{

    public static class DayOfWeekHelper
    {
        public static bool IsToday(this DaysOfWeek days)
        {
            // DateTime.Now is local time, so the answer follows the machine's time zone. With days
            // = Monday | Friday, this returns true on a Friday and false on a Tuesday.
            switch (DateTime.Now.DayOfWeek)
            {
                case System.DayOfWeek.Sunday:
                    return (days & DaysOfWeek.Sunday) == DaysOfWeek.Sunday;
                case System.DayOfWeek.Monday:
                    return (days & DaysOfWeek.Monday) == DaysOfWeek.Monday;
                case System.DayOfWeek.Tuesday:
                    return (days & DaysOfWeek.Tuesday) == DaysOfWeek.Tuesday;
                case System.DayOfWeek.Wednesday:
                    return (days & DaysOfWeek.Wednesday) == DaysOfWeek.Wednesday;	
                case System.DayOfWeek.Thursday:
                    return (days & DaysOfWeek.Thursday) == DaysOfWeek.Thursday;	
                case System.DayOfWeek.Friday:
                    return (days & DaysOfWeek.Friday) == DaysOfWeek.Friday;	
                case System.DayOfWeek.Saturday:
                    return (days & DaysOfWeek.Saturday) == DaysOfWeek.Saturday;	
                // Reached only if DayOfWeek held a value outside its seven named members.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }    
}
