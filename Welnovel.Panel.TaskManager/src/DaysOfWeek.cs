/*
 * Weekdays as single-bit flags, Monday lowest, so days combine with bitwise OR: Monday | Friday
 * gives 1 + 16 = 17.
 */
using System;
using System.ComponentModel;

namespace Welnovel.Panel.TaskManager
{
    [Serializable]
    [Flags]
    [TypeConverter(typeof(Welnovel.Panel.TaskManager.Helpers.ResourceEnumConverter))]
    public enum DaysOfWeek
    {
        Monday = 1,
        Tuesday = 2,
        Wednesday = 4,
        Thursday = 8,
        Friday = 16,
        Saturday = 32,
        Sunday = 64,
    }
}
