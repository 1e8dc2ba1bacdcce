/*
 * Outcome of a group action: success, repeat or stop.
 */
namespace Welnovel.Panel.Scheduler.Model
{
    public enum SchedulerGroupActionResult
    {
        Success,
        Repeat,
        Stop
    }
}
