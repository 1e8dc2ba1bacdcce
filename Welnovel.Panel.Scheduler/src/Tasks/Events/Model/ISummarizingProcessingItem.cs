/*
 * Contract for a processing item that summarizes processing results for a task through the
 * scheduler manager and returns a bool.
 */
using Welnovel.Panel.Scheduler.Model;

namespace Welnovel.Panel.Scheduler.Tasks.Events.Model
{
    public interface ISummarizingProcessingItem
    {
        bool Summarize(ProcessingResults processingResults, SchedulerManager manager, SchedulerTask task);
    }
}
