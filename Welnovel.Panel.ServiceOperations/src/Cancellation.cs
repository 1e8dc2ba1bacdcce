/*
 * Holds one mutable stop flag that a ServiceOperation shares with every event it initializes.
 */
namespace Welnovel.Panel.ServiceOperations
{
    class Cancellation
    {
        public bool IsCancelled { get; set; }
    }
}
