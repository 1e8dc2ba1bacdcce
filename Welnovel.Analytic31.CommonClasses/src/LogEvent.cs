/*
 * Handler signature for log messages, passing the sender and LogEventArgs.
 */
namespace Welnovel.Analytic31.CommonClasses
{
    public delegate void LogEvent(object sender, LogEventArgs args);
}
