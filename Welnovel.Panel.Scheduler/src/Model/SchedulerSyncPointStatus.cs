/*
 * Stages of a scheduler sync point, from Waiting through Synchronizing and Processing to Finished.
 */
using System.ComponentModel;
using Welnovel.Panel.Scheduler.Helpers;

namespace Welnovel.Panel.Scheduler.Model
{
    [TypeConverter(typeof(ResourceEnumConverter))]
    public enum SchedulerSyncPointStatus
    {
        Waiting,
        Synchronizing,
        Processing,
        Finished
    }
}
