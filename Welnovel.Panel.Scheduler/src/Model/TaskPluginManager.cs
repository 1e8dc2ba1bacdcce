/*
 * Provides a single shared manager for SchedulerTask plugins on top of the generic PluginManager.
 * It searches an empty subfolder path, accepts only files whose names contain "Welnovel", and
 * sends errors and debug messages to EventsLogger.
 */
using System;
using Welnovel.Panel.Plugin.Common;
using Welnovel.Converter.Logger;

namespace Welnovel.Panel.Scheduler.Model
{
	/// <summary>
	/// Менеджер плагинов задач.
	/// </summary>
	public class TaskPluginManager : PluginManager<SchedulerTask>
	{
		/// <summary>
		/// Created eagerly. With the private constructor, this is the only instance.
		/// </summary>
		private static readonly TaskPluginManager _instance = new TaskPluginManager();

		public static TaskPluginManager Instance
		{
			get { return _instance; }
		}

		private TaskPluginManager()
		{
		}

		protected override string SubFolder
		{
			// An empty subfolder path.
			get { return ""; }
		}

		protected override bool FileFilter(string fileName)
		{
			// Only files whose name contains "Welnovel", ignoring case, are considered; null names
			// are rejected.
			return fileName != null && fileName.IndexOf("Welnovel", StringComparison.InvariantCultureIgnoreCase) >= 0;
		}

		protected override void OnError(Exception e, string message)
		{
			Welnovel.Converter.Logger.EventsLogger.Error(this, e, message);
		}

		protected override void OnDebug(string message)
		{
			Welnovel.Converter.Logger.EventsLogger.Debug(this, message);
		}
	}
}
