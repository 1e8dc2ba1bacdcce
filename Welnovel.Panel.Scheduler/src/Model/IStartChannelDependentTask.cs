/*
 * Contract for a task tied to a single instrument start channel.
 */
namespace Welnovel.Panel.Scheduler.Model
{
    public interface IStartChannelDependentTask
    {
        int StartChannel { get; }
    }
}
