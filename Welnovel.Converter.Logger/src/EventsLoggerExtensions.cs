using System;

namespace Welnovel.Converter.Logger
{
    /// <summary>
    /// Lets any object write to the events log as its owner: this.Info(...), this.Error(exception, ...).
    /// </summary>
    public static class EventsLoggerExtensions
    {
        public static void Info(this object owner, string message, params object[] parameters)
        {
            EventsLogger.Info(owner, message, parameters);
        }

        public static void Debug(this object owner, string message, params object[] parameters)
        {
            EventsLogger.Debug(owner, message, parameters);
        }

        public static void Error(this object owner, Exception exception, string message, params object[] parameters)
        {
            EventsLogger.Error(owner, exception, message, parameters);
        }
    }
}
