/*
 * Kinds of scheduler event: Ready and Time, their Once variants, and Calendar.
 */
using System.ComponentModel;
using Welnovel.Panel.Scheduler.Helpers;

namespace Welnovel.Panel.Scheduler.Model
{
    [TypeConverter(typeof (ResourceEnumConverter))]
    public enum SchedulerEventType
    {
        Ready,
        Time,
        OnceReady,
        OnceTime,
        Calendar
    }
}
