using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Welnovel.Analytic31.CommonClasses
{
    /// <summary>
    /// Strings in this class are log types and formats, and are marked as not for translation.
    /// </summary>
    [Localizable(false)]
    public static class StaticLog
    {
        /// <summary>
        /// The maximum logs count in the buffer.
        /// </summary>
        public const int BufferCapacity = 1000;

        /// <summary>
        /// OnLog event.
        /// </summary>
        [field: NonSerialized]
        public static event LogEvent OnLog;

        /// <summary>
        /// OnOutOfMemory event.
        /// </summary>
        [field: NonSerialized]
        public static event LogEvent OnOutOfMemory;

        #region AddToBuffer(BufferedLog log)

        /// <summary>
        /// Private field for Logs buffer.
        /// </summary>
        static readonly List<BufferedLog> Logs = new List<BufferedLog>();

        /// <summary>
        /// Buffered log class
        /// </summary>
        internal class BufferedLog
        {
            /// <summary>
            /// Log object sender.
            /// </summary>
            public object Sender { get; private set; }

            /// <summary>
            /// Log event arguments object.
            /// </summary>
            public LogEventArgs Args { get; private set; }

            public BufferedLog(object sender, LogEventArgs args)
            {
                Sender = sender;
                Args = args;
            }

        }

        /// <summary>
        /// Adds the specified log to the buffer.
        /// </summary>
        static void AddToBuffer(BufferedLog log)
        {
            // When the buffer is full, newer entries are dropped, so the first 1000 logged before
            // any subscriber arrives are the ones kept.
            if (Logs.Count < BufferCapacity)
                Logs.Add(log);
        }

        #endregion

        #region ClearBuffer()
        /// <summary>
        /// Tries to send and clear buffer.
        /// </summary>
        public static void ClearBuffer()
        {
            // With no OnLog subscriber, the buffered entries are discarded. With one,
            // TrySendBuffer delivers them and empties the buffer itself.
            if (Logs.Any() && !TrySendBuffer()) Logs.Clear();
        }

        /// <summary>
        /// Tries to send buffer content to OnLog event subscribers.
        /// </summary>
        static bool TrySendBuffer()
        {
            // The handler is copied to a local so that an unsubscribe between the null check and
            // the calls cannot leave a null delegate to invoke.
            LogEvent handler = OnLog;
            if (handler == null) return false;

            // Entries are sent in the order they were buffered, with their original senders.
            foreach (var log in Logs)
                handler(log.Sender, log.Args);

            // The buffer is cleared only after every entry is sent. If a handler throws, all
            // entries stay buffered and may be delivered again on the next send.
            Logs.Clear();
            return true;
        }
        #endregion

        #region LogObject(object sender, LogEventArgs args)
        /// <summary>
        /// Logs object.
        /// </summary>
        /// <param name="sender">Logging object sender.</param>
        /// <param name="args">Log parameters.</param>
        public static void LogObject(object sender, LogEventArgs args)
        {
            // Raises OnLog event.
            LogEvent handler = OnLog;
            // This local copy of the handler serves the null check and both sends below.
            if (handler != null)
            {
                // Buffered entries go out before the current one, so subscribers see logs in the
                // order they were made.
                if (Logs.Any()) TrySendBuffer();
                handler(sender, args);
            }
            else // or adds log in buffer
                AddToBuffer(new BufferedLog(sender, args));
        } 
        #endregion

        #region LogObject(object sender, Exception ex, bool isProcessing = false)
        /// <summary>
        /// Logs the specified exception.
        /// </summary>
        public static void Log(this Exception ex, bool isProcessing = false)
        {
            // Processes exception
            ProcessException(ex);

            // Logs exceptions
            LogObject(null, new LogEventArgs(ex, isProcessing));
        }

        /// <summary>
        /// Logs the specified exceprion.
        /// </summary>
        /// <param name="sender">Logging object sender.</param>
        /// <param name="ex">Ocured exception.</param>
        /// <param name="isProcessing">Is exception processing?</param>
        public static void LogObject(object sender, Exception ex, bool isProcessing = false)
        {
            LogObject(sender, new LogEventArgs(ex, isProcessing));
        } 
        #endregion

        #region LogObject, LogCollapsed, Log
        /// <summary>
        /// Logs the specified message.
        /// </summary>
        public static void LogObject(object sender, string type, string message, params object[] args)
        {
            // The message is passed to string.Format as is, so a null message throws here. The Log
            // overload below substitutes an empty string instead.
            LogObject(sender, new LogEventArgs(string.Format(message, args), type));
        }

        /// <summary>
        /// Logs collapsed message.
        /// </summary>
        public static void LogCollapsed(object sender, string collapsedGroup, string type, string message, params object[] args)
        {
            LogObject(sender, new LogEventArgs(string.Format(message, args), type) { CollapsedGroup = collapsedGroup });
        }

        #endregion

        #region Log(string type, string message, params object[] args)
        /// <summary>
        /// Logs the specified message.
        /// </summary>
        public static void Log(string type, string message, params object[] args)
        {
            // A null message becomes an empty string before formatting.
            LogObject(null, new LogEventArgs(string.Format(message ?? string.Empty, args), type));
        }
        #endregion

        #region LogDebug, LogInfo, LogError, LogWriter, LogWriterError, LogCommand
        /// <summary>
        /// Logs the specified debug message.
        /// </summary>
        public static void LogDebug(string message, params object[] args)
        {

        }

        /// <summary>
        /// Logs the specified info messsage.
        /// </summary>
        public static void LogInfo(string messsage, params object[] args)
        {
            Log("Info", messsage, args);
        }

        /// <summary>
        /// Logs the specified error message.
        /// </summary>
        public static void LogError(string message, params object[] args)
        {
            Log("Error", message, args);
        }

        /// <summary>
        /// Logs writer message.
        /// </summary>
        public static void LogWriter(string message, params object[] args)
        {
            Log("Writer", message, args);
        }

        /// <summary>
        /// Logs writer error message.
        /// </summary>
        public static void LogWriterError(string message, params object[] args)
        {
            // This gives the combined type "Error|Writer".
            Log("Error" + "|" + "Writer", message, args);
        }

        /// <summary>
        /// Logs the command message.
        /// </summary>
        public static void LogCommand(string message, params object[] args)
        {
            Log("Command", message, args);
        }
        #endregion

        #region ProcessException(Exception exception)
        /// <summary>
        /// Processes exception.
        /// </summary>
        /// <param name="exception">Processing exception.</param>
        public static void ProcessException(Exception exception)
        {
            // Only OutOfMemoryException raises the alert, and it is raised before the exception is
            // logged. Subscribers receive a null sender and null arguments.
            if (exception is OutOfMemoryException)
            {
                LogEvent handler = OnOutOfMemory;
                if (handler != null)
                    handler(null, null);
            }
        } 
        #endregion
    }
}
