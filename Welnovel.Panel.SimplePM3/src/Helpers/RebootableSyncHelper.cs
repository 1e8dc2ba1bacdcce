namespace Welnovel.Panel.SimplePM3.Helpers
{
    /// <summary>
    /// Whether the instrument is polled; polling stops while a valve rotates.
    /// </summary>
    internal static class RebootableSyncHelper
    {
        public static bool PollingActive { get; set; } = true;
    }
}
