/*
 * Whether a scheduler event runs repeatedly, runs once, or is not run.
 */
using System.ComponentModel;
using Welnovel.Panel.Scheduler.Helpers;

namespace Welnovel.Panel.Scheduler.Model
{
    [TypeConverter(typeof (ResourceEnumConverter))]
    public enum SchedulerEventActivity
    {
        Execute,
        ExecuteOnce,
        DoNotExecute
    }
}
