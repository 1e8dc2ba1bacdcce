/*
 * Defines the log level names and yields them in order from Error down to Log.
 */
using System.Collections.Generic;

namespace Welnovel.Logger {
	public static class LogLevel {
		public const string Error = "Error";
		public const string Warn = "Warn";
		public const string Info = "Info";
		public const string Debug = "Debug";
		public const string Log = "Log";

		public static IEnumerable<string> Items {
			get {
				yield return Error;
				yield return Warn;
				yield return Info;
				yield return Debug;
				yield return Log;
			}
		}
	}
}
