/*
 * Describes a log file whose name starts with a timestamp, optionally followed by a space and a
 * suffix. It converts between that name text and its date and suffix parts.
 */
using System;
using System.Globalization;
using System.IO;

namespace Welnovel.Logger {
	public class LogFileName {
		const string DateTimePattern = "yyyy-MM-dd HH-mm-ss";

		internal static string Convert(DateTime datetime, string suffix) {
			string source = datetime.ToString(DateTimePattern);
			if(!string.IsNullOrWhiteSpace(suffix))
				source += " " + suffix;
			return source;
		}

		internal static bool Convert(string text, out DateTime datetime, out string suffix) {
			// The suffix starts one character past the timestamp, skipping the separating space.
			// Text exactly as long as the pattern gives a null suffix.
			suffix = text.Length > DateTimePattern.Length ? text.Substring(DateTimePattern.Length + 1) : null;
			return System.DateTime.TryParseExact(text.Substring(0, DateTimePattern.Length), DateTimePattern, CultureInfo.InvariantCulture, DateTimeStyles.None, out datetime);
		}

		/// <summary>
		/// File-system wildcard mask that matches names beginning with the timestamp's shape.
		/// </summary>
		internal const string SearchPattern = "????-??-?? ??-??-??*";
		internal const string Extension = ".log";

		public DateTime DateTime { get; private set; }
		public string Suffix { get; private set; }
		public bool IsCompressed { get; private set; }
		public string Source { get; private set; }
		public string Path { get; private set; }

		internal LogFileName(DateTime dateTime, string suffix, bool isCompressed, string source, string path) {
			DateTime = dateTime;
			Suffix = suffix;
			IsCompressed = isCompressed;
			Source = source;
			Path = path;
		}
	}
}
