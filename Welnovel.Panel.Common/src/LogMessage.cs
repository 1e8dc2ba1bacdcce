/*
 * Holds one journal entry built by PanelLog: the formatted text, its format string and arguments,
 * a severity, an optional action, and the local creation time.
 */
using System;
using System.ComponentModel;

namespace Welnovel.Panel.Common
{
    public class LogMessage
    {
        internal LogMessage()
        {
            Time = DateTime.Now;
        }

        public string Message { get; internal set; }

        [Browsable(false)]
        public Action MessageAction { get; internal set; }

        public LogMessageType MessageType { get; internal set; }

        public DateTime Time { get; private set; }

        public object[] Parameters { get; set; }

        public string MessagePrototype { get; set; }
    }
}
