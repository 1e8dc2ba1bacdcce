/*
 * Mirrors the names of files in one directory that match a filter as an observable list, kept
 * current from FileSystemWatcher events. The list is built lazily on first access, either from a
 * supplied cached name list or by scanning the directory. Watcher callbacks arrive on worker
 * threads and are posted to ProjectManager.Dispatcher with BeginInvoke, or run inline when there
 * is none. Every edit locks the collection. SingleSampleObservableCollection refuses names already
 * present or not found on disk, and SingleObservableCollection refuses every insert.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Welnovel.Chromatogram.Project.Helpers;
using System.Linq;
using System.Collections.ObjectModel;
using System.Threading;

namespace Welnovel.Chromatogram.Project
{
    public class DirectoryWatcherEx : NotifyPropertyChanged, IDisposable
    {
        private SingleSampleObservableCollection _internalFiles;
        private IEnumerable<string> _cacheFileList;

        void IDisposable.Dispose()
        {
            _watcher.Dispose();
        }

        /// <summary>
        /// BeginInvoke returns before the action runs, so the list changes after the watcher
        /// handler has returned.
        /// </summary>
        private void Invoke(Action action)
        {
            var d = ProjectManager.Dispatcher;
            if (d == null)
                action();
            else
                d.BeginInvoke(action);
        }

        private FileSystemWatcher _watcher = new FileSystemWatcher();
        public DirectoryWatcherEx(string path, string filter)
        {
            Init(null, path, filter);
        }
        public DirectoryWatcherEx(IEnumerable<string> cacheFileList, string path, string filter)
        {
            Init(cacheFileList, path, filter);
        }
        private void Init(IEnumerable<string> cacheFileList, string path, string filter)
        {
            Filter = filter;
            Path = path;
            _cacheFileList = cacheFileList;
            _watcher = new FileSystemWatcher
                {
                    NotifyFilter = (NotifyFilters.FileName | NotifyFilters.Attributes),
                    Filter = Filter,
                    Path = Path,
                };
            // On a watcher error such as a buffer overflow, events may have been lost. The handler
            // doubles the buffer (the default 8192 bytes becomes 16384) and rescans, and
            // UpdateFiles re-enables events.
            _watcher.Error += (sender, args) =>
                {
                    _watcher.EnableRaisingEvents = false;
                    _watcher.InternalBufferSize *= 2;
                    Invoke(UpdateFiles);
                };
            // Removing each handler before adding it keeps it attached only once.
            _watcher.Created -= OnFileChanged;
            _watcher.Created += OnFileChanged;
            _watcher.Changed -= OnFileChanged;
            _watcher.Changed += OnFileChanged;
            _watcher.Deleted -= OnFileChanged;
            _watcher.Deleted += OnFileChanged;
            _watcher.Renamed -= OnFileRenamed;
            _watcher.Renamed += OnFileRenamed;
            _watcher.EnableRaisingEvents = true;
        }
        public string Filter { get; private set; }
        public string Path { get; private set; }

        public SingleSampleObservableCollection InternalFiles
        {
            get
            {
                if (_internalFiles != null)
                    return _internalFiles;
                // The cached list is de-duplicated with Distinct. Items passed to the base
                // constructor skip InsertItem, so cached names are not checked against the disk.
                _internalFiles = _cacheFileList == null ? new SingleSampleObservableCollection(GetFiles(Path, Filter), Path) : new SingleSampleObservableCollection(_cacheFileList.Distinct(), Path);
                return _internalFiles;
            }
        }

        public IList<string> Files
        {
            get { return InternalFiles; }
        }

        public void UpdateFiles()
        {
            // Events are paused during the rescan so handlers do not interleave with the rebuild.
            _watcher.EnableRaisingEvents = false;
            if (string.IsNullOrEmpty(Path) || string.IsNullOrEmpty(Filter)) return;
            // Reading InternalFiles first ensures _internalFiles exists for the loop. Each Add
            // still passes through InsertItem, so files removed since the enumeration are skipped.
            lock (InternalFiles)
            {
                InternalFiles.Clear();
                foreach (var file in GetFiles(Path, Filter))
                    _internalFiles.Add(file);
            }
            _watcher.EnableRaisingEvents = true;
        }

        private IEnumerable<string> GetFiles(string path, string filter)
        {
            // Returns bare file names from the top level only; a missing directory gives an empty
            // sequence.
            return !Directory.Exists(path) ? Enumerable.Empty<string>() : Directory.EnumerateFiles(path, filter, SearchOption.TopDirectoryOnly).Select(System.IO.Path.GetFileName);
        }

        private void OnFileChanged(object sender, FileSystemEventArgs e)
        {
            try
            {
                // Directory events are ignored. A deleted path no longer exists, so deletes pass
                // this check; an error reading the path drops the event.
                if (Directory.Exists(e.FullPath))
                    return;
            }
            catch (Exception)
            {
                return;
            }
            // Each flag is checked separately, so one event can trigger several updates.
            if (e.ChangeType.HasFlag(WatcherChangeTypes.Created))
            {
                Invoke(() =>
                    {
                        lock (InternalFiles)
                            TryDo(() => InternalFiles.Add(System.IO.Path.GetFileName(e.FullPath)));
                    });
            }
            if (e.ChangeType.HasFlag(WatcherChangeTypes.Changed))
            {
                Invoke(() =>
                    {
                        lock (InternalFiles)
                        {
                            var fName = System.IO.Path.GetFileName(e.FullPath);
                            var index = InternalFiles.IndexOf(fName);
                            if (index < 0) return;
                            // Assigning the same name raises a Replace notification so bound views
                            // refresh; names not in the list are ignored.
                            TryDo(() => InternalFiles[index] = fName);
                        }
                    });
            }
            if (e.ChangeType.HasFlag(WatcherChangeTypes.Deleted))
            {
                Invoke(() =>
                    {
                        lock (InternalFiles)
                            TryDo(() => InternalFiles.Remove(System.IO.Path.GetFileName(e.FullPath)));
                    });
            }
        }

        /// <summary>
        /// Tries the action up to 10 times, sleeping 10 ms after each failure (about 100 ms at
        /// most), then gives up silently.
        /// </summary>
        private void TryDo(Action action)
        {
            for (var t = 0; t < 10; t++)
            {
                try
                {
                    action();
                    break;
                }
                catch (Exception)
                {
                    Thread.Sleep(10);
                    continue;
                }
            }
        }


        private void OnFileRenamed(object sender, RenamedEventArgs e)
        {
            try
            {
                if (Directory.Exists(e.FullPath))
                    return;
            }
            catch (Exception)
            {
                return;
            }
            Invoke(() =>
                {
                    lock (InternalFiles)
                    {
                        var fNameOld = System.IO.Path.GetFileName(e.OldFullPath);
                        var fNameNew = System.IO.Path.GetFileName(e.FullPath);
                        // Replacing in place keeps the item's position. The indexer skips
                        // InsertItem, so this path has no existence or duplicate check. A name not
                        // yet listed is added instead.
                        var index = InternalFiles.IndexOf(fNameOld);
                        if (index >= 0)
                            InternalFiles[index] = fNameNew;
                        else
                            InternalFiles.Add(fNameNew);
                    }
                });
        }
    }

    /// <summary>
    /// Only InsertItem is overridden, so Add and Insert check the disk and duplicates under a lock
    /// on the collection, while the indexer setter does not.
    /// </summary>
    public class SingleSampleObservableCollection : ObservableCollection<string>
    {
        private readonly string _path;

        public SingleSampleObservableCollection(string path)
        {
            _path = path;
        }

        public SingleSampleObservableCollection(IEnumerable<string> items, string path)
            : base(items)
        {
            _path = path;
        }

        protected override void InsertItem(int index, string item)
        {
            lock (this)
            {
                // Names are resolved against the directory given at construction; a file gone from
                // disk is not added.
                if (!File.Exists(Path.Combine(_path, item)))
                    return;
                if (this.Contains(item))
                    return;
                base.InsertItem(index, item);
            }
        }
    }

    public class SingleObservableCollection : ObservableCollection<string>
    {
        public SingleObservableCollection(IEnumerable<string> items)
            : base(items)
        {
        }

        /// <summary>
        /// An empty override discards every Add and Insert, so the contents stay as the constructor
        /// gave them; removal and replacement still work.
        /// </summary>
        protected override void InsertItem(int index, string item)
        {
        }
    }




}
