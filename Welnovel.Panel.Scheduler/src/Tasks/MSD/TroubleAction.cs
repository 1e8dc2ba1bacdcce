/*
 * On trouble, either stop the sequence or continue it.
 */
using System.ComponentModel;
using Welnovel.Panel.Scheduler.Helpers;

namespace Welnovel.Panel.Scheduler.Tasks.MSD
{
    [TypeConverter(typeof (ResourceEnumConverter))]
    public enum TroubleAction
    {
        StopSequence,
        ContinueSequence
    }
}
