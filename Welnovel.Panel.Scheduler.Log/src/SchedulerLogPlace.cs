/*
 * Tracks one folder of .schlog files as a collection of SchedulerLog objects and keeps it in step
 * with the disk. Files present at construction are added, then a FileSystemWatcher reports
 * creation, deletion and change. Watcher events come in on worker threads, so every change to Logs
 * is passed through the SynchronizationContext captured in the constructor. Each log in the
 * collection has its LogPlace set to this place, and it is cleared on removal.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Threading;
using Welnovel.Panel.Scheduler.Log.Helpers;

namespace Welnovel.Panel.Scheduler.Log
{
	public class SchedulerLogPlace : NotifyPropertyChanged, IDisposable
	{
		private readonly FileSystemWatcher _watcher;
		private readonly SynchronizationContext _syncContext;
		private readonly ObservableCollection<SchedulerLog> _logs = new ObservableCollection<SchedulerLog>();

		public SchedulerLogPlace(string path)
		{
			_logs.CollectionChanged += LogsCollectionChanged;

			// Captured on the constructing thread, often the UI thread. Without one, a plain
			// SynchronizationContext is used, and its Send runs the callback at once on the
			// calling thread.
			_syncContext = SynchronizationContext.Current ?? new SynchronizationContext();
			_path = path;

			// For a missing folder nothing is listed and no watcher is made; _watcher then stays
			// null, which Dispose allows for.
			if (Directory.Exists(Path))
			{
				foreach (var fileName in Directory.EnumerateFiles(Path, "*.schlog"))
					AddLog(fileName);

				// The watcher filters on .schlog, so only changes to log files reach the
				// handlers.
				_watcher = new FileSystemWatcher(path, "*.schlog");
				_watcher.Changed += Changed;
				_watcher.Created += Changed;
				_watcher.Deleted += Changed;
				_watcher.EnableRaisingEvents = true;
			}
		}

		/// <summary>
		/// Keeps each log's back-reference to its place in step with membership in Logs.
		/// </summary>
		private void LogsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e.NewItems != null)
			{
				foreach (var item in e.NewItems.OfType<SchedulerLog>())
					item.LogPlace = this;
			}

			if (e.OldItems != null)
			{
				foreach (var item in e.OldItems.OfType<SchedulerLog>())
					item.LogPlace = null;
			}
		}

		/// <summary>
		/// Creation adds a log, deletion removes it and content change refreshes it; Renamed and
		/// All do nothing.
		/// </summary>
		private void Changed(object sender, FileSystemEventArgs e)
		{
			switch (e.ChangeType)
			{
				case WatcherChangeTypes.Created:
					AddLog(e.FullPath);
					break;
				case WatcherChangeTypes.Deleted:
					RemoveLog(e.FullPath);
					break;
				case WatcherChangeTypes.Changed:
					ChangeLog(e.FullPath);
					break;
				case WatcherChangeTypes.Renamed:
				case WatcherChangeTypes.All:
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		private void AddLog(string path)
		{
			_syncContext.Send(state => Logs.Add(new SchedulerLog(path)), null);
		}

		private void RemoveLog(string path)
		{
			_syncContext.Send(state =>
			                  	{
			                  		// Paths are compared ignoring case; ToArray takes a snapshot
			                  		// so removing items does not break the enumeration.
			                  		foreach (var item in Logs.Where(l => string.Equals(l.Path, path, StringComparison.InvariantCultureIgnoreCase)).ToArray())
			                  			Logs.Remove(item);
			                  	}, null);
		}

		/// <summary>
		/// Reads the file into a new SchedulerLog and copies its plan into the existing entry, so
		/// the object already in Logs, and anything bound to it, stays the same. A changed file not
		/// yet in Logs is added instead.
		/// </summary>
		private void ChangeLog(string path)
		{
			_syncContext.Send(state =>
			                  	{
			                  		var temp = new SchedulerLog(path);
			                  		var source = Logs.FirstOrDefault(l => string.Equals(l.Path, path, StringComparison.InvariantCultureIgnoreCase));
			                  		if (source != null)
			                  			temp.CopyTo(source);
			                  		else
			                  			Logs.Add(temp);
			                  	}, null);
		}


		private readonly string _path;

		public string Path
		{
			get { return _path; }
		}

		public string Name
		{
			get { return !string.IsNullOrEmpty(Path) ? System.IO.Path.GetFileNameWithoutExtension(Path) : null; }
		}

		public ObservableCollection<SchedulerLog> Logs
		{
			get { return _logs; }
		}


		public void Dispose()
		{
			if (_watcher != null)
				_watcher.Dispose();
		}
	}
}
