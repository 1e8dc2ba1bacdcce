/*
 * Carries one log entry, either an exception or a text message. Type holds one of the string
 * constants declared here, or a caller-supplied string.
 */
using System;

namespace Welnovel.Analytic31.CommonClasses
{
    public class LogEventArgs
    {
        public const string Error = "Error";
        public const string Info = "Info";
        public const string InfoCollapsed = "Info*";
        public const string Debug = "Debug";
        public const string Command = "Command";
        public const string Panel = "Panel";
        public const string Writer = "Writer";
        public const string PanelStage = "Panel Stage";
        public const string PanelRecord = "Panel Record";
        public const string PanelWarning = "Panel Warning";
        public const string PanelError = "Panel Error";
        /// <summary>
        /// This is the only property that can be changed after construction.
        /// </summary>
        public string CollapsedGroup { get; set; }

        public Exception Exception { get; private set; }

        public string Text { get; private set; }

        public string Type { get; private set; }

        public bool IsProcessing { get; private set; }

        /// <summary>
        /// Exception entries always get the Error type and leave Text null.
        /// </summary>
        public LogEventArgs(Exception ex, bool isProcessing)
        {
            Exception = ex;
            IsProcessing = isProcessing;
            Type = Error;
        }

		public LogEventArgs(string text, string type = null)
		{
			Text = text;
			// A null or empty type falls back to Info, so every text entry gets a type.
			Type = string.IsNullOrEmpty(type) ? Info : type;
		}
    }
}
