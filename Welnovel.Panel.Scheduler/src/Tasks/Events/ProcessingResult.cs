/*
 * Holds the outcome of processing one item, meaning the item, a status and a message, all three
 * set together by the constructor.
 */
using Welnovel.Panel.Scheduler.Tasks.Events;
using Welnovel.Panel.Scheduler.Tasks.Events.Model;

namespace Welnovel.Panel.Scheduler.Tasks.Events
{
    public class ProcessingResult
    {
        public ProcessingItem ProcessingItem { get; set; }
        public ProcessingStatus Status { get; set; }
        public string Message { get; set; }
        /// <summary>
        /// The constructor does not set this, so it stays null until assigned.
        /// </summary>
        public ProcessingSection Section { get; set; }

        public ProcessingResult(ProcessingItem processingItem, ProcessingStatus status, string message)
        {
            ProcessingItem = processingItem;
            Status = status;
            Message = message;
        }
    }
}
