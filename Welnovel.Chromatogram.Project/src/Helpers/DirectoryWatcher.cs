/*
 * Keeps an observable list of file names in one directory that match a mask. The list is filled by
 * a scan at construction and then updated from FileSystemWatcher events. Those events arrive on
 * thread-pool threads, so each change is queued as a task that runs it on the dispatcher of the
 * constructing thread, under a lock on the list. Consumers see only the read-only Files wrapper.
 * On a watcher error the internal buffer is enlarged and the list is rebuilt from a fresh scan.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Threading;

namespace Welnovel.Chromatogram.Project.Helpers
{
    public class DirectoryWatcher : IDisposable
    {
        private readonly FileSystemWatcher _watcher;
        /// <summary>
        /// Captured at construction, so the watcher must be built on the thread that owns anything
        /// bound to Files.
        /// </summary>
        private readonly Dispatcher _dispatcher = Dispatcher.CurrentDispatcher;
        private readonly ObservableCollection<string> _internalFiles;
        public void Dispose()
        {
            _watcher.Dispose();
        }

        /// <summary>
        /// Starting a task keeps the blocking Dispatcher.Invoke off the watcher's callback thread.
        /// </summary>
        private void Invoke(Action action)
        {
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                // synchronously invoke access directly
                lock (_internalFiles)
                    _dispatcher.Invoke(action);
            });
        }
        /// <summary>
        /// The list is cleared first, so a missing directory leaves it empty. Names are stored
        /// without their path so they match e.Name from later events.
        /// </summary>
        private void ReloadFiles()
        {
            _internalFiles.Clear();
            if (!Directory.Exists(_watcher.Path))
                return;
            foreach (var file in Directory.EnumerateFiles(_watcher.Path, _watcher.Filter).Select(Path.GetFileName))
                _internalFiles.Add(file);
        }

        public ReadOnlyObservableCollection<string> Files { get; private set; }
        private void OnFileChanged(object sender, FileSystemEventArgs e)
        {
            if (e.ChangeType.HasFlag(WatcherChangeTypes.Created))
                Invoke(() => _internalFiles.Add(e.Name));
            // Assigning the same name back raises a replace notification, letting bound views
            // refresh on a write even though the name is unchanged.
            if (e.ChangeType.HasFlag(WatcherChangeTypes.Changed))
                Invoke(() =>
                {
                    var index = _internalFiles.IndexOf(e.Name);
                    if (index >= 0)
                        _internalFiles[index] = e.Name;
                });
            if (e.ChangeType.HasFlag(WatcherChangeTypes.Deleted))
                Invoke(() => _internalFiles.Remove(e.Name));
        }

        /// <summary>
        /// A rename whose old name is not in the list is ignored.
        /// </summary>
        private void OnFileRenamed(object sender, RenamedEventArgs e)
        {
            Invoke(() =>
            {
                var index = _internalFiles.IndexOf(e.OldName);
                if (index >= 0)
                    _internalFiles[index] = e.Name;
            });
        }
        public DirectoryWatcher(string path, string mask = "*.*")
        {
            _internalFiles = new ObservableCollection<string>();
            Files = new ReadOnlyObservableCollection<string>(_internalFiles);
            // Only name changes and writes raise events.
            _watcher = new FileSystemWatcher(path, mask){NotifyFilter = NotifyFilters.FileName | NotifyFilters.LastWrite};
            ReloadFiles();
            _watcher.Error += (sender, args) =>
            {
                // Doubles the buffer, for example 8192 to 16384 bytes, so that later bursts of
                // changes are less likely to overflow it.
                _watcher.InternalBufferSize *= 2;
                Invoke(ReloadFiles);
            };
            _watcher.Created += OnFileChanged;
            _watcher.Changed += OnFileChanged;
            _watcher.Deleted += OnFileChanged;
            _watcher.Renamed += OnFileRenamed;
            _watcher.EnableRaisingEvents = true;
        }
    }
}
