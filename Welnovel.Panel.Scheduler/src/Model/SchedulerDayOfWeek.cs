/*
 * Serializable day flags from Monday = 1 to Sunday = 64, so days can be combined; e.g. Monday |
 * Friday = 17.
 */
using System;
using System.ComponentModel;
using Welnovel.Panel.Scheduler.Helpers;

namespace Welnovel.Panel.Scheduler.Model
{
    [Serializable, Flags, TypeConverter(typeof(ResourceEnumConverter))]
    public enum SchedulerDayOfWeek
    {
        Monday = 1 << 0,
        Tuesday = 1 << 1,
        Wednesday = 1 << 2,
        Thursday = 1 << 3,
        Friday = 1 << 4,
        Saturday = 1 << 5,
        Sunday = 1 << 6,
    }
}
