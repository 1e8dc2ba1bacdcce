/*
 * Keeps two readers of the report file named in the settings, one reading values as double and one
 * as string. It rebuilds both when FilePath changes or when the file changes on disk. A directory
 * watcher detects changes, and only events for the exact report path trigger a reload. Assigning
 * SpecialCalcWrapper raises WrapperChanged, which the data provider turns into its DataChanged.
 */
using System.IO;
using Welnovel.AnalogTransmitter.DataProvider.Helpers;
using System;
using System.ComponentModel;

namespace Welnovel.AnalogTransmitter.DataProvider.SpecialCalc
{
    public class SpecialCalcManager : NotifyPropertyChanged
    {
        readonly SpecialCalcDataProviderSettings _settings;

        FileSystemWatcher _watcher;

        public SpecialCalcManager(SpecialCalcDataProviderSettings settings)
        {
            _settings = settings;
            // Only FilePath changes matter here; the handler ignores every other settings
            // property.
            settings.PropertyChanged += SettingsChanged;
            ReSubscribe();
        }

        void SettingsChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != SpecialCalcDataProviderSettings.FilePathPropertyName)
                return;
            ReSubscribe();
            // This explicit raise also fires when the new path is empty and ReSubscribe returns
            // early. In the normal case, listeners get WrapperChanged twice, once from the
            // property setter and once here.
            RaiseWrapperChanged();
        }

        void ReSubscribe()
        {
            // With an empty path the previous watcher and readers stay in place unchanged.
            if (string.IsNullOrEmpty(_settings.FilePath))
                return;

            if (_watcher != null)
            {
                // The old watcher is stopped and unhooked first, so it no longer reloads for the
                // previous directory.
                _watcher.EnableRaisingEvents = false;
                _watcher.Changed -= ReportFileChanged;
            }

            var dir = Path.GetDirectoryName(Path.GetFullPath(_settings.FilePath)) ?? "";
            // FileSystemWatcher rejects a directory that does not exist, so the folder is created
            // first.
            if (!Directory.Exists(dir))
                Directory.CreateDirectory(dir);

            // The watcher covers the whole directory; ReportFileChanged filters by path.
            _watcher = new FileSystemWatcher(dir);
            _watcher.Changed += ReportFileChanged;
            _watcher.EnableRaisingEvents = true;

            // The readers load right away. A missing file still gives readers whose Report is
            // null.
            SpecialCalcWrapper = new SpecialCalcWrapper<double>(_settings.FilePath);
            SpecialCalcFiltersWrapper = new SpecialCalcWrapper<string>(_settings.FilePath);
        }

        void ReportFileChanged(object sender, FileSystemEventArgs e)
        {
            // The full paths are compared case-insensitively. Watcher events arrive on a
            // background thread, and the lock keeps concurrent change events from interleaving the
            // two reloads.
            if (string.Equals(e.FullPath, Path.GetFullPath(_settings.FilePath), StringComparison.CurrentCultureIgnoreCase))
            {
                lock (this)
                {
                    SpecialCalcWrapper = new SpecialCalcWrapper<double>(_settings.FilePath);
                    SpecialCalcFiltersWrapper = new SpecialCalcWrapper<string>(_settings.FilePath);
                }
            }
        }

        SpecialCalcWrapper<double> _specialCalcWrapper;
        public SpecialCalcWrapper<double> SpecialCalcWrapper
        {
            get { return _specialCalcWrapper; }
            // Every assignment raises WrapperChanged, including reloads triggered by the watcher,
            // which arrive on its thread.
            set
            {
                SetProperty(ref _specialCalcWrapper, value);
                RaiseWrapperChanged();
            }
        }

        SpecialCalcWrapper<string> _specialCalcFiltersWrapper;
        public SpecialCalcWrapper<string> SpecialCalcFiltersWrapper
        {
            get { return _specialCalcFiltersWrapper; }
            // Unlike SpecialCalcWrapper, replacing this reader raises no WrapperChanged.
            set { SetProperty(ref _specialCalcFiltersWrapper, value); }
        }


        public event EventHandler WrapperChanged;
        protected virtual void RaiseWrapperChanged()
        {
            var handler = WrapperChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }
}
