/*
 * Caches, per method file path, the calibration level names and an analytic built from that file's
 * chromatogram package, and reloads an entry when its file changes on disk. Each item watches its
 * own file and raises Changed about one second after the last change event. The singleton cache
 * handles Changed by storing a freshly loaded item under the same path; its indexer setter
 * disposes the old item and raises a property-changed notification.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using Welnovel.Chromatogram.Model;
using Welnovel.Panel.Analysing.Helpers;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Scheduler.UI.Helpers;

namespace Welnovel.Panel.Scheduler.UI.UserControls
{
    class CalibrationLevelsCacheItem : IDisposable
    {
        private readonly FileSystemWatcher _watcher;
        private readonly Timer _changeTimer;

        public CalibrationLevelsCacheItem(string methodPath)
        {
            MethodPath = methodPath;
            // A missing file gives an item with only MethodPath set: nothing is loaded and no
            // watcher or timer is created, so Names and Analytic stay null.
            if (!File.Exists(methodPath))
            {
                return;
            }
            Load();
            // The watcher covers the file's directory, and the Filter below narrows its events to
            // this one file name.
            _watcher = new FileSystemWatcher(Path.GetDirectoryName(methodPath)??"");
            _watcher.EnableRaisingEvents = true;
            _watcher.Filter = Path.GetFileName(methodPath);
            _watcher.Changed += FileChanged;
            // Created without a due time, the timer stays idle until FileChanged arms it; its
            // callback runs on a thread-pool thread, so Changed is raised off the UI thread.
            _changeTimer = new Timer(d => RaiseChanged(this));
        }

        private const int Ms = 1000;
        void FileChanged(object sender, FileSystemEventArgs e)
        {
            // Each change event re-arms a one-shot timer (period 0), so a burst of writes within a
            // second yields a single Changed about one second after the last event.
            _changeTimer.Change(Ms, 0);
        }

        private void Load()
        {
            // If no package can be got from the file, a new default package is used instead.
            ChromatogramPackage package = MethodHelper.GetPackage(MethodPath) ?? new ChromatogramPackage();
            Analytic = new DemoAnalytic {ChromatogramPackage = package};
            Names = package.Chromatogram.GraduationNames;
        }

        public string MethodPath { get; private set; }

        public string[] Names { get; private set; }

        public DemoAnalytic Analytic { get; private set; }

        public void Dispose()
        {
            _watcher.Dispose();
            _changeTimer.Dispose();
        }

        public event Action<CalibrationLevelsCacheItem> Changed;

        protected virtual void RaiseChanged(CalibrationLevelsCacheItem obj)
        {
            Action<CalibrationLevelsCacheItem> handler = Changed;
            if (handler != null) handler(obj);
        }
    }

    class CalibrationLevelsCache : NotifyPropertyChanged
    {
        public static CalibrationLevelsCache Instance { get; } = new CalibrationLevelsCache();

        private readonly ConcurrentDictionary<string, CalibrationLevelsCacheItem> _items = new ConcurrentDictionary<string, CalibrationLevelsCacheItem>();

        private CalibrationLevelsCache()
        {
        }

        /// <summary>
        /// The getter creates and stores an item on the first lookup of a path; the setter
        /// unsubscribes and disposes any item it replaces, subscribes to the new one and raises a
        /// property-changed notification.
        /// </summary>
        public CalibrationLevelsCacheItem this[string key]
        {
            get
            {
                CalibrationLevelsCacheItem value;
                if (!_items.TryGetValue(key, out value))
                {
                    this[key] = value = new CalibrationLevelsCacheItem(key);
                }
                return value;
            }
            set
            {
                CalibrationLevelsCacheItem oldValue;
                if (_items.TryGetValue(key, out oldValue))
                {
                    oldValue.Changed -= ItemChanged;
                    oldValue.Dispose();
                }
                _items[key] = value;
                value.Changed += ItemChanged;
                RaisePropertyChanged();
            }
        }

        void ItemChanged(CalibrationLevelsCacheItem item)
        {
            // Storing a new item for the same path makes the setter dispose this one, and the new
            // item reads the file afresh.
            this[item.MethodPath] = new CalibrationLevelsCacheItem(item.MethodPath);
        }

    }
}
