/*
 * Null-object ILog: the shared Null instance accepts error, warning and info calls and discards
 * both the text and the action.
 */
namespace Welnovel.Chromatogram.Model
{
    /// <summary>Журнал, пишущий в никуда</summary>
    public class Log : ILog
    {
        private static readonly ILog NullLog = new Log();

        private const string Separator = ": ";

        /// <summary>
        /// These are explicit implementations, so they can be reached only through ILog.
        /// </summary>
        void ILog.Error(string description, System.Action action) { }
        void ILog.Warn(string description, System.Action action) { }
        void ILog.Info(string description, System.Action action) { }

        /// <summary>Журнал, пишущий в никуда</summary>
        public static ILog Null { get { return NullLog; } }
    }
}
