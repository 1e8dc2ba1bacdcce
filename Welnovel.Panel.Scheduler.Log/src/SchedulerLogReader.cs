/*
 * Lists the subfolders of the log folder given by PathHelper, creating that folder if needed, and
 * makes one SchedulerLogPlace per subfolder in LogPlaces. A watcher handler adds a place when a
 * folder is created and removes matching places when one is deleted. Additions and removals run
 * through the captured SynchronizationContext, as in SchedulerLogPlace.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using Welnovel.Panel.Scheduler.Log.Helpers;

namespace Welnovel.Panel.Scheduler.Log
{
	public class SchedulerLogReader : NotifyPropertyChanged, IDisposable
	{
		private readonly FileSystemWatcher _watcher;
		private readonly SynchronizationContext _syncContext;
		private readonly ObservableCollection<SchedulerLogPlace> _logPlaces = new ObservableCollection<SchedulerLogPlace>();
		private readonly ObservableCollection<SchedulerLog> _logs = new ObservableCollection<SchedulerLog>();

		public SchedulerLogReader()
		{
			_syncContext = SynchronizationContext.Current ?? new SynchronizationContext();

			var logFolder = PathHelper.GetLogFolder();

			// Creating the folder up front keeps GetDirectories from throwing on first run.
			if (!Directory.Exists(logFolder))
				Directory.CreateDirectory(logFolder);

			foreach (var dir in Directory.GetDirectories(logFolder))
			{
				var tmpdir = dir;
				_syncContext.Send(state => LogPlaces.Add(new SchedulerLogPlace(tmpdir)), null);
			}
			_watcher = new FileSystemWatcher();
			_watcher.Created += Changed;
			_watcher.Deleted += Changed;
		}

		private void Changed(object sender, FileSystemEventArgs e)
		{
			switch (e.ChangeType)
			{
				case WatcherChangeTypes.Created:
					_syncContext.Send(state => LogPlaces.Add(new SchedulerLogPlace(e.FullPath)), null);
					break;
				case WatcherChangeTypes.Deleted:
					// Paths are matched here with an exact, case-sensitive comparison; ToArray
					// snapshots the matches before any are removed.
					foreach (var item in LogPlaces.Where(lp => string.Equals(lp.Path, e.FullPath)).ToArray())
					{
						var tmpPlace = item;
						_syncContext.Send(state => LogPlaces.Remove(tmpPlace), null);
					}
					break;
				case WatcherChangeTypes.Changed:
				case WatcherChangeTypes.Renamed:
				case WatcherChangeTypes.All:
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		public ObservableCollection<SchedulerLogPlace> LogPlaces
		{
			get { return _logPlaces; }
		}

		public ObservableCollection<SchedulerLog> Logs
		{
			get { return _logs; }
		}

		public void Dispose()
		{
			_watcher.Dispose();
		}
	}
}
