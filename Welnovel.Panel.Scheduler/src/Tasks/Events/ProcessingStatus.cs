/*
 * Outcome of processing: Succided, Error or Failed.
 */
namespace Welnovel.Panel.Scheduler.Tasks.Events
{
    public enum ProcessingStatus
    {
        Succided,
        Error,
        Failed
    }
}
