/*
 * Declares the routed UI commands that ConnectionPage handles, each with a display text and a name
 * and owned by this class. Because they are routed, a command raised by a control travels up the
 * element tree to a binding, and the page's handler for it works out its target from the raising
 * element.
 */
using System.Windows.Input;

namespace Welnovel.Panel.UI.Pages
{
    /// <summary>
    /// Commands handled by the connection page.
    /// </summary>
    public static class ConnectionPageCommands
    {
        /// <summary>
        /// ConnectionPage enables this only outside the Analytic stage and with fewer than nine
        /// sessions.
        /// </summary>
        public static readonly RoutedUICommand AddSession = new RoutedUICommand("Add session", "AddSession", typeof(ConnectionPageCommands));
        /// <summary>
        /// ConnectionPage removes the last session, and only when at least two exist.
        /// </summary>
        public static readonly RoutedUICommand DeleteSession = new RoutedUICommand("Delete session", "DeleteSession", typeof(ConnectionPageCommands));
        public static readonly RoutedUICommand ClearProject = new RoutedUICommand("Clear project", "ClearProject", typeof(ConnectionPageCommands));
        public static readonly RoutedUICommand ClearMethod = new RoutedUICommand("Clear method", "ClearMethod", typeof(ConnectionPageCommands));
        public static readonly RoutedUICommand CreateProject = new RoutedUICommand("Create project", "CreateProject", typeof(ConnectionPageCommands));
        public static readonly RoutedUICommand ApplyNewProject = new RoutedUICommand("Apply new project", "ApplyNewProject", typeof(ConnectionPageCommands));
        public static readonly RoutedUICommand ClearDiagnostics = new RoutedUICommand("Clear diagnostics", "ClearDiagnostics", typeof(ConnectionPageCommands));
        public static readonly RoutedUICommand ShowDiagnostics = new RoutedUICommand("Show diagnostics", "ShowDiagnostics", typeof(ConnectionPageCommands));
        public static readonly RoutedUICommand StartAnalytic = new RoutedUICommand("Start analytic", "StartAnalytic", typeof(ConnectionPageCommands));
        public static readonly RoutedUICommand StartDataCollection = new RoutedUICommand("Start data collection", "StartDataCollection", typeof(ConnectionPageCommands));
        public static readonly RoutedUICommand CreateShortCut = new RoutedUICommand("Create shortcut", "CreateShortCut", typeof(ConnectionPageCommands));
        public static readonly RoutedUICommand AddPeripheryDevice = new RoutedUICommand("Add periphery device", "AddPeripheryDevice", typeof(ConnectionPageCommands));
        /// <summary>
        /// ConnectionPage asks for confirmation before it removes the connection from the selected
        /// profile.
        /// </summary>
        public static readonly RoutedUICommand DeletePeriphery = new RoutedUICommand("Delete periphery device", "DeletePeriphery", typeof(ConnectionPageCommands));
    }
}
