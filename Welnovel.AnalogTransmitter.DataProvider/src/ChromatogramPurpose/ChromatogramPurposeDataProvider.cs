/*
 * Reports whether the most recently calculated chromatogram has a configured purpose. The provider
 * listens to the project's global collection for "inform_calcexecuted" entries, whose value is a
 * chromatogram path, and finds that chromatogram in the project. Both the project and the
 * chromatogram are kept in static caches. It can skip a chromatogram whose sampling place does not
 * match the settings. Otherwise it stores the passport purpose in Value, schedules the
 * chromatogram's ToLigthMode call for 2 s later, and raises DataChanged. GetDataItem turns a match
 * into double.MaxValue and anything else into 0.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Controls;
using Welnovel.AnalogTransmitter.DataProvider.Chromatogram;
using Welnovel.AnalogTransmitter.DataProvider.Helpers;
using Welnovel.Chromatogram.Model;
using Welnovel.Converter.CommonTypes;
using Welnovel.Converter.CommonTypes.CommonPlugins;
using Welnovel.Converter.Logger;
using Welnovel.Globals.GlobalCollection;
using ProjectsCache = Welnovel.AnalogTransmitter.DataProvider.Chromatogram.ProjectsCache;
using ChromatogramsCache = Welnovel.AnalogTransmitter.DataProvider.Chromatogram.ChromatogramsCache;

namespace Welnovel.AnalogTransmitter.DataProvider.ChromatogramPurpose
{
    public class ChromatogramPurposeDataProvider : NotifyPropertyChanged, IBoolTransmitterDataProvider, ITransmitterDataProvider
    {
        private GlobalCollection _globalCollection;

        private const string Anl3Inform = "inform_calcexecuted";

        /// <summary>
        /// Static caches shared by all instances. The chromatogram cache also serves as the lock
        /// for notification handlers.
        /// </summary>
        private static readonly ChromatogramsCache ChromatogramsCache = new ChromatogramsCache();
        private static readonly ProjectsCache ProjectsCache = new ProjectsCache();

        /// <summary>
        /// At most one pending timer per chromatogram. Keys are matched with the chromatogram
        /// type's own equality.
        /// </summary>
        private static readonly Dictionary<ChromatogramBase, Timer> ToLightTimers = new Dictionary<ChromatogramBase, Timer>();

        #region Public Properties

        /// <summary>
        /// Creates a new settings control on every read, with this provider attached.
        /// </summary>
        public UserControl Presenter
        {
            get { return new ChromatogramPurposeDataProviderSettingsControl {Provider = this}; }
        }

        public string Settings
        {
            get { return Serializer.Serialize(ProviderSettings); }
            set
            {
                // Falls back to default settings, whose sampling place is All, and assigns through
                // ProviderSettings so that subscriptions follow.
                ProviderSettings = Serializer.Deserialize<ChromatogramPurposeDataProviderSettings>(value)
                                   ?? new ChromatogramPurposeDataProviderSettings();
                RaisePropertyChanged("Settings");
            }
        }

        public const string ProviderSettingsPropertyName = "ProviderSettings";
        private ChromatogramPurposeDataProviderSettings _providerSettings;

        public ChromatogramPurposeDataProviderSettings ProviderSettings
        {
            get { return _providerSettings; }
            set
            {
                // A plain assignment with no SetProperty call, so replacing the settings raises no
                // PropertyChanged for ProviderSettings.
                if (_providerSettings != null)  _providerSettings.PropertyChanged -= OnSettingsChanged;
                _providerSettings = value;
                if (_providerSettings != null) _providerSettings.PropertyChanged += OnSettingsChanged;
                InitGlobalCollection(_providerSettings);
            }
        }

        private void InitGlobalCollection(ChromatogramPurposeDataProviderSettings settings)
        {
            if (_globalCollection != null)
            {
                _globalCollection.Changed -= InjectionChanged;
                _globalCollection.Dispose();
            }
            if (settings == null) return;

            _globalCollection = new GlobalCollection(settings.Project);
            _globalCollection.Changed += InjectionChanged;
        }

        /// <summary>
        /// Every settings change, even to ControlledPurpose or Component, disposes and rebuilds the
        /// global collection.
        /// </summary>
        private void OnSettingsChanged(object sender, PropertyChangedEventArgs e)
        {
            if (SettingsChanged != null)  SettingsChanged(this, EventArgs.Empty);
            InitGlobalCollection(ProviderSettings);
        }

        private void InjectionChanged(GlobalCollection globalCollection, GlobalCollectionChangedEventArgs e)
        {
            lock (ChromatogramsCache)
            {
                try
                {
                    if (globalCollection == null) return;
                    // Only calculation notices are handled, and e.Value is the chromatogram's
                    // path.
                    if (e.Index != Anl3Inform) return;

                    // Reading the indexer creates the entry if it is missing and restarts its
                    // 10-second removal timer.
                    var cachedChromatogram = ChromatogramsCache[e.Value];
                    if (cachedChromatogram.Chromatogram == null)
                    {
                        // Looks the chromatogram up in the project's list instead of reading it
                        // from disk. A miss stays null and is tried again on the next
                        // notification.
                        cachedChromatogram.Chromatogram = GetChromatogram(_providerSettings.Project, e.Value);
                    }

                    var chromatogram = cachedChromatogram.Chromatogram;
                    if (chromatogram == null) return;

                    // Skips the notice only when all three conditions hold: the places differ, the
                    // configured place is not All, and the mode is SamplingPlaceMatching. For
                    // example, place B against setting A is ignored in that mode, but accepted
                    // with setting All or in another mode. A Specific of another type fails the
                    // cast and ends up in the log below.
                    if (((PassportSpecificBase)chromatogram.Passport.Specific).SamplingPlace != ProviderSettings.SamplingPlace
                        && ProviderSettings.SamplingPlace != Properties.Resources.All
                        && _providerSettings.RefreshType ==
                        Welnovel.AnalogTransmitter.DataProvider.Chromatogram.RefreshType.SamplingPlaceMatching) return;

                    Value = (Welnovel.Chromatogram.Model.ChromatogramPurpose)chromatogram.Passport.Purpose;
                    // Runs before DataChanged, so the light timer is armed even if a subscriber
                    // throws.
                    ChromatogramToLight(chromatogram);

                    if (DataChanged != null)  DataChanged(this, EventArgs.Empty);
                }
                catch (Exception ex)
                {
                    // Failures are logged and swallowed, and that notification is dropped.
                    EventsLogger.Error(this, ex, "{D1FF4F40-1533-4EB1-954E-5B8675A04AAA}");
                }
            }
        }

        public const string ValuePropertyName = "Value";
        private Welnovel.Chromatogram.Model.ChromatogramPurpose _value;

        public Welnovel.Chromatogram.Model.ChromatogramPurpose Value
        {
            get { return _value; }
            set { SetProperty(ref _value, value, ValuePropertyName); }
        }

        /// <summary>
        /// Debounces ToLigthMode for each chromatogram. Each call restarts a 2000 ms one-shot
        /// timer, and when it fires the chromatogram switches mode and its entry is removed. For
        /// example, notifications at 0 s and 1.5 s give one call at 3.5 s.
        /// </summary>
        private void ChromatogramToLight(ChromatogramBase chromatogram)
        {
            try
            {
                Timer timer;
                // Dictionary is not thread-safe, so every access, including removal by the timer
                // callbacks on pool threads, takes its lock.
                lock (ToLightTimers)
                {
                    // A Timer built with only a callback does not fire until the Change below
                    // gives it a due time.
                    if (!ToLightTimers.TryGetValue(chromatogram, out timer))
                        timer = ToLightTimers[chromatogram] = new Timer(state =>
                        {
                            lock (ToLightTimers)
                            {
                                // Runs under the dictionary lock, so a new notification for the
                                // same chromatogram waits until the switch and the removal are
                                // done.
                                chromatogram.ToLigthMode();
                                ToLightTimers.Remove(chromatogram);
                            }
                        });

                    timer.Change(2000, 0);
                }
            }
            catch (Exception ex)
            {
                EventsLogger.Error(this, ex, "{DE19B918-A0F9-4315-8A1E-C95A89DD75F2}");
            }
        }

        /// <summary>
        /// Returns the first chromatogram in the project whose Path equals chromatogramPath, or
        /// null when the path is null, the project is not found or nothing matches.
        /// </summary>
        private ChromatogramBase GetChromatogram(string project, string chromatogramPath)
        {
            if (chromatogramPath == null) return null;

            // ProjectsCache is checked first. If it holds nothing for this project, the project is
            // looked up by path and stored there.
            var pr = ProjectsCache[project] ?? (ProjectsCache[project] = PluginsManager.Instance.GetProjectByPath(project));
            if (pr == null) return null;

            var projectBase = pr.ChromatogramsExt.FirstOrDefault(ch => Equals(ch.Path, chromatogramPath));

            return projectBase;
        }

        #endregion

        public event EventHandler DataChanged;
        public event EventHandler SettingsChanged;

        #region ITransmitterPlugin Members

        /// <summary>
        /// Turns the purpose match into a double: double.MaxValue when Value equals
        /// ControlledPurpose, otherwise 0.0. Value keeps its field default until the first accepted
        /// notification.
        /// </summary>
        public double GetDataItem()
        {
            return Value == ProviderSettings.ControlledPurpose ? double.MaxValue : 0.0;
        }

        /// <summary>
        /// Nothing to initialize, because subscriptions are set up when settings are assigned.
        /// </summary>
        public void Initialize()
        {
        }

        #endregion
    }
}
