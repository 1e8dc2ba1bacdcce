using System;
using System.IO;
using System.Threading;

namespace Welnovel.Panel.Scheduler.Log.Helpers
{
	public static class SchedulerLogCleaner
	{
		/// <summary>
		/// Remove log old log files in new thread
		/// </summary>
		/// <param name="name">Log folder name</param>
		/// <param name="days">Gets files older than a number of days</param>
		public static void Clean(string name, int days)
		{
			// Runs on a pool thread; Clean returns at once and failures never reach the caller.
			ThreadPool.QueueUserWorkItem(state => CleanProc(name, days));
		}

		private static void CleanProc(string name, int days)
		{
			var folder = Path.Combine(PathHelper.GetLogFolder(), name);

			if (!Directory.Exists(folder))
				return;

			foreach (var file in Directory.GetFiles(folder))
				if ((DateTime.Now - File.GetCreationTime(file)).TotalDays >= days)
					try
					{
						File.Delete(file);
					}
					catch
					{
					}
		}
	}
}
