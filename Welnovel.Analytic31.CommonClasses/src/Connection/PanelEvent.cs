/*
 * Handler signature for panel notifications that carry only the sender.
 */
namespace Welnovel.Analytic31.CommonClasses.Connection
{
    public delegate void PanelEvent(object sender);
}
