/*
 * Automatic or manual work mode for vacuum test summarizing.
 */
using System.ComponentModel;
using Welnovel.Panel.Scheduler.Helpers;

namespace Welnovel.Panel.Scheduler.Tasks.Events.Model
{
    [TypeConverter(typeof(ResourceEnumConverter))]
    public enum TestVacuumSummarizingWorkMode
    {
        Automatic,
        Manual
    }
}
