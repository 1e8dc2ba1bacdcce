/*
 * Holds one log line as four text fields, plus the log file it came from, and checks whether any
 * of them contains a search value. The value can be plain text or a regular expression.
 */
using System;
using System.Text.RegularExpressions;

namespace Welnovel.Logger {
	public class LogEntry {
		internal const char FieldSeparator = '|';
		const string DateTimeFormat = "yyyy-MM-dd HH:mm:ss.fff";

		internal static string Convert(DateTime datetime) {
			return datetime.ToString(DateTimeFormat);
		}

		public string DateTime { get; private set; }
		public string Level { get; private set; }
		public string Thread { get; private set; }
		public string Text { get; private set; }
		public LogFileName FileName { get; internal set; }

		/// <summary>
		/// A null or empty input or pattern never matches. Plain search uses the current culture,
		/// so case folding follows that culture's rules.
		/// </summary>
		static bool Contains(string input, string pattern, bool ignoreCase, bool useRegex) {
			if(string.IsNullOrEmpty(input) || string.IsNullOrEmpty(pattern))
				return false;
			if(!useRegex)
				return input.IndexOf(pattern, ignoreCase ? StringComparison.CurrentCultureIgnoreCase : StringComparison.CurrentCulture) >= 0;
			return Regex.IsMatch(input, pattern, ignoreCase ? RegexOptions.IgnoreCase : RegexOptions.None);
		}

		public bool Contains(string value, bool ignoreCase, bool useRegex) {
			// The entry matches if any one field matches. The source file name is checked last,
			// and an entry with no FileName just skips that field.
			return Contains(DateTime, value, ignoreCase, useRegex) || Contains(Level, value, ignoreCase, useRegex) || Contains(Thread, value, ignoreCase, useRegex) || Contains(Text, value, ignoreCase, useRegex) || Contains(FileName != null ? FileName.Source : null, value, ignoreCase, useRegex);
		}

		internal LogEntry(string dateTime, string level, string thread, string text) {
			DateTime = dateTime;
			Level = level;
			Thread = thread;
			Text = text;
		}
	}
}
