/*
 * MSD setup action: diagnostics or tune.
 */
using System.ComponentModel;
using Welnovel.Panel.Scheduler.Helpers;

namespace Welnovel.Panel.Scheduler.Tasks.MSD
{
    [TypeConverter(typeof (ResourceEnumConverter))]
    public enum MsdSetupAction
    {
        Diagnostics,
        Tune
    }
}
