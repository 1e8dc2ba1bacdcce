/*
 * Process-wide log hub: an entry is passed straight to OnLog subscribers or, while there are none,
 * kept in a buffer. Once a subscriber exists, the next entry logged first flushes the buffer, so
 * buffered entries arrive before it in their original order.
 */
using System.Collections.Generic;
using System.Linq;

namespace Welnovel.CommonSettingsLibrary
{
    public static class CSLStaticLog
    {
        internal class BufferedLog
        {
            public object Sender { get; private set; }
            public CSLLogEventArgs Args { get; private set; }

            public BufferedLog(object sender, CSLLogEventArgs args)
            {
                Sender = sender;
                Args = args;
            }
        }
        public const int BufferCapacity = 1000;
        public static event CSLLogEvent OnLog;
        private static readonly List<BufferedLog> Logs = new List<BufferedLog>();

        private static void AddToBuffer(BufferedLog log)
        {
            // Once 1000 entries are held, later ones are dropped, so the oldest are kept.
            if (Logs.Count < BufferCapacity) Logs.Add(log);
        }

        public static void ClearBuffer()
        {
            if (!Logs.Any()) return;
            // Delivers the buffer if someone is listening, otherwise discards it.
            if (!TrySendBuffer()) Logs.Clear();
        }

        private static bool TrySendBuffer()
        {
            var onLog = OnLog;
            if (onLog == null) return false;
            // If a handler throws here, Clear is skipped and the same entries are sent again on
            // the next flush.
            foreach (var log in Logs) onLog(log.Sender, log.Args);
            Logs.Clear();
            return true;
        }

        public static void LogObject(object sender, CSLLogEventArgs args)
        {
            var onLog = OnLog;
            if (onLog != null)
            {
                if (Logs.Any()) TrySendBuffer();
                onLog(sender, args);
            }
            else
            {
                AddToBuffer(new BufferedLog(sender, args));
            }
        }

        public static void Log(System.Exception ex)
        {
            LogObject(null, new CSLLogEventArgs(ex));
        }

        public static void LogObject(object sender, System.Exception ex)
        {
            LogObject(sender, new CSLLogEventArgs(ex));
        }

        public static void LogObject(object sender, string type, string message, params object[] args)
        {
            LogObject(sender, new CSLLogEventArgs(string.Format(message, args), type));
        }

        public static void Log(string type, string message, params object[] args)
        {
            // A null message is formatted as empty text.
            LogObject(null, new CSLLogEventArgs(string.Format(message ?? string.Empty, args), type));
        }
    }
}
