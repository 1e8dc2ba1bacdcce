/*
 * Builds log paths under the common application data folder, in Welnovel, Logs and assembly-name
 * subfolders, and picks file names from the current local time.
 */
using System;
using System.IO;
using System.Reflection;

namespace Welnovel.Panel.Scheduler.Log.Helpers
{
	internal static class PathHelper
	{
		private static string _logFolder;

		internal const string LogFileExtension = ".schlog";
		private const string FileDateFormat = "yyyy-MM-dd HH-mm-ss";
		private const string Welnovel = "Welnovel";
		private const string LogFolderName = "Logs";

		public static string GetLogFolder()
		{
			// The folder is computed once and reused by later calls.
			if (!string.IsNullOrEmpty(_logFolder))
				return _logFolder;

			var assemblyName = Assembly.GetAssembly(typeof(SchedulerLogWriter)).GetName().Name;

			_logFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
				Welnovel, LogFolderName, assemblyName);

			return _logFolder;
		}

		public static string GetNewLogFileName(string subFolderName)
		{
			var now = DateTime.Now;
			var result = DesignFileName(subFolderName, now);

			// Names have one-second resolution. If a file with that stamp exists, the time moves
			// forward one second at a time until the name is free.
			while (File.Exists(result))
				result = DesignFileName(subFolderName, now = now.AddSeconds(1));

			return result;
		}

		private static string DesignFileName(string folder, DateTime dateTime)
		{
			return Path.Combine(GetLogFolder(), folder, dateTime.ToString(FileDateFormat) + LogFileExtension);
		}
	}
}
