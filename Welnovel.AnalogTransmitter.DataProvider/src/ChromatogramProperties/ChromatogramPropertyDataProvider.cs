/*
 * Reads one property of a chromatogram, chosen by a path, and reports whether it equals a
 * controlled value. The provider watches the project's global collection for "inform_calcexecuted"
 * entries, whose value is a chromatogram file path. For each entry it deserializes that
 * chromatogram, or reuses the copy in a shared 10-second cache, and reads the property at
 * ValuePath through ChromatogramWrapper. The result is stored in Value as a string, and then
 * DataChanged fires. GetDataItem turns a match into double.MaxValue and anything else into 0. The
 * settings persist as a serialized string, and replacing them or changing their Project
 * re-subscribes to a new global collection.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls;
using Welnovel.AnalogTransmitter.DataProvider.ChromatogramProperties.Wrappers;
using Welnovel.AnalogTransmitter.DataProvider.Helpers;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Project;
using Welnovel.Converter.Logger;
using Welnovel.Globals.GlobalCollection;
using System.Linq;

namespace Welnovel.AnalogTransmitter.DataProvider.ChromatogramProperties
{
    public class ChromatogramPropertyDataProvider : NotifyPropertyChanged, ITransmitterDataProvider, IBoolTransmitterDataProvider
    {

        /// <summary>
        /// Source of calculation notifications. It is rebuilt for each project and disposed before
        /// it is replaced.
        /// </summary>
        private GlobalCollection _globalCollection;

        /// <summary>
        /// Only changes to this index are handled, and the changed value is the path of the
        /// chromatogram that was just calculated.
        /// </summary>
        private const string Anl3Inform = "inform_calcexecuted";

        /// <summary>
        /// Static, so all provider instances share the cache and also lock on it, which runs their
        /// notification handlers one at a time.
        /// </summary>
        private static Anl3ChromatogramsCache _cachedChromatograms = new Anl3ChromatogramsCache();

        public DateTime CreationTime { get; set; } = DateTime.Now;

        #region Public Properties

        public const string ValuePropertyName = "Value";
        private string _value;

        /// <summary>
        /// Creates a new settings control on every read, with this provider attached.
        /// </summary>
        public UserControl Presenter
        {
            get
            {
                return new ChromatogramPropertyDataProviderSettingsControl {Provider = this};
            }
        }

        public const string ProviderSettingsPropertyName = "ProviderSettings";
        private ChromatogramPropertyDataProviderSettings _providerSettings = new ChromatogramPropertyDataProviderSettings();

        public ChromatogramPropertyDataProviderSettings ProviderSettings
        {
            get { return _providerSettings; }
            set
            {
                // Detaches from the old settings before the swap so that they stop calling
                // ProviderSettingsChanged, then attaches to the new ones.
                if (_providerSettings != null)
                    _providerSettings.PropertyChanged -= ProviderSettingsChanged;
                SetProperty(ref _providerSettings, value, ProviderSettingsPropertyName);
                if (_providerSettings != null)
                    _providerSettings.PropertyChanged += ProviderSettingsChanged;
                // Runs on every assignment, including one that assigns the same settings again, so
                // the collection is always rebuilt.
                InitGlobalCollection(_providerSettings);
            }
        }

        private void InitGlobalCollection(ChromatogramPropertyDataProviderSettings settings)
        {
            // Unsubscribes before disposing, so the old collection stops calling InjectionChanged.
            if (_globalCollection != null)
            {
                _globalCollection.Changed -= InjectionChanged;
                _globalCollection.Dispose();
            }
            // With null settings, no new collection is created and no notifications arrive.
            if (settings == null) return;
            _globalCollection = new GlobalCollection(settings.Project);
            _globalCollection.Changed += InjectionChanged;
        }

        private void InjectionChanged(GlobalCollection globalCollection, GlobalCollectionChangedEventArgs e)
        {
            lock (_cachedChromatograms)
            {
                try
                {
                    if (globalCollection == null) return;
                    if (e.Index != Anl3Inform) return;

                    // Reading the indexer creates the entry if it is missing and restarts its
                    // 10-second timer. Repeated notifications for one path within that window
                    // therefore reuse a single deserialized chromatogram.
                    var cachedChromatogram = _cachedChromatograms[e.Value];
                    if (cachedChromatogram.Chromatogram == null)
                    {
                        // Loads only on a miss. A failed load leaves the entry null, and the load
                        // is tried again on the next notification.
                        cachedChromatogram.Chromatogram = GetChromatogram(_providerSettings.Project, e.Value)?.Chromatogram;
                    }

                    var chromatogram = cachedChromatogram.Chromatogram;
                    if (chromatogram == null) return;

                    // An empty ValuePath, an unknown path or a null property value all become "",
                    // so a handled notification never leaves Value null.
                    Value = GetValue(chromatogram, ProviderSettings)?.ToString() ?? "";

                    DataChanged?.Invoke(this, EventArgs.Empty);
                }
                catch (Exception ex)
                {
                    // Any failure is logged and swallowed, and that notification is dropped.
                    EventsLogger.Error(this, ex, "{D1FF4F40-1533-4EB1-954E-5B8675A04AAA}");
                }
            }
        }

        public string Value
        {
            get { return _value; }
            set { SetProperty(ref _value, value, ValuePropertyName); }
        }

        /// <summary>
        /// Wraps the chromatogram under the root name "Chromatogram" and looks up the wrapper at
        /// settings.ValuePath. It returns null when the path is empty or does not resolve.
        /// </summary>
        private object GetValue(Welnovel.Chromatogram.Model.Chromatogram chromatogram, ChromatogramPropertyDataProviderSettings settings)
        {
            var chromatogramWrapper = new ChromatogramWrapper(null, "Chromatogram", chromatogram);
            if (string.IsNullOrEmpty(_providerSettings.ValuePath)) return null;
            var propertyWrapper = chromatogramWrapper[settings.ValuePath];
            if (propertyWrapper == null) return null;
            return propertyWrapper.Value;
        }

        /// <summary>
        /// Deserializes the package file at chromatogramPath, asking only for the main
        /// chromatogram, channel properties and peaks. A null path returns null.
        /// </summary>
        private ChromatogramPackage GetChromatogram(string project, string chromatogramPath)
        {
            if (chromatogramPath == null) return null;
            return ChromatogramPackageSerializer.Deserialize(chromatogramPath, ChromatogramPackageDepth.MainChromatogram | ChromatogramPackageDepth.ChanneslProperties | ChromatogramPackageDepth.Peaks);
        }

        /// <summary>
        /// Announces every settings change. Only a Project change, or a change notice with an empty
        /// name, rebuilds the global collection. The ChromatogramWrapper notice makes bindings read
        /// the property tree again.
        /// </summary>
        private void ProviderSettingsChanged(object sender, PropertyChangedEventArgs e)
        {
            SettingsChanged?.Invoke(this, EventArgs.Empty);
            if (string.IsNullOrEmpty(e.PropertyName) ||
                e.PropertyName == nameof(ChromatogramPropertyDataProviderSettings.Project))
                InitGlobalCollection(_providerSettings);
            RaisePropertyChanged(ChromatogramWrapperPropertyName);
        }

        #endregion

        public event EventHandler DataChanged;
        public event EventHandler SettingsChanged;

        /// <summary>
        /// String form of the settings for persistence. Writing deserializes the string, falls back
        /// to default settings on a null result, and assigns through ProviderSettings so that
        /// subscriptions are rebuilt.
        /// </summary>
        public string Settings
        {
            get { return ProviderSettings != null ? Serializer.Serialize(ProviderSettings) : null; }
            set
            {
                ProviderSettings = Serializer.Deserialize<ChromatogramPropertyDataProviderSettings>(value)
                                   ?? new ChromatogramPropertyDataProviderSettings();
                RaisePropertyChanged("Settings");
            }
        }

        public const string ChromatogramWrapperPropertyName = "ChromatogramWrapper";
        private ChromatogramWrapper _chromatogramWrapper;

        /// <summary>
        /// Built on every read. It opens the project, takes the last name in its chromatogram list,
        /// resolves the full file name and deserializes that file. The project is disposed on every
        /// return. Null comes back when no project is set, the project has no chromatogram, or
        /// loading yields nothing.
        /// </summary>
        public ChromatogramWrapper ChromatogramWrapper
        {
            get
            {
                if (string.IsNullOrEmpty(_providerSettings.Project)) return null;
                using (var project = ProjectManager.CreateProject(_providerSettings.Project))
                {
                    var chromatogramName = project.Chromatograms.LastOrDefault();
                    if (string.IsNullOrEmpty(chromatogramName)) return null;
                    chromatogramName = project.GetFullChromatogramName(chromatogramName);
                    var chromatogram = GetChromatogram(_providerSettings.Project, chromatogramName);
                    if (chromatogram == null) return null;


                    return new ChromatogramWrapper(null, "Chromatogram", chromatogram.Chromatogram);
                }
            }
        }

        /// <summary>
        /// Turns the comparison into a double: double.MaxValue when Value equals ControlledValue by
        /// ordinal comparison, otherwise 0.0. For example, "Done" against "Done" gives
        /// double.MaxValue, and two nulls also match.
        /// </summary>
        public double GetDataItem()
        {
            return string.Equals(Value, _providerSettings.ControlledValue)
                ? double.MaxValue
                : 0.0;
        }

        /// <summary>
        /// Nothing to initialize, because subscriptions are set up when settings are assigned.
        /// </summary>
        public void Initialize()
        { }
    }
}
