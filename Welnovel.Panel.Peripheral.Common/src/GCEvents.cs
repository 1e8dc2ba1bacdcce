/*
 * Analysis events, start and stop, that the host reports to devices through InformEvent.
 */
namespace Welnovel.Panel.Peripheral.Common
{
    public enum GCEvents
    {
        StartAnalysis,
        StopAnalysis
    }
}
