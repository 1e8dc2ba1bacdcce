/*
 * Keeps the latest parsed natural-gas report in memory and tells listeners when it is replaced.
 * Setting the file path creates a FileSystemWatcher on the file's directory and loads the report
 * at once. Later change events for that exact file restart a one-second timer, and its callback
 * reloads the file, accepting it only if its analysis date is not older than the last accepted
 * one. Two separately parsed wrappers are kept, one for filter checks and one for values, and
 * GasWrapperChanged fires whenever the value wrapper is assigned.
 */
using System;
using System.IO;
using System.Threading;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Analytic.ModBus.ModBusParams.ProviderParam.Providers.NaturalGas
{
    public class GasManager : NotifyPropertyChanged
    {
        private string _gasFile;
        private System.IO.FileSystemWatcher _watcher;

        internal GasManager(string gasFile)
        {
            GasFile = gasFile;
            // This constructor gives the timer no due time, so it stays idle until
            // ReportFileChanged arms it.
            _updateTimer = new Timer(Update);
        }

        private const string WelnovelFolder = "Welnovel";
        private const string GasFolder = "NaturalGas 2.0";
        private const string GasOutputFolder = "Output";
        private const string GasReportFileName = "report.xml";

        private readonly Timer _updateTimer;
        private DateTime _lastDate = DateTime.Now;
        /// <summary>
        /// Runs on a thread-pool thread, so GasWrapperChanged and everything it triggers are raised
        /// there. Example: if the last accepted date is 10:00, a report dated 09:00 is dropped. A
        /// report whose date could not be read (default) is always accepted and resets _lastDate to
        /// default, so the next dated report is accepted too.
        /// </summary>
        private void Update(object state)
        {
            lock (this)
            {
                var wrapper = new GasWrapper(GasFile);
                if (wrapper.AnalysisDate < _lastDate)
                {
                    if (wrapper.AnalysisDate != default(DateTime))
                    {
                        return;
                    }
                }
                // The filter wrapper is assigned first because the GasWrapper setter raises
                // GasWrapperChanged, and handlers read GasFiltersWrapper.
                GasFiltersWrapper = new GasWrapper(GasFile);
                GasWrapper = wrapper;
                _lastDate = wrapper.AnalysisDate;
            }
        }



        /// <summary>
        /// Does nothing when the path is empty or the file does not yet exist, and leaves any
        /// earlier watcher and wrappers in place.
        /// </summary>
        private void ReSubscribe()
        {
            if (string.IsNullOrEmpty(GasFile))
                return;
            if (!File.Exists(GasFile))
                return;
            if (_watcher != null)
            {
                _watcher.EnableRaisingEvents = false;
                _watcher.Changed -= ReportFileChanged;
            }
            var dir = Path.GetDirectoryName(Path.GetFullPath(GasFile)) ?? "";
            if (!Directory.Exists(dir))
                Directory.CreateDirectory(dir);
            // The watcher covers the whole directory. ReportFileChanged narrows events down to the
            // report file.
            _watcher = new FileSystemWatcher(dir);
            _watcher.Changed += ReportFileChanged;
            _watcher.EnableRaisingEvents = true;
            GasFiltersWrapper = new GasWrapper(GasFile);
            GasWrapper = new GasWrapper(GasFile);
        }

        /// <summary>
        /// Each matching event pushes the reload one second further out, so a burst of writes
        /// produces a single Update about a second after the last write. A period of 0 makes the
        /// timer fire once.
        /// </summary>
        private void ReportFileChanged(object sender, FileSystemEventArgs e)
        {
            if (string.Equals(e.FullPath, Path.GetFullPath(GasFile), StringComparison.CurrentCultureIgnoreCase))
                _updateTimer.Change(1000, 0);
        }


        private GasWrapper _gasWrapper;

        public GasWrapper GasWrapper
        {
            get { return _gasWrapper; }
            // GasWrapperChanged is raised on every assignment, even when the same instance is set
            // again.
            set
            {
                SetProperty(ref _gasWrapper, value);
                RaiseGasWrapperChanged();
            }
        }

        /// <summary>
        /// When unset, falls back to report.xml in Welnovel\NaturalGas 2.0\Output under the user's
        /// roaming application-data folder.
        /// </summary>
        private string GasFile
        {
            get
            {
                if (_gasFile == null)
                {
                    string welnovel = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                    _gasFile = Path.Combine(welnovel, WelnovelFolder, GasFolder, GasOutputFolder, GasReportFileName);
                }
                return _gasFile;
            }
            set
            {
                // Only a reported change re-subscribes the watcher and reloads the report.
                if (SetProperty(ref _gasFile, value))
                {
                    ReSubscribe();
                    RaiseGasWrapperChanged();
                }
            }
        }

        private GasWrapper _gasFiltersWrapper;

        public GasWrapper GasFiltersWrapper
        {
            get { return _gasFiltersWrapper; }
            set { SetProperty(ref _gasFiltersWrapper, value); }
        }

        public event EventHandler GasWrapperChanged;

        protected virtual void RaiseGasWrapperChanged()
        {
            var handler = GasWrapperChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }


    }
}
