/*
 * Groups the panel notifications for disconnection, record start and finish, panel commands and
 * method transfer packages.
 */
namespace Welnovel.Analytic31.CommonClasses.Connection
{
    public interface IConnectionEvents
    {
        event PanelEvent Disconnected;
        event PanelEvent StartRecord;
        event PanelEvent FinishRecord;
        event PanelCommandEvent OnPanelCommand;
        event PanelModeEvent OnMethodTransfered;
    }
}
