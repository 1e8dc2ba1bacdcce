/*
 * Edits checkup-processing settings for one chromatogram package in a WPF control: GetControl
 * either re-fills one shared instance or builds a separate one, and sets the package, checkup and
 * noise settings and the project and chromatogram paths. Setting the package drops the cached
 * regime parser and peak list. Components then rebuilds lazily from the named peaks, ordered by
 * retention time. When the control loads, it subscribes to the settings, the package, its
 * chromatogram list, every channel's peak collection and every peak, and each change resets the
 * peak list; ControlUnloaded removes those subscriptions. Chromatogram selections are kept in the
 * settings as single strings joined with Separator and split back when a selector becomes visible.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Welnovel.Chromatogram.Checkup.Process.Helpers;
using Welnovel.Chromatogram.Checkup.Process.UI.Helpers;
using Welnovel.Chromatogram.Checkup.Process.UI.Properties;
using Welnovel.Chromatogram.Model;
using Welnovel.Reference;
using System.Diagnostics;
using Welnovel.Chromatogram.Project;
using System.Collections;
using Welnovel.Reference.Dialog;
using Welnovel.Converter.Common.CommonControls;
using System.Collections.Specialized;
using System.IO;

namespace Welnovel.Chromatogram.Checkup.Process.UI
{
    /// <summary>
    /// Interaction logic for CheckupProcessUI.xaml
    /// </summary>
    public partial class CheckupProcessUI : INotifyPropertyChanged, ISingleEdit
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Chromatogram lists in Settings are joined with this character and split on it when
        /// restored, so the Join calls in the Checked handlers and the Split calls in the
        /// visibility handlers must use the same value.
        /// </summary>
        const char Separator = '\0';

        #region CtorAndFactory

        /// <summary>
        /// Private, so instances come only from Instance or from GetControl.
        /// </summary>
        private CheckupProcessUI()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Created on first access to Instance and reused afterwards; GetControl with single set to
        /// true reconfigures this one object instead of creating a new control.
        /// </summary>
        static CheckupProcessUI _instance;

        public static CheckupProcessUI Instance {
            get
            {
                return _instance ?? 
                       (_instance = new CheckupProcessUI());
            }
        }

        /// <summary>
        /// Получить контрол для сторки интегрированного файла
        /// </summary>
        public static CheckupProcessUI GetControl(ChromatogramPackage package, CheckupSettings settings, NoiseSettings noiseSettings, bool single)
        {
            // The project path is derived from the directory of the chromatogram's file name,
            // adjusted through ProjectManager.
            string chromatogramFileName = ChromatogramFileNameHelper.GetChromatogramFileName(package.Chromatogram);
            string projectPath = ProjectManager.AdjustToProjectsPath(Path.GetDirectoryName(chromatogramFileName));

            // In single mode the shared control keeps its identity and only its data is replaced,
            // so anything already bound to it sees the new values through change notifications.
            if (single)
            {
                Instance.ChromatogramPackage = package;
                Instance.Settings = settings;
                Instance.NoiseSettings = noiseSettings;
                Instance.ProjectPath = projectPath;
                Instance.ChromatogramPath = chromatogramFileName;
                return Instance;
            }
            
            // Outside single mode each call gets its own control, with its own cached components
            // and subscriptions.
            return new CheckupProcessUI
            {
                ChromatogramPackage = package,
                Settings = settings,
                NoiseSettings = noiseSettings,
                ProjectPath = projectPath,
                ChromatogramPath = chromatogramFileName
            };
        }

        #endregion

        #region Dependency properties

        /// <summary>
        /// Holds the project path set by GetControl; the default is null.
        /// </summary>
        public static readonly DependencyProperty ProjectPathProperty = DependencyProperty.Register(
            "ProjectPath", typeof(string), typeof(CheckupProcessUI), new PropertyMetadata(default(string)));

        public string ProjectPath {
            get { return (string)GetValue(ProjectPathProperty); }
            set { SetValue(ProjectPathProperty, value); }
        }

        public static readonly DependencyProperty ChromatogramPathProperty = DependencyProperty.Register(
            "ChromatogramPath", typeof(string), typeof(CheckupProcessUI), new PropertyMetadata(default(string)));

        public string ChromatogramPath
        {
            get { return (string)GetValue(ChromatogramPathProperty); }
            set { SetValue(ChromatogramPathProperty, value); }
        }

        #endregion

        #region Bindable properties

        ChromatogramPackage _chromatogramPackage;

        public ChromatogramPackage ChromatogramPackage
        {
            get { return _chromatogramPackage; }
            set
            {
                // The field is set and the parser cache is dropped before notifying, so handlers
                // that read RegimeParser build it from the new package.
                _chromatogramPackage = value;
                _regimeParser = null;
                this.Raise(PropertyChanged, p => p.ChromatogramPackage);

                // A null package, as set by Clear, stops here, so neither the component refresh
                // nor the Detectors notification happens.
                if (value == null)
                    return;

                // Drops the cached peak list and raises Components; Detectors is raised next so
                // bindings regroup the new package's channels.
                RefreshComponents();
                this.Raise(PropertyChanged, p => p.Detectors);
            }
        }

        RegimeParser _regimeParser;

        public RegimeParser RegimeParser
        {
            get
            {
                if (ChromatogramPackage == null)
                    return null;

                // The parser is built once per package and then cached; setting a new package
                // drops it.
                return _regimeParser ?? (_regimeParser = new RegimeParser(ChromatogramPackage.Chromatogram));
            }
        }

        /// <summary>
        /// Cache of peak wrappers for the current package; null means it is rebuilt on the next
        /// read of Components.
        /// </summary>
        SensitiveObservableCollection<PeakWrapper> _components;
        public SensitiveObservableCollection<PeakWrapper> Components
        {
            get
            {
                if (_components == null)
                {
                    if (ChromatogramPackage == null)
                        return null;


                    // The baseline is the first chromatogram in the package whose purpose is
                    // Baseline; without one, the main chromatogram serves as its own baseline.
                    var baseLine = ChromatogramPackage.AllChromatograms.FirstOrDefault(chr => chr.Purpose == ChromatogramPurpose.Baseline) ??
                                ChromatogramPackage.Chromatogram;

                    var wrapper = new ChromatogramWrapper(ChromatogramPackage.Chromatogram, baseLine);

                    // This check comes after the wrapper is built; returning null here leaves the
                    // cache empty, so a later read retries once Settings is set.
                    if (Settings == null)
                        return null;

                    // Only peaks with a name are kept, in ascending retention time. For example,
                    // named peaks at 3.2 and 1.5 and an unnamed one at 2.0 give the list [1.5,
                    // 3.2].
                    _components =
                        (from peak in wrapper.Peaks
                            where !string.IsNullOrEmpty(peak.Name)
                            orderby peak.Retention.Time.Value
                            select peak)
                            .ToSensitiveCollection();

                    // The reference is looked up by the name in Settings and may be null, in which
                    // case peak components are left untouched.
                    var reference = Reference.Load(Settings.ReferenceName);

                    // If no peak is marked leading, the earliest one becomes leading; if several
                    // already are, they are left as they are.
                    if (!_components.Any(p => p.IsLeading) && _components.Any())
                        _components.First().IsLeading = true;

                    foreach (var peak in _components)
                    {
                        if (reference != null)
                            peak.Component = reference.Components[peak.Name];

                        // Lets IsCheckup changes update PeaksSelected; ControlUnloaded removes
                        // these handlers from the wrappers cached at that time.
                        peak.PropertyChanged += PeakPropertyChanged;
                    }
                }
                return _components;
            }
        }

        void PeakPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only IsCheckup changes from peak wrappers matter, so a select-all checkbox bound to
            // PeaksSelected follows single peak changes.
            if (!(sender is PeakWrapperBase))
                return;

            if (e.PropertyName == "IsCheckup")
                this.Raise(PropertyChanged, p => p.PeaksSelected);
        }

        public bool PeaksSelected
        {
            get
            {
                // True only when every component is checked; an empty list also gives true, and a
                // missing list gives false.
                return Components != null && Components.All(p => p.IsCheckup);
            }
            set
            {
                if (Components == null)
                    return;

                // Writes to every wrapper; if the wrappers report IsCheckup changes,
                // PeakPropertyChanged raises PeaksSelected for each one before the final
                // notification below.
                foreach (var peakWrapper in Components)
                {
                    peakWrapper.IsCheckup = value;
                }
                this.Raise(PropertyChanged, p => p.PeaksSelected);
            }
        }

        CheckupSettings _settings;

        public CheckupSettings Settings
        {
            get { return _settings; }
            // Set only by GetControl; SettingsChanged is attached in UserControl_Loaded, not here.
            private set
            {
                _settings = value; 
                this.Raise(PropertyChanged, p => p.Settings);
            }
        }

        void SettingsChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any settings change re-evaluates column visibility and the missing-baseline warning.
            SetMolarMassVisibility();
            this.Raise(PropertyChanged, p => p.NoBaseLineChromatograms);
        }

        void SetMolarMassVisibility()
        {
            // Because && binds tighter than ||, molar mass is shown when the unit is mkg in Full
            // mode, or in CheckLimits mode whatever the unit; for example, a non-mkg unit in
            // CheckLimits mode gives Visible.
            clmnMolarMass.Visibility = Settings.ConcentrationUnit == ConcentrationUnits.mkg && Settings.CalcLimitsMode == CalcLimitsMode.Full || Settings.CalcLimitsMode == CalcLimitsMode.CheckLimits
                                       ? Visibility.Visible : Visibility.Collapsed;
            // The concentration column is hidden only in CheckDetectability mode.
            clmnConcentration.Visibility = Settings.CalcLimitsMode == CalcLimitsMode.CheckDetectability ? Visibility.Collapsed : Visibility.Visible;
        }

        NoiseSettings _noiseSettings;
        public NoiseSettings NoiseSettings
        {
            get { return _noiseSettings; }
            set
            {
                _noiseSettings = value;
                this.Raise(PropertyChanged, p => p.NoiseSettings);
            }
        }

        #endregion

        #region Bindable commands

        public ICommand AddBaseLineCommand
        {
            get
            {
                // A new command is built on every read, with both delegates taken from
                // OperationManager under the key CacheAdd.
                var executeFunc = OperationManager.GetFunction("CacheAdd");
                var executeAction = OperationManager.GetAction("CacheAdd");
                return new RemoteCommand(executeFunc, executeAction);
            }
        }

        public ICommand RemoveBaseLineCommand
        {
            // Always executable; clearing the path to an empty string makes
            // NoBaseLineChromatograms treat the baseline as missing.
            get { return new RemoteCommand(() => true, () => Settings.BaseLineChromatogram = string.Empty); }
        }

        #endregion

        /// <summary>
        /// Детекторы, приборы, с которых идет выборка данных для интегрирования для дальнейшего анализа
        /// </summary>
        public IEnumerable<Detector> Detectors
        {
            get
            {
                // Reads the field, not the property; with no package the result is null.
                return GetDetectors(_chromatogramPackage);
            }
        }

        IEnumerable<Detector> GetDetectors(ChromatogramPackage package)
        {
            if (package == null)
                return null;

            // Integrable channels with non-empty names are grouped by Detector.GetDetectorName,
            // each group becomes one Detector, and the detectors are ordered by Name.
            return (from grouping in (package.Chromatogram.Channels).Where(ch => ch.IsIntegrable && !string.IsNullOrEmpty(ch.Name)).ToArray().GroupBy(Detector.GetDetectorName)
                    select new Detector(grouping.ToArray())).ToArray().OrderBy(d => d.Name);
        }

        void RefreshComponents()
        {
            // Resets the cache and notifies; the list is rebuilt lazily when a binding next reads
            // Components.
            _components = null;
            this.Raise(PropertyChanged, p => p.Components);
        }

        void ChromatogramsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Adding or removing chromatograms can change which baseline Components uses, so the
            // list is rebuilt.
            RefreshComponents();
        }

        public string NoiseChromatogramName
        {
            get
            {
                var package = ChromatogramPackage;
                if (package == null)
                    return string.Empty;

                // Uses the first Baseline-purpose chromatogram; with no package or no baseline the
                // text is empty.
                var chromatogram = package.AllChromatograms.FirstOrDefault(ch => ch.Purpose == ChromatogramPurpose.Baseline);

                if (chromatogram == null)
                    return string.Empty;

                // The analysis date is formatted with hyphens in the time part before it is
                // inserted into the resource format string.
                return String.Format(Properties.Resources.CheckupProcessUI_NoiseChromatogramFrom, chromatogram.AnalyseDate.ToString("yyyy-MM-dd HH-mm-ss"));
            }
        }

        public Visibility NoBaseLineChromatograms
        {
            get
            {
                if (Settings == null)
                    return Visibility.Collapsed;

                // The warning stays hidden when the baseline path is set and the file exists, or
                // in CheckDetectability mode; with no Settings it is hidden too.
                if (!string.IsNullOrEmpty(Settings.BaseLineChromatogram) && File.Exists(Settings.BaseLineChromatogram)
                    || Settings.CalcLimitsMode == CalcLimitsMode.CheckDetectability)
                    return Visibility.Collapsed;

                return Visibility.Visible;
            }
        }

        #region Event handlers

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Persists the application's user settings when the control unloads.
            Properties.Settings.Default.Save();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Reloads the stored settings before subscribing, so the control starts from the saved
            // values.
            Properties.Settings.Default.Reload();

            // Removing before adding keeps a single subscription when Loaded fires more than once;
            // _settings and _chromatogramPackage must already be set, or these lines throw.
            _settings.PropertyChanged -= SettingsChanged;
            _settings.PropertyChanged += SettingsChanged;

            _chromatogramPackage.Chromatograms.CollectionChanged -= ChromatogramsCollectionChanged;
            _chromatogramPackage.Chromatograms.CollectionChanged += ChromatogramsCollectionChanged;

            _chromatogramPackage.PropertyChanged -= PackagePropertyChanged;
            _chromatogramPackage.PropertyChanged += PackagePropertyChanged;

            // Each channel's peak collection and each existing peak are hooked so any peak edit
            // resets the component list.
            foreach (var channel in _chromatogramPackage.Chromatogram.Channels)
            {
                channel.Peaks.CollectionChanged -= PeaksCollectionChanged;
                channel.Peaks.CollectionChanged += PeaksCollectionChanged;

                foreach (Peak nPeak in channel.Peaks)
                {
                    nPeak.PropertyChanged -= NativePeakPropertyChanged;
                    nPeak.PropertyChanged += NativePeakPropertyChanged;
                }
            }
            // Attaches the cleanup handler once; it undoes the subscriptions made above.
            this.Unloaded -= ControlUnloaded;
            this.Unloaded += ControlUnloaded;

            // Components are reset before the column visibility is set from the current settings.
            UpdateComponents();

            SetMolarMassVisibility();
        }

        void PackagePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Re-subscribes to the package's current Chromatograms collection, removing first so
            // the handler is not added twice.
            _chromatogramPackage.Chromatograms.CollectionChanged -= ChromatogramsCollectionChanged;
            _chromatogramPackage.Chromatograms.CollectionChanged += ChromatogramsCollectionChanged;

            // Called with null arguments because the handler ignores them and only resets
            // components.
            ChromatogramsCollectionChanged(null, null);
        }

        void ControlUnloaded(object sender, RoutedEventArgs e)
        {
            // Saves settings, then removes every handler that UserControl_Loaded and the
            // Components getter attached.
            Properties.Settings.Default.Save();

            if(_settings != null)
                _settings.PropertyChanged -= SettingsChanged;

            if (_components != null)
            {
                foreach (var peakWrapper in _components)
                {
                    peakWrapper.PropertyChanged -= PeakPropertyChanged;
                }
            }

            // A package cleared by Clear has nothing left to unsubscribe.
            if (_chromatogramPackage == null)
                return;

            _chromatogramPackage.Chromatograms.CollectionChanged -= ChromatogramsCollectionChanged;
            _chromatogramPackage.PropertyChanged -= PackagePropertyChanged;

            // Mirrors the subscriptions in UserControl_Loaded for the package's current channels
            // and peaks.
            foreach (var channel in _chromatogramPackage.Chromatogram.Channels)
            {
                channel.Peaks.CollectionChanged -= PeaksCollectionChanged;
                        
                foreach (Peak nPeak in channel.Peaks)
                {
                    nPeak.PropertyChanged -= NativePeakPropertyChanged;
                }
            }
        }

        void NativePeakPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
             // Any change to a native peak resets the wrappers, which are rebuilt from the peaks
             // on the next read.
             UpdateComponents();   
        }

        void PeaksCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
             // Peaks added to or removed from a channel change the named-peak list, so it is
             // reset.
             UpdateComponents();   
        }

        void UpdateComponents()
        {
             // Same effect as RefreshComponents: drop the cache and raise Components.
             _components = null;
            this.Raise(PropertyChanged, p => p.Components);
        }

        private void CommandEdit_Reference_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (Settings == null)
            {
                e.CanExecute = false;
                return;
            }

            // Editing is possible only when a reference name is set.
            e.CanExecute = !string.IsNullOrEmpty(Settings.ReferenceName);
        }

        private void CommandEdit_Reference_Execurte(object sender, ExecutedRoutedEventArgs e)
        {
            if (Settings == null)
                return;

            if (Components == null)
                return;
            
            // The leading component's name, if any, is passed to the dialog; otherwise null is
            // passed.
            var leading = Components.FirstOrDefault(c => c.IsLeading);

            // The final delegate reports whether the selected reference is embedded, using the
            // name in Settings.
            EditorDialog.OpenDialog(Reference.Load(Settings.ReferenceName), Checkup.Process.Properties.Resources.Checkup, Checkup.Process.Properties.Resources.Reference_EmbeddedReferenceNames, Application.Current.MainWindow, leading == null ? null : leading.Name,
                () => Reference.IsEmbedded(Settings.ReferenceName));

            // After OpenDialog returns, the list is rebuilt so the wrappers pick up any edited
            // reference components.
            RefreshComponents();
        }

        private void CbReference_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A different reference changes the Component assigned to each peak, so the list is
            // rebuilt.
            RefreshComponents();
        }

        private void GasControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void LeadingComponent_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Re-raises Components without clearing the cache, so bindings re-read the same
            // wrappers after the leading component changes.
            this.Raise(PropertyChanged, p => p.Components);
        }

        private void selector_ExternalFilter(object sender, ChromatogramsFilterEventArgs e)
        {
            // Accepts chromatograms that are not methods and whose purpose string differs from the
            // string form of Baseline.
            e.Accepted = !e.Chromatogram.IsMethod && e.Chromatogram.Purpose != TypeDescriptor.GetConverter(typeof (ChromatogramPurpose)).ConvertToString(ChromatogramPurpose.Baseline);
        }

        private void chromatogram_Checked(object sender, EventArgs e)
        {
            // Stores the checked chromatograms as one string joined with Separator.
            Settings.ChromatogramsForCalc = string.Join(Separator.ToString(), CalcChromatogramsSelector.CheckedChromatograms);
        }

        private void selector_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Deferred through the dispatcher and applied only when the selector becomes visible;
            // an empty stored string splits into one empty entry.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                var selector = sender as ChromatogramsSelector;
                if (selector == null || !(bool) e.NewValue)
                    return;

                selector.CheckedChromatograms = Settings.ChromatogramsForCalc.Split(Separator);
            }));
            
        }

        private void LastCheckBox_OnChecked(object sender, RoutedEventArgs e)
        {
            var checkBox = sender as CheckBox;
            if (checkBox == null)
                return;

            // When checked, the latest baseline path is assigned later through the dispatcher,
            // while the selector is updated right away with the path held now.
            if (checkBox.IsChecked.GetValueOrDefault())
            {
                Dispatcher.BeginInvoke(new Action(() => Settings.BaseLineChromatogram = Checkup.Process.Helpers.BaseLineHelper.GetLatestBaseLine(ChromatogramPackage)));
            }
            BaseLineSelector.SelectChromatogramsByPath(new[] { Settings.BaseLineChromatogram });
        }

        private void BaseLineSelector_ExternalFilter(object sender, ChromatogramsFilterEventArgs e)
        {
            // Accepts only chromatograms whose purpose string equals the string form of Baseline,
            // compared by exact match.
            e.Accepted = string.Equals(e.Chromatogram.Purpose, TypeDescriptor.GetConverter(typeof (ChromatogramPurpose)).ConvertToString(ChromatogramPurpose.Baseline));
        }

        #region Signal Change Calc

        /// <summary>
        /// Interval for the signal-change calculation; the default is a zero TimeSpan.
        /// </summary>
        public TimeSpan SignalChangeInterval
        {
            get { return (TimeSpan)GetValue(SignalChangeIntervalProperty); }
            set { SetValue(SignalChangeIntervalProperty, value); }
        }

        public static readonly DependencyProperty SignalChangeIntervalProperty =
            DependencyProperty.Register("SignalChangeInterval", typeof(TimeSpan), typeof(CheckupProcessUI), new PropertyMetadata(default(TimeSpan)));

        private void SignalChangeChromatogram_Checked(object sender, EventArgs e)
        {
            // Same storage scheme as chromatogram_Checked, but for the signal-change list.
            Settings.ChromatogramsForSignalChangeCalc = string.Join(Separator.ToString(), CalcSignalChangeChromatogramsSelector.CheckedChromatograms);
        }

        private void SignalChangeSelectorVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                var selector = sender as ChromatogramsSelector;
                if (selector == null || !(bool)e.NewValue)
                    return;

                // Restores the signal-change selection from the string stored by
                // SignalChangeChromatogram_Checked.
                selector.CheckedChromatograms = Settings.ChromatogramsForSignalChangeCalc.Split(Separator);
            }));
        }

        #endregion

        private void CbModification_OnLoaded(object sender, RoutedEventArgs e)
        {
            var cb = sender as ComboBox;
            if (cb == null)
                return;

            // Watches ItemsSource changes on this combo box, and the direct call applies the rule
            // to the items it already has.
            DependencyPropertyDescriptor.FromProperty(ItemsControl.ItemsSourceProperty, typeof(ComboBox)).AddValueChanged(cb, ModificationsChanged);
            ModificationsChanged(cb, null);
        }

        void ModificationsChanged(object sender, EventArgs e)
        {
            var cb = sender as ComboBox;
            if (cb == null)
                return;

            // With no items the box is disabled; otherwise it is enabled only if some string item
            // is non-empty, so ["", "A"] enables it and ["", null] does not.
            if (cb.Items.Count == 0)
            {
                cb.IsEnabled = false;
                return;
            }
            cb.IsEnabled = !cb.Items.OfType<string>().All(string.IsNullOrEmpty);
            
            // Selects the first item when nothing is selected, even while the box is disabled.
            if (cb.SelectedIndex < 0)
                cb.SelectedIndex = 0;

        }

        #endregion

        #region ISingleEdit implementation

        public void Clear()
        {
            // Goes through the property setter, which clears the parser cache and stops before the
            // component refresh for null.
            ChromatogramPackage = null;
        }

        private void BaseLineSelector_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var selector = sender as ChromatogramsSelector;
            if (selector == null)
                return;

            // Refreshes unless the new value is false, so the selector reloads each time it
            // becomes visible.
            if (e.NewValue is Boolean && (Boolean) e.NewValue == false)
                return;

            selector.Refresh(false);
        }

        #endregion

    }
}
