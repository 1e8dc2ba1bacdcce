/*
 * Handler signature for marker notifications, passing the sender and MarkerEventArgs.
 */
namespace Welnovel.Analytic31.CommonClasses
{
    public delegate void MarkerEvent(object sender, MarkerEventArgs args);
}
