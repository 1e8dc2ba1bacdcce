/*
 * Commands for the chromatograph, with None as value 0, which is also the enum's default.
 */
using System.ComponentModel;
using Welnovel.Panel.Scheduler.Helpers;

namespace Welnovel.Panel.Scheduler.Tasks.Events.Model
{
    [TypeConverter(typeof (ResourceEnumConverter))]
    public enum ChromatographCommand
    {
        None,
        RunMethod,
        StartAnalysis,
        StopAnalysis,
        Cooling,
        Ignition,
        SaveConfig
    }
}
