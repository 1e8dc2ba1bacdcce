/*
 * Contract for an item that exposes a settable Owner of any type.
 */
namespace Welnovel.Panel.Scheduler.Helpers
{
    public interface IOwnedItem
    {
        object Owner { get; set; }
    }
}
