/*
 * Scheduler states: None, Working, Paused, Finished, Stopped and Aborted.
 */
namespace Welnovel.Panel.Scheduler.Model
{
    public enum SchedulerStateState
    {
        None,
        Working,
        Paused,
        Finished,
        Stopped,
        Aborted
    }
}
