/*
 * Supplies a transmitter with one number taken from a chromatogram's peaks: either one component's
 * value or the sum over a group, as the settings choose. Setting ProviderSettings subscribes to a
 * GlobalCollection for the configured project. When its "inform_calcexecuted" entry changes,
 * InjectionChanged looks up the chromatogram named by the change value through two static caches,
 * filters it by date and sampling place, stores the result in _data and raises DataChanged.
 * GetDataItem only returns that stored value, and Initialize fills it once from the transmitter
 * parameters. The caches, timers and creation time are static, so every provider instance shares
 * them.
 */
namespace Welnovel.AnalogTransmitter.DataProvider.Chromatogram
{
    #region using

    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using Welnovel.AnalogTransmitter.DataProvider.Helpers;
    using Welnovel.Converter.Analytic3Plugin.DataClasses;
    using Welnovel.Converter.CommonTypes;
    using Welnovel.Converter.Logger;
    using Welnovel.Globals.GlobalCollection;
    using ComponentBase = Welnovel.Converter.CommonTypes.ComponentBase;

    #endregion

    public class ChromatogramDataProvider : Provider
    {
        /// <summary>
        /// Set when the class is first used; InjectionChanged skips chromatograms dated earlier, so
        /// results older than the program start never reach _data.
        /// </summary>
        static readonly DateTime CreationTime = DateTime.Now;
        /// <summary>
        /// Maps the change event's value to its cached chromatogram; it is shared by all instances
        /// and also serves as the lock that serializes InjectionChanged across them.
        /// </summary>
        static readonly ChromatogramsCache ChromatogramsCache = new ChromatogramsCache();
        static readonly ProjectsCache ProjectsCache = new ProjectsCache();
        private double _data;
        private ChromatogramDataProviderSettings _providerSettings;
        private GlobalCollection _globalCollection;
        /// <summary>
        /// Holds one pending timer per chromatogram, from its first update until the timer fires
        /// and removes the entry.
        /// </summary>
        private static readonly Dictionary<ChromatogramBase, Timer> ToLightTimers = new Dictionary<ChromatogramBase, Timer>();
        /// <summary>
        /// Only changes to this global collection entry trigger a recalculation; changes to other
        /// entries are ignored.
        /// </summary>
        private const string Anl3Inform = "inform_calcexecuted";

        /// <summary>
        /// Runs when the project's global collection changes; any failure, including the exception
        /// GetValue throws for an unknown value type, is logged and leaves _data unchanged.
        /// </summary>
        private void InjectionChanged(GlobalCollection globalCollection, GlobalCollectionChangedEventArgs e)
        {
            lock (ChromatogramsCache)
            {
                try
                {
                    var collection = globalCollection;
                    if (collection == null) return;
                    if (e.Index != Anl3Inform) return;
                    // The indexer adds an empty entry on a miss, so this is never null; the
                    // chromatogram is loaded on the first event for a key and the reference is
                    // reused afterwards.
                    var cachedChromatogram = ChromatogramsCache[e.Value];
                    if (cachedChromatogram.Chromatogram == null)
                    {
                        cachedChromatogram.Chromatogram = GetChromatogram(_providerSettings.Project, e.Value);
                    }
                    var chromatogram = cachedChromatogram.Chromatogram;
                    // A failed load leaves the entry empty, so the next event for the same key
                    // tries the load again.
                    if (chromatogram == null) return;
                    if (chromatogram.Date < CreationTime) return;
                    // This filter applies only under SamplingPlaceMatching; with other refresh
                    // types a chromatogram from another place passes, GetLastValue returns NaN for
                    // it, and so _data becomes NaN and DataChanged is still raised.
                    if (chromatogram.SamplingPlace != ProviderSettings.SamplingPlace
                        && ProviderSettings.SamplingPlace != Properties.Resources.All
                        && _providerSettings.RefreshType == RefreshType.SamplingPlaceMatching)
                        return;
                    _data = GetLastValue(chromatogram);
                    ChromatogramToLight(chromatogram);
                    RaiseDataChanged();
                }
                catch (Exception exc)
                {
                    EventsLogger.Error(this, exc, "{D1FF4F40-1533-4EB1-954E-5B8675A04AAA}");
                }
            }
        }

        /// <summary>
        /// Restarts a one-shot two-second countdown for the chromatogram, reusing any pending
        /// timer, so a burst of updates calls ToLigthMode once, two seconds after the last update.
        /// </summary>
        private void ChromatogramToLight(ChromatogramBase chromatogram)
        {
            try
            {
                Timer timer;
                // The timer callbacks remove entries on pool threads, so every access to the
                // dictionary takes its lock.
                lock (ToLightTimers)
                {
                    if (!ToLightTimers.TryGetValue(chromatogram, out timer))
                        timer = ToLightTimers[chromatogram] = new Timer(state =>
                        {
                            // Runs on a thread pool thread and takes the same lock as the
                            // scheduling code before calling ToLigthMode and dropping the entry;
                            // the next update then creates a new timer.
                            lock (ToLightTimers)
                            {
                                chromatogram.ToLigthMode();
                                ToLightTimers.Remove(chromatogram);
                            }
                        });
                    // A due time of 2000 ms with a period of 0 makes the timer fire once.
                    timer.Change(2000, 0);
                }
            }
            catch (Exception exc)
            {
                EventsLogger.Error(this, exc, "{DE19B918-A0F9-4315-8A1E-C95A89DD75F2}");
            }
        }

        /// <summary>
        /// Начало получение значения
        /// </summary>
        protected double GetLastValue(ChromatogramBase chromatogram)
        {
            // An empty project or component setting yields NaN, meaning no value.
            if (string.IsNullOrEmpty(ProviderSettings.Project) || string.IsNullOrEmpty(ProviderSettings.Component))
                return Double.NaN;
            // Unlike the check in InjectionChanged, this one ignores RefreshType: a chromatogram
            // from another sampling place gives NaN unless the setting equals the All resource
            // value.
            if (chromatogram.SamplingPlace != ProviderSettings.SamplingPlace
                   && ProviderSettings.SamplingPlace != Properties.Resources.All)
                return Double.NaN;
            switch (ProviderSettings.SourceType)
            {
                case SourceType.Component:
                    {
                        // Takes the first component whose name equals the Component setting; if
                        // there is none the result is NaN.
                        var component =
                            chromatogram.Components.Cast<ComponentBase>().FirstOrDefault(
                                c => c.Name == ProviderSettings.Component);
                        if (component == null) return Double.NaN;
                        // Scans the channels in order and uses the first peak that references the
                        // component's Id.
                        var peak = chromatogram.Channels.OfType<ChannelBase>()
                                .SelectMany(ch => ch.Peaks.Cast<PeakBase>(),
                                            (ch, peakBase) => new { ch, peakBase })
                                .Where(a => a.peakBase.ComponentIdRef == component.Id)
                                .Select(a => a.peakBase).FirstOrDefault();

                        // A known component with no peak yields 0, not NaN, unlike the group case.
                        return peak == null ? 0d : GetValue(peak);
                    }
                case SourceType.Group:
                {
                    // In group mode the Component setting holds a group name, which is matched
                    // against each component's Group.
                    var components = chromatogram.Components.OfType<ComponentBase>().Where(c => c.Group == ProviderSettings.Component).ToArray();
                    var peaks = chromatogram.Channels.OfType<ChannelBase>().SelectMany(ch => ch.Peaks).OfType<PeakBase>().ToArray();
                    // Pairs every group member with every peak and keeps the peaks whose
                    // ComponentIdRef equals that member's Id, so every peak of every member in
                    // every channel is counted.
                    var selectMany = components.SelectMany(component => peaks, (component, p) => new { component, p }).Where(a => a.p.ComponentIdRef == a.component.Id).Select(a => a.p).ToArray();
                    // Example: two members with peak values 1.5 and 2.0 give 3.5; when no peak
                    // matches, the result is NaN.
                    return selectMany.Length == 0 ? Double.NaN : selectMany.Sum(GetValue);
                }
            }
            return Double.NaN;
        }

        /// <summary>
        /// Picks the configured quantity from a peak; missing data counts as 0 rather than NaN.
        /// </summary>
        private double GetValue(PeakBase peak)
        {
            var specific = peak.Specific as Analytic3PeakSpecific;
            switch (ProviderSettings.ValueType)
            {
                case ValueType.Concentration:
                    return peak.Concentration.GetValueOrDefault();
                case ValueType.Formula0:
                    // Each FormulaN case reads the matching ValueN of the Analytic3 specific
                    // result; a peak without that specific data or without a formula result gives
                    // 0.
                    return specific?.FormulaResult?.Value0 ?? 0;
                case ValueType.Formula1:
                    return specific?.FormulaResult?.Value1 ?? 0;
                case ValueType.Formula2:
                    return specific?.FormulaResult?.Value2 ?? 0;
                case ValueType.Formula3:
                    return specific?.FormulaResult?.Value3 ?? 0;
                case ValueType.Formula4:
                    return specific?.FormulaResult?.Value4 ?? 0;
                case ValueType.Formula5:
                    return specific?.FormulaResult?.Value5 ?? 0;
                case ValueType.Formula6:
                    return specific?.FormulaResult?.Value6 ?? 0;
                case ValueType.Formula7:
                    return specific?.FormulaResult?.Value7 ?? 0;
                case ValueType.Formula8:
                    return specific?.FormulaResult?.Value8 ?? 0;
                case ValueType.Formula9:
                    return specific?.FormulaResult?.Value9 ?? 0;
            }
            // An unlisted value type throws here; InjectionChanged logs the exception, but
            // Initialize does not catch it.
            throw new ArgumentOutOfRangeException();
        }

        /// <summary>
        /// Получение хроматограммы
        /// </summary>
        /// <returns></returns>
        private ChromatogramBase GetChromatogram(string project, string chromatogramPath)
        {
            // Returns null when there is no path, no project, or no chromatogram whose Path equals
            // the requested one.
            if (chromatogramPath == null)
                return null;
            // A loaded project is reused on later calls; a null result is stored but reads back as
            // a miss, so an unloadable project is requested again on the next call.
            var proj = ProjectsCache[project] ?? (ProjectsCache[project] = Welnovel.Converter.CommonTypes.CommonPlugins.PluginsManager.Instance.GetProjectByPath(project));
            if (proj == null)
                return null;
            var chromatogram =
                proj.ChromatogramsExt.FirstOrDefault(
                    ch => Equals(ch.Path, chromatogramPath));
            return chromatogram;
        }

        /// <summary>
        /// Внешнее представления
        /// </summary>
        public override UserControl Presenter
        {
            // Builds a new settings control on each read, bound to the current settings object.
            get { return new SettingsControl { Settings = ProviderSettings }; }
        }

        /// <summary>
        /// Настройки провайдера
        /// </summary>
        public override string Settings
        {
            get { return ProviderSettings == null ? null : Helpers.Serializer.Serialize(ProviderSettings); }
            set
            {
                // A null deserialization result falls back to default settings; assigning through
                // ProviderSettings also rebuilds the global collection subscription.
                ProviderSettings = Helpers.Serializer.Deserialize<ChromatogramDataProviderSettings>(value) ?? new ChromatogramDataProviderSettings();
                RaisePropertyChanged("Settings");
            }
        }

        private ChromatogramDataProviderSettings ProviderSettings
        {
            get
            {
                return _providerSettings;
            }
            set
            {
                // Moves the PropertyChanged handler from the old settings object to the new one,
                // so edits to a replaced object no longer reach this provider.
                if (_providerSettings != null) _providerSettings.PropertyChanged -= OnSettingsChanged;
                _providerSettings = value;
                if (_providerSettings != null) _providerSettings.PropertyChanged += OnSettingsChanged;
                InitGlobalCollection(_providerSettings);
            }
        }

        /// <summary>
        /// Unsubscribes and disposes any previous collection first, so events from an old project
        /// stop; with null settings no subscription remains.
        /// </summary>
        private void InitGlobalCollection(ChromatogramDataProviderSettings settings)
        {
            if (_globalCollection != null)
            {
                _globalCollection.Changed -= InjectionChanged;
                _globalCollection.Dispose();
            }
            if (settings == null)
                return;
            // Subscribes to the configured project's collection, the source of InjectionChanged
            // events.
            _globalCollection = new GlobalCollection(settings.Project);
            _globalCollection.Changed += InjectionChanged;
        }

        /// <summary>
        /// Any settings property change is reported and rebuilds the collection, so a new Project
        /// takes effect at once; _data itself waits for the next event.
        /// </summary>
        private void OnSettingsChanged(object sender, PropertyChangedEventArgs e)
        {
            RaiseSettingsChanged();
            InitGlobalCollection(ProviderSettings);
        }

        /// <summary>
        /// Возвращает значения провайдера
        /// </summary>
        /// <returns></returns>
        public override double GetDataItem()
        {
            // Returns the last stored value: 0 before any update, NaN when the last chromatogram
            // had no usable value.
            return _data;
        }

        /// <summary>
        /// запускает провайдер вызывая перезагрузку данных
        /// </summary>
        public override void Initialize()
        {
            // Does nothing unless both transmitter parameters are set and the chromatogram is
            // found.
            if (string.IsNullOrEmpty(TransmitterParams.Project) || string.IsNullOrEmpty(TransmitterParams.Chromatogram))
                return;
            var chromatogram = GetChromatogram(TransmitterParams.Project, TransmitterParams.Chromatogram);
            if (chromatogram == null)
                return;
            // Fills the value once, without raising DataChanged, starting the light timer, or
            // applying the date and refresh-type checks.
            _data = GetLastValue(chromatogram);
        }
    }
}
