/*
 * Statuses a scheduler task can hold; PeripheralMaster looks for AnalysisTasks in the Processing
 * status.
 */
using System.ComponentModel;
using Welnovel.Panel.Scheduler.Helpers;

namespace Welnovel.Panel.Scheduler.Model
{
    [TypeConverter(typeof (ResourceEnumConverter))]
    public enum SchedulerTaskStatus
    {
        Waiting,
        Processing,
        Finished,
        Disabled,
        Missed,
        Interrupted,
        Interrupting,
        Banned
    }
}
