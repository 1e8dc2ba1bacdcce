/*
 * Handler signature for a start notification carrying only the sender.
 */
namespace Welnovel.Analytic31.CommonClasses
{
    public delegate void StartAction(object sender);
}
