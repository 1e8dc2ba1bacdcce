/*
 * Keeps one shared, lazily created instance that loads the gas report file into two wrappers, one
 * typed for double values and one for string filters, and reloads both when that file changes on
 * disk. The path defaults to a file under the user's application data folder and can be replaced
 * through GasFile, which rewires the watcher. Reloads replace the wrapper objects rather than
 * editing them.
 */
using System;
using System.IO;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.AnalogTransmitter.DataProvider.NaturalGas
{
    public class GasManager : NotifyPropertyChanged
    {
        private string _gasFile;
        private FileSystemWatcher _watcher;

        /// <summary>
        /// Raised on every assignment of GasWrapper, even when SetProperty reports no change, and
        /// after a successful GasFile change.
        /// </summary>
        public event EventHandler GasWrapperChanged;
        protected virtual void RaiseGasWrapperChanged()
        {
            EventHandler handler = GasWrapperChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }
        private const string WelnovelFolder = "Welnovel";
        private const string GasFolder = "NaturalGas 2.0";
        private const string GasOutputFolder = "Output";
        private const string GasReportFileName = "Report.xml";

        /// <summary>
        /// The first access runs the constructor, which reads GasFile, so the default path is built
        /// and the first load happens then.
        /// </summary>
        public static GasManager Instance { get { return _instance ?? (_instance = new GasManager()); } }

        private GasManager()
        {
            ReSubscribe();
        }

        private void ReSubscribe()
        {
            // An empty path leaves any existing watcher and wrappers as they are.
            if ( string.IsNullOrEmpty(GasFile) ) return;
            if (_watcher != null)
            {
                // The old watcher is switched off and detached so changes in the previous folder
                // no longer trigger reloads.
                _watcher.EnableRaisingEvents = false;
                _watcher.Changed -= ReportFileChanged;
            }
            var path = Path.GetDirectoryName(Path.GetFullPath(GasFile)) ?? "";
            // FileSystemWatcher needs an existing directory, so the folder is created first even
            // if the report is not there yet.
            if (!Directory.Exists(path)) Directory.CreateDirectory(path);
            _watcher = new FileSystemWatcher(path);
            _watcher.Changed += ReportFileChanged;
            _watcher.EnableRaisingEvents = true;
            GasWrapper = new GasWrapper<double>(GasFile);
            GasFiltersWrapper = new GasWrapper<string>(GasFile);
        }

        private void ReportFileChanged(object sender, FileSystemEventArgs e)
        {
            // Changes to any file in the watched folder arrive here, so only the report path,
            // compared case-insensitively as full paths, triggers a reload.
            if (string.Equals(e.FullPath, Path.GetFullPath(GasFile), StringComparison.CurrentCultureIgnoreCase))
            {
                // Watcher events run on pool threads and one write can raise several, so reloads
                // are serialized.
                lock (this)
                {
                    GasWrapper = new GasWrapper<double>(GasFile);
                    GasFiltersWrapper = new GasWrapper<string>(GasFile);
                }
            }

        }

        private GasWrapper<double> _gasWrapper;
        public GasWrapper<double> GasWrapper
        {
            get { return _gasWrapper; }
            set
            {
                SetProperty(ref _gasWrapper, value);
                RaiseGasWrapperChanged();
            }
        }

        private GasWrapper<string> _gasFiltersWrapper;
        public GasWrapper<string> GasFiltersWrapper
        {
            get { return _gasFiltersWrapper; }
            set
            {
                SetProperty(ref _gasFiltersWrapper, value);
            }
        }

        public string GasFile
        {
            get
            {
                // The default is built lazily, e.g. under the roaming profile:
                // ...\Welnovel\NaturalGas 2.0\Output\Report.xml.
                if (_gasFile == null)
                {
                    var appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                    _gasFile = Path.Combine(appData, WelnovelFolder, GasFolder, GasOutputFolder, GasReportFileName);
                }
                return _gasFile;
            }
            set
            {
                if (SetProperty(ref _gasFile, value))
                {
                    ReSubscribe();
                    RaiseGasWrapperChanged();
                }
            }
        }

        private static GasManager _instance;
    }

}
