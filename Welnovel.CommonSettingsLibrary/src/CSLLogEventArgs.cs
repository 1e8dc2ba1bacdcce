/*
 * Carries one log entry: either an exception, typed Error, or a text message typed with one of the
 * string constants here. A null or empty type becomes Info.
 */
using System;

namespace Welnovel.CommonSettingsLibrary
{
    public delegate void CSLLogEvent(object sender, CSLLogEventArgs args);

    public class CSLLogEventArgs
    {
        public const string Error = "Error";
        public const string Info = "Info";
        public const string Panel = "Panel";
        public const string PanelStage = "Panel Stage";
        public const string PanelRecord = "Panel Record";
        public const string PanelWarning = "Panel Warning";
        public const string PanelError = "Panel Error";
        public Exception Exception { get; private set; }
        public string Text { get; private set; }
        public string Type { get; private set; }

        /// <summary>
        /// Text stays null for exception entries, and Exception stays null for text ones.
        /// </summary>
        public CSLLogEventArgs(Exception ex)
        {
            Exception = ex;
            Type = Error;
        }

        public CSLLogEventArgs(string text, string type = null)
        {
            Text = text;
            Type = string.IsNullOrEmpty(type) ? Info : type;
        }
    }
}
