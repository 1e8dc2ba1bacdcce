/*
 * States of a scheduler event: waiting, processing, finished or disabled.
 */
namespace Welnovel.Panel.Scheduler.Model
{
    public enum SchedulerEventStatus
    {
        Waiting,
        Processing,
        Finished,
        Disabled
    }
}
