/*
 * Keeps the latest parsed special-calculation report for one settings object and tells listeners
 * when it changes. It watches the directory of the settings' FilePath. Each change event for that
 * file restarts a one-second timer, and its callback re-reads the file into two wrappers: one
 * typed as string for filter checks and one typed as object for values. No date check is applied
 * here; the provider does that.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Threading;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Analytic.ModBus.ModBusParams.ProviderParam.Providers.SpecialCalc
{
    public class SpecialCalcManager : NotifyPropertyChanged
    {
        private readonly SpecialCalcModBusProviderSettings _settings;
        private System.IO.FileSystemWatcher _watcher;

        public SpecialCalcManager(SpecialCalcModBusProviderSettings settings)
        {
            // The timer is created before ReSubscribe enables the watcher, because
            // ReportFileChanged arms the timer as soon as events arrive.
            _updateTimer = new System.Threading.Timer(Update);
            _settings = settings;
            settings.PropertyChanged += SettingsChanged;
            ReSubscribe();
        }

        private readonly System.Threading.Timer _updateTimer;

        /// <summary>
        /// Runs on a thread-pool thread. The filter wrapper is replaced first because assigning
        /// SpecialCalcWrapper raises WrapperChanged, and its handlers read the filter wrapper.
        /// </summary>
        private void Update(object state)
        {
            lock (this)
            {
                SpecialCalcFiltersWrapper = new SpecialCalcWrapper<string>(_settings.FilePath);
                SpecialCalcWrapper = new SpecialCalcWrapper<object>(_settings.FilePath);
            }
        }

        private void SettingsChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only FilePath matters here. A path change raises WrapperChanged twice when the path
            // is non-empty (once from the setter inside ReSubscribe) and once when it is empty.
            if (e.PropertyName != "FilePath")
                return;
            ReSubscribe();
            RaiseWrapperChanged();
        }

        private void ReSubscribe()
        {
            // The file itself need not exist. The directory is created if missing so the watcher
            // can be constructed, and the wrappers then load empty.
            if (string.IsNullOrEmpty(_settings.FilePath))
                return;
            if (_watcher != null)
            {
                _watcher.EnableRaisingEvents = false;
                _watcher.Changed -= ReportFileChanged;
            }
            var dir = Path.GetDirectoryName(Path.GetFullPath(_settings.FilePath)) ?? "";
            if (!Directory.Exists(dir))
                Directory.CreateDirectory(dir);
            _watcher = new FileSystemWatcher(dir);
            _watcher.Changed += ReportFileChanged;
            _watcher.EnableRaisingEvents = true;
            SpecialCalcFiltersWrapper = new SpecialCalcWrapper<string>(_settings.FilePath);
            SpecialCalcWrapper = new SpecialCalcWrapper<object>(_settings.FilePath);
        }

        private void ReportFileChanged(object sender, FileSystemEventArgs e)
        {
            // Full paths are compared ignoring case, because the watcher reports changes for every
            // file in the directory.
            if (string.Equals(e.FullPath, Path.GetFullPath(_settings.FilePath), StringComparison.CurrentCultureIgnoreCase))
                _updateTimer.Change(1000, 0);
        }


        private SpecialCalcWrapper<object> _specialCalcWrapper;

        public SpecialCalcWrapper<object> SpecialCalcWrapper
        {
            get { return _specialCalcWrapper; }
            set
            {
                SetProperty(ref _specialCalcWrapper, value);
                // WrapperChanged is raised on every assignment, even of the same instance.
                RaiseWrapperChanged();
            }
        }

        private SpecialCalcWrapper<string> _specialCalcFiltersWrapper;

        public SpecialCalcWrapper<string> SpecialCalcFiltersWrapper
        {
            get { return _specialCalcFiltersWrapper; }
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
