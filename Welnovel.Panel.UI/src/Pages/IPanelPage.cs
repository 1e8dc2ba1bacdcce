using System.Windows;

namespace Welnovel.Panel.UI.Pages
{
    /// <summary>
    /// Contains information about MasterPage.
    /// </summary>
    public interface IPanelPage
    {
        /// <summary>
        /// Contains control that contained in MasterPage.
        /// </summary>
        FrameworkElement ExternalControl { get; }

        /// <summary>
        /// Gets a value indicating current HelpKey.
        /// </summary>
        string CurrentHelpKey { get; }

        /// <summary>
        /// Resets to initial state.
        /// </summary>
        void Reset();
    }
}
