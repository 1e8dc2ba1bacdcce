using Welnovel.Panel.Common.Primitives.Helpers;

namespace Welnovel.Panel.Analysing.Helpers
{
    /// <summary>
    /// Holds the shared IPC application client; it stays null until something assigns it.
    /// </summary>
    public static class AppHelper
    {
        /// <summary>
        /// Gets or sets the current client IPC.Application.
        /// </summary>
        public static IApp App { get; set; }
    }
}
