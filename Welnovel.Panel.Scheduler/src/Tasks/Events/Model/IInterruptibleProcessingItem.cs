/*
 * Contract for a processing item that can be interrupted.
 */
namespace Welnovel.Panel.Scheduler.Tasks.Events.Model
{
    public interface IInterruptibleProcessingItem
    {
        void Interrupt();
    }
}
