/*
 * Tests whether a SchedulerDayOfWeek flag set includes the current local day of the week.
 */
using System;
using Welnovel.Panel.Scheduler.Model;

namespace Welnovel.Panel.Scheduler.Helpers
{
    public static class DayOfWeekHelper
    {
        /// <summary>
        /// Определяет что сегодня
        /// </summary>
        /// <param name="day">День в момент запуска задачи</param>
        /// <returns></returns>
        public static bool IsToday(this SchedulerDayOfWeek day)
        {
            // Maps the system day to the matching scheduler flag and checks it with HasFlag, so
            // any combination that contains today matches: a value of Monday and Friday gives true
            // on a Friday and false on a Sunday.
            switch (DateTime.Now.DayOfWeek)
            {
                case DayOfWeek.Sunday:
                    return day.HasFlag(SchedulerDayOfWeek.Sunday);
                case DayOfWeek.Monday:
                    return day.HasFlag(SchedulerDayOfWeek.Monday);
                case DayOfWeek.Tuesday:
                    return day.HasFlag(SchedulerDayOfWeek.Tuesday);
                case DayOfWeek.Wednesday:
                    return day.HasFlag(SchedulerDayOfWeek.Wednesday);
                case DayOfWeek.Thursday:
                    return day.HasFlag(SchedulerDayOfWeek.Thursday);
                case DayOfWeek.Friday:
                    return day.HasFlag(SchedulerDayOfWeek.Friday);
                case DayOfWeek.Saturday:
                    return day.HasFlag(SchedulerDayOfWeek.Saturday);
                // Not reached in practice, since DateTime.DayOfWeek yields only the seven named
                // days.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
