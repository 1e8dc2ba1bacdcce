/*
 * Handler signature for panel commands, receiving the sender and command arguments.
 */
namespace Welnovel.Analytic31.CommonClasses.Connection
{
    public delegate void PanelCommandEvent(object sender, PanelCommandArgs args);
}
