/*
 * Shows the chromatograms of one project in a data grid and lets the user search, filter by column
 * values, group, check and select them. A ProjectPath change looks up the project, builds
 * CompositeChromatogramsSource from it and wraps that in an AsyncCollection whose Filter and
 * Filled events are answered by AsyncFilter and AsyncFilled. AsyncFilter combines the external
 * filter, the search text or the combo filters, and the grouping rule. AsyncFilled applies the
 * pending selection held in _chromatogramsToSelect. Grid selection is written back into the
 * Chromatograms and SelectedChromatogram dependency properties while _isUpdating is set, so their
 * change callbacks do not feed it back into the grid.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Configuration;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using Welnovel.Converter.CommonTypes;
using Welnovel.Converter.CommonTypes.CommonPlugins;
using Welnovel.Converter.CommonTypes.Helpers;
using Welnovel.Converter.CommonTypes.Visual;
using Welnovel.Converter.Common.CommonControls.Grouping;
using Welnovel.Converter.Common.Helpers;
using Welnovel.Converter.Common.Properties;

namespace Welnovel.Converter.Common.CommonControls
{
    /// <summary>
    ///     Логика взаимодействия для ChromatogramsSelector.xaml
    /// </summary>
    public partial class ChromatogramsSelector : INotifyPropertyChanged
    {
        /// <summary>
        /// Maps a column header text, taken from a filter combo box's Tag, to the value chosen in
        /// it. CbFilterSelectionChanged clears it before adding an entry, so when it is filled
        /// through the combo boxes it holds at most one entry.
        /// </summary>
        private readonly Dictionary<string, string> _filters = new Dictionary<string, string>();
        /// <summary>
        /// Filter combo boxes currently in the visual tree. They are added on Loaded and removed on
        /// Unloaded, and ClearFilters resets their selection.
        /// </summary>
        private readonly List<ComboBox> _filterComboBoxes = new List<ComboBox>();
        private IGroupingRule _groupingRule;
        /// <summary>
        /// Set by BeginUpdate while the control writes its own Chromatograms and
        /// SelectedChromatogram values. SelectedChromatogramChanged and UpdateSelectedChromatograms
        /// return early while it is set, which breaks the grid → property → grid loop.
        /// </summary>
        private bool _isUpdating;
        /// <summary>
        /// Paths waiting to be selected once the grid has items. AsyncFilled and the Loaded handler
        /// read it. UpdateChromatograms overwrites it with the paths of the current grid selection.
        /// </summary>
        private string[] _chromatogramsToSelect;
        private ProjectBase _selectedProject;
        
        /// <summary>
        /// Фильтры
        /// </summary>
        internal Dictionary<string, string> Filters
        {
            get { return _filters; }
        }

        /// <summary>
        /// Очистить фильтры
        /// </summary>
        public void ClearFilters()
        {
            ClearFilters(null);
        }

        /// <summary>
        /// The combo box passed in keeps its selection, and all other registered combo boxes are
        /// reset. Setting SelectedIndex to -1 raises their SelectionChanged, which
        /// CbFilterSelectionChanged ignores because the index is negative.
        /// </summary>
        private void ClearFilters(ComboBox comboBox)
        {
            // Only a boxed true in Tag keeps the search text. CommandSearchExecuted sets it so a
            // running search does not erase its own text. A null or false Tag clears both the box
            // and _searchString.
            if (!(true.Equals(TbxSearch.Tag)))
            {
                TbxSearch.Text = string.Empty;
                _searchString = null;
            }
            _filters.Clear();
            foreach (var cb in _filterComboBoxes.Where(cb => !ReferenceEquals(cb, comboBox)))
            {
                cb.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Правило группировки
        /// </summary>
        public IGroupingRule GroupingRule
        {
            get { return _groupingRule; }
            private set
            {
                _groupingRule = value;
                RaisePropertyChanged("GroupingRule");
            }
        }

        /// <summary>
        /// Грид с хроматограммами
        /// </summary>
        public DataGrid ChromatogramsGrid
        {
            get { return GrdChromatograms; }
        }

        /// <summary>
        /// Колонка иконок превью
        /// </summary>
        public DataGridColumn ColumnPreview
        {
            get
            {
                return _columnPreview;
            }
        }

        /// <summary>
        /// Заголовок
        /// </summary>
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// Выбранная хроматограмма
        /// </summary>
        public string SelectedChromatogram
        {
            get { return (string)GetValue(SelectedChromatogramProperty); }
            set { SetValue(SelectedChromatogramProperty, value); }
        }

        /// <summary>
        /// A path set from outside selects that chromatogram in the grid. The callback is skipped
        /// while _isUpdating because UpdateChromatograms writes this property from the grid's own
        /// selection.
        /// </summary>
        private static void SelectedChromatogramChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var selector = d as ChromatogramsSelector;
            if (selector == null || selector._isUpdating) return;
            selector.SelectChromatogramsByPath(new[] { (string)e.NewValue });
        }

        /// <summary>
        /// Нужны ли чекбоксы для отметки хроматограмм
        /// </summary>
        public bool IsCheckingActive
        {
            get { return (bool)GetValue(IsCheckingActiveProperty); }
            set { SetValue(IsCheckingActiveProperty, value); }
        }

        /// <summary>
        /// Нужны ли чекбоксы для отметки хроматограмм 2
        /// </summary>
        public bool IsCheckingActive2
        {
            // Reads and writes SelectedColumn's visibility directly, without a dependency
            // property, so setting it does not change SelectionCheckBoxActive and cannot be bound.
            get { return SelectedColumn.Visibility == Visibility.Visible; }
            set
            {
                SelectedColumn.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Shows or hides ChackedColumn to match IsCheckingActive. The row and header check boxes
        /// live in that column.
        /// </summary>
        private static void IsCheckingActiveChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var cs = d as ChromatogramsSelector;
            if (cs == null) return;
            cs.ChackedColumn.Visibility = cs.IsCheckingActive ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Shows or hides SelectedColumn to match SelectionCheckBoxActive, the same column
        /// IsCheckingActive2 toggles.
        /// </summary>
        private static void SelectionCheckBoxActiveChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var cs = d as ChromatogramsSelector;
            if (cs == null) return;
            cs.SelectedColumn.Visibility = cs.SelectionCheckBoxActive ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Нужны ли чекбоксы для отметки хроматограмм 2
        /// </summary>
        public bool SelectionCheckBoxActive
        {
            get { return (bool)GetValue(SelectionCheckBoxActiveProperty); }
            set { SetValue(SelectionCheckBoxActiveProperty, value); }
        }

        private static void DateGroupVisibilityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var cs = d as ChromatogramsSelector;
            if (cs == null) return;
            var visibility = (Visibility)e.NewValue;
            cs.GroupingControl.Visibility = visibility;
        }

        /// <summary>
        /// Нужно ли показывать блок группировок
        /// </summary>
        public Visibility DateGroupVisibility
        {
            get { return (Visibility)GetValue(DateGroupVisibilityProperty); }
            set { SetValue(DateGroupVisibilityProperty, value); }
        }

        private static void ProjectVisibilityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var cs = d as ChromatogramsSelector;
            if (cs == null) return;
            var visibility = (Visibility)e.NewValue;
            cs.ProjectSelector.Visibility = visibility;
        }

        /// <summary>
        /// Нужно ли показывать блок проектов
        /// </summary>
        public Visibility ProjectVisibility
        {
            get { return (Visibility)GetValue(ProjectVisibilityProperty); }
            set { SetValue(ProjectVisibilityProperty, value); }
        }

        /// <summary>
        /// Copies all eight column visibility properties onto their columns, whichever property
        /// changed, and ignores the event args. This is why the Loaded handler can call it with
        /// empty args to apply the current values at once.
        /// </summary>
        private static void ColumnVisibilityChanged(DependencyObject dp, DependencyPropertyChangedEventArgs e)
        {
            var cs = dp as ChromatogramsSelector;
            if (cs == null) return;
            cs._columnNumber.Visibility = cs.ColumnNumberVisibility;
            cs._columnDate.Visibility = cs.ColumnDateVisibility;
            cs._columnSample.Visibility = cs.ColumnSampleVisibility;
            cs._columnAnalyst.Visibility = cs.ColumnAnalystVisibility;
            cs._columnPurpose.Visibility = cs.ColumnPurposeVisibility;
            cs._columnFile.Visibility = cs.ColumnFileVisibility;
            cs._columnComments.Visibility = cs.ColumnCommentsVisibility;
            cs._columnIsReject.Visibility = cs.ColumnIsRejectVisibility;
        }

        /// <summary>
        /// Нужна ли колонка проектов
        /// </summary>
        public Visibility ColumnProjectVisibility
        {
            get { return (Visibility)GetValue(ColumnProjectVisibilityProperty); }
            set { SetValue(ColumnProjectVisibilityProperty, value); }
        }

        /// <summary>
        /// Нужна ли колонка номера
        /// </summary>
        public Visibility ColumnNumberVisibility
        {
            get { return (Visibility)GetValue(ColumnNumberVisibilityProperty); }
            set { SetValue(ColumnNumberVisibilityProperty, value); }
        }

        /// <summary>
        /// Нужна ли колонка даты
        /// </summary>
        public Visibility ColumnDateVisibility
        {
            get { return (Visibility)GetValue(ColumnDateVisibilityProperty); }
            set { SetValue(ColumnDateVisibilityProperty, value); }
        }

        /// <summary>
        /// Нужна ли колонка типа пробы
        /// </summary>
        public Visibility ColumnSampleVisibility
        {
            get { return (Visibility)GetValue(ColumnSampleVisibilityProperty); }
            set { SetValue(ColumnSampleVisibilityProperty, value); }
        }

        /// <summary>
        /// Нужна ли колонка аналитика
        /// </summary>
        public Visibility ColumnAnalystVisibility
        {
            get { return (Visibility)GetValue(ColumnAnalystVisibilityProperty); }
            set { SetValue(ColumnAnalystVisibilityProperty, value); }
        }

        /// <summary>
        /// Нужна ли колонка назначения
        /// </summary>
        public Visibility ColumnPurposeVisibility
        {
            get { return (Visibility)GetValue(ColumnPurposeVisibilityProperty); }
            set { SetValue(ColumnPurposeVisibilityProperty, value); }
        }

        /// <summary>
        /// Нужна ли колонка имени файла
        /// </summary>
        public Visibility ColumnFileVisibility
        {
            get { return (Visibility)GetValue(ColumnFileVisibilityProperty); }
            set { SetValue(ColumnFileVisibilityProperty, value); }
        }

        /// <summary>
        /// Visibility of the comments column. ColumnVisibilityChanged applies it.
        /// </summary>
        public Visibility ColumnCommentsVisibility
        {
            get { return (Visibility)GetValue(ColumnCommentsVisibilityProperty); }
            set { SetValue(ColumnCommentsVisibilityProperty, value); }
        }

        /// <summary>
        /// Visibility of the reject flag column. ColumnVisibilityChanged applies it.
        /// </summary>
        public Visibility ColumnIsRejectVisibility
        {
            get { return (Visibility)GetValue(ColumnIsRejectVisibilityProperty); }
            set { SetValue(ColumnIsRejectVisibilityProperty, value); }
        }

        /// <summary>
        /// Режим выделения
        /// </summary>
        public DataGridSelectionMode SelectionMode
        {
            get { return (DataGridSelectionMode)GetValue(SelectionModeProperty); }
            set { SetValue(SelectionModeProperty, value); }
        }

        /// <summary>
        /// Ограничение количества выделяемых хроматограмм
        /// </summary>
        public int MaxSelectedCount
        {
            // Upper limit enforced in GrdChromatograms_OnSelectionChanged by deselecting items
            // from the end of SelectedItems. The default int.MaxValue means no trimming.
            get { return (int)GetValue(MaxSelectedCountProperty); }
            set { SetValue(MaxSelectedCountProperty, value); }
        }

        /// <summary>
        /// Путь до проекта
        /// </summary>
        public string ProjectPath
        {
            get { return (string)GetValue(ProjectPathProperty); }
            set { SetValue(ProjectPathProperty, value); }
        }

        /// <summary>
        /// The old grouping is reverted first, because its rule was built against the previous
        /// project. The project comes from PluginsManager by path. When that yields null for a
        /// non-empty path, a second lookup goes through the plugin returned by GetPluginById.
        /// Assigning SelectedProject closes the previously held project, then the composite source
        /// and its AsyncCollection are rebuilt for the new one, or left empty when no project was
        /// found.
        /// </summary>
        private static void ProjectPathChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var chromatogramSelector = (ChromatogramsSelector)dependencyObject;
            chromatogramSelector.ResetGrouping();
            var project = PluginsManager.Instance.GetProjectByPath(chromatogramSelector.ProjectPath);
            if (project == null && !string.IsNullOrEmpty(chromatogramSelector.ProjectPath))
            {
                IConverterPlugin plugin = PluginsManager.Instance.GetPluginById(3);
                if (plugin != null)
                {
                    project = plugin.GetProjectByPath(chromatogramSelector.ProjectPath);
                }
            }
            chromatogramSelector.SelectedProject = project;
            chromatogramSelector.CreateCompositeChromatogramsSource();
        }

        /// <summary>
        /// A rule that adjusted this control gets to undo its own changes before it is dropped.
        /// This has to happen while GroupingRule still holds that rule, so it must come before any
        /// new rule is assigned.
        /// </summary>
        private void ResetGrouping()
        {
            var selectorAdjustingGroupingRule = GroupingRule as ISelectorAdjustingGroupingRule;
            if (selectorAdjustingGroupingRule != null)
            {
                selectorAdjustingGroupingRule.RevertAdjustments(this);
            }
            GroupingRule = null;
        }

        /// <summary>
        /// Выбранные хроматограммы
        /// </summary>
        public IEnumerable<ChromatogramBase> Chromatograms
        {
            get { return (IEnumerable<ChromatogramBase>)GetValue(ChromatogramsProperty); }
            set { SetValue(ChromatogramsProperty, value); }
        }

        /// <summary>
        /// Each new collection that raises CollectionChanged gets a handler that re-syncs the grid
        /// selection. Handlers attached to earlier collections stay subscribed, but the Equals
        /// check makes them return once another collection is current.
        /// </summary>
        private static void ChromatogramsChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var selector = dependencyObject as ChromatogramsSelector;
            if (selector == null) return;
            var notifyCollectionChanged = e.NewValue as INotifyCollectionChanged;
            if (notifyCollectionChanged != null)
            {
                notifyCollectionChanged.CollectionChanged += (sender, eventArgs) => {
                    if (!Equals(sender, selector.Chromatograms)) return;
                    UpdateSelectedChromatograms(selector);
                };
            }
            // Syncs the grid with the new value right away, whether or not it raises collection
            // events.
            UpdateSelectedChromatograms(selector);
        }

        private static void AccentuatedChromatogramChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var selector = dependencyObject as ChromatogramsSelector;
            if (selector == null) return;
            // Re-runs the grid's layout when the accentuated path changes.
            selector.GrdChromatograms.UpdateLayout();
        }

        /// <summary>
        /// Хроматограмма, которая выделяется отдельно
        /// </summary>
        public string AccentuatedChromatogram
        {
            get { return (string)GetValue(AccentuatedChromatogramProperty); }
            set { SetValue(AccentuatedChromatogramProperty, value); }
        }

        /// <summary>
        /// Отображать ли колонку с типом проекта
        /// </summary>
        public Visibility ProjectTypeVisibility
        {
            get { return (Visibility)GetValue(ProjectTypeVisibilityProperty); }
            set { SetValue(ProjectTypeVisibilityProperty, value); }
        }

        /// <summary>
        /// Настройки
        /// </summary>
        public ApplicationSettingsBase Settings
        {
            get
            {
                return (ApplicationSettingsBase)GetValue(SettingsProperty);
            }
            set
            {
                SetValue(SettingsProperty, value);
            }
        }
        /// <summary>
        /// Предварительно отсортированная группа
        /// </summary>
        public string PresortedColumnName
        {
            get
            {
                return (string)GetValue(PresortedColumnNameProperty);
            }
            set
            {
                SetValue(PresortedColumnNameProperty, value);
            }
        }

        /// <summary>
        /// Имя контрола для сохранения настроек
        /// </summary>
        public string StorageName
        {
            get
            {
                return (string)GetValue(StorageNameProperty);
            }
            set
            {
                SetValue(StorageNameProperty, value);
            }
        }

        /// <summary>
        /// Нужна ли поисковая строка
        /// </summary>
        public Visibility SearchVisibility
        {
            get { return (Visibility)GetValue(SearchVisibilityProperty); }
            set { SetValue(SearchVisibilityProperty, value); }
        }

        /// <summary>
        /// Нужны ли вкладки с фильтрами
        /// </summary>
        public Visibility FilterVisibility
        {
            get { return (Visibility)GetValue(FilterVisibilityProperty); }
            set { SetValue(FilterVisibilityProperty, value); }
        }

        /// <summary>
        /// Обновить список хроматограмм
        /// </summary>
        /// <param name="fullRefresh">Перечитать хроматограммы проекта</param>
        public void Refresh(bool fullRefresh = false)
        {
            // A full refresh makes the project reload its chromatograms and builds a new composite
            // source, and with it a new AsyncCollection. Without a project it returns before the
            // plain refresh too. Either way the displayed collection is then refreshed, which
            // re-runs AsyncFilter over the items.
            if (fullRefresh)
            {
                if (SelectedProject == null) return;
                SelectedProject.ResetChromatograms();
                CompositeChromatogramsSource = null;
                CreateCompositeChromatogramsSource();
            }
            if (ChromatogramsAsync == null) return;
            ChromatogramsAsync.Refresh();
        }

        /// <summary>
        /// Выделить хроматограммы по путям
        /// </summary>
        /// <param name="chromatograms">Пути хроматограмм</param>
        public void SelectChromatogramsByPath(string[] chromatograms)
        {
            // Stored before the checks, so a null or empty request also replaces any older pending
            // selection that AsyncFilled or Loaded would otherwise apply later.
            _chromatogramsToSelect = chromatograms;
            if (chromatograms == null) return;
            if (!chromatograms.Any()) return;
            SelectChromatograms(GetSource(), chromatograms);
        }

        /// <summary>
        /// The grid's ItemsSource may be a typed sequence or an ICollectionView over one. For a
        /// view its SourceCollection is used. Any other source gives null, which makes
        /// SelectChromatograms only scroll.
        /// </summary>
        private IEnumerable<ChromatogramBase> GetSource()
        {
            var source = GrdChromatograms.ItemsSource as IEnumerable<ChromatogramBase>;
            if (source == null)
            {
                var view = GrdChromatograms.ItemsSource as ICollectionView;
                if (view != null)
                {
                    source = view.SourceCollection as IEnumerable<ChromatogramBase>;
                }
            }
            return source;
        }

        /// <summary>
        /// Selects the chromatograms whose paths are listed. It needs a project and blocks until
        /// the project signals Initialized. With no source or no paths it only scrolls. Path
        /// matching uses string array Contains, so it is exact and case-sensitive, unlike the
        /// case-insensitive matching used for checking.
        /// </summary>
        private void SelectChromatograms(IEnumerable<ChromatogramBase> source, string[] chromatograms)
        {
            if (SelectedProject == null) return;
            SelectedProject.ChromatogramsExt.Any();
            // WaitOne has no timeout, so the calling thread, usually the UI thread, waits here
            // until the project sets Initialized.
            SelectedProject.Initialized.WaitOne();
            // An empty grid has nothing to select or scroll to.
            if (GrdChromatograms.Items.Count == 0) return;
            if (source == null || chromatograms == null)
            {
                ScrollToSelected();
                return;
            }
            // Snapshot of the source so the Where and FirstOrDefault below do not enumerate a
            // collection that changes as selection changes.
            var items = source.ToArray();
            if (SelectionMode == DataGridSelectionMode.Single)
            {
                // Single mode picks the first item in source order whose path is listed. With no
                // match, SelectedItem becomes null and the selection is cleared.
                GrdChromatograms.SelectedItem = items.FirstOrDefault(chm => chromatograms.Contains(chm.Path));
            }
            else if (chromatograms.Length != GrdChromatograms.SelectedItems.Count
                     || !chromatograms.All(ch => GrdChromatograms.SelectedItems.OfType<ChromatogramBase>().Any(chrom => chrom.Path == ch)))
            {
                // Extended mode rebuilds the selection only when the count differs or a requested
                // path is not selected. For example, requesting {a, b} while exactly a and b are
                // selected skips the rebuild. The handler is detached so Clear and each Add do not
                // trim and write back one item at a time. UpdateChromatograms then writes the
                // result once.
                GrdChromatograms.SelectionChanged -= GrdChromatograms_OnSelectionChanged;
                try
                {
                    GrdChromatograms.SelectedItems.Clear();
                    foreach (var chromatogram in items.Where(chm => chromatograms.Contains(chm.Path)))
                    {
                        GrdChromatograms.SelectedItems.Add(chromatogram);
                    }
                }
                finally
                {
                    GrdChromatograms.SelectionChanged += GrdChromatograms_OnSelectionChanged;
                }
                UpdateChromatograms(GrdChromatograms);
            }
            // Scrolls even when the selection was already correct, so the selected rows come into
            // view after a refill.
            ScrollToSelected();
        }

        /// <summary>
        /// Mirrors the Chromatograms property into the grid selection. The grid is cleared first,
        /// then only items currently in Items, after filtering, that are Equal to an entry are
        /// selected. Entries filtered out of the grid stay unselected.
        /// </summary>
        private static void UpdateSelectedChromatograms(ChromatogramsSelector thisSelector)
        {
            if (thisSelector == null) return;
            if (thisSelector._isUpdating) return;
            if (thisSelector.SelectionMode == DataGridSelectionMode.Extended)
            {
                thisSelector.GrdChromatograms.SelectedItems.Clear();
            }
            else
            {
                thisSelector.GrdChromatograms.SelectedItem = null;
            }
            var chromatograms = thisSelector.Chromatograms;
            if (chromatograms == null) return;
            // Copied to a list because a value written by UpdateChromatograms is a lazy Cast over
            // the grid's live SelectedItems, which the loop below changes.
            chromatograms = chromatograms.ToList();
            foreach (var item in thisSelector.GrdChromatograms.Items.OfType<ChromatogramBase>().Cast<object>().Where(item => chromatograms.Contains(item)))
            {
                thisSelector.GrdChromatograms.SelectedItems.Add(item);
            }
            thisSelector.ScrollToSelected();
        }

        public ChromatogramsSelector()
        {
            // The single-argument Timer starts disabled, and Search arms it. Its callback runs on
            // a thread pool thread, so the search is marshalled onto the GUI dispatcher before it
            // touches controls.
            _searchTimer = new Timer(state => GuiDispatcher.Invoke(new Action(() => CommandSearchExecuted(null, null)), DispatcherPriority.Normal));
            InitializeComponent();

            if (Application.Current != null)
            {
                // Removing before adding keeps this instance's handler subscribed at most once, so
                // settings are saved once per instance on application exit.
                Application.Current.Exit -= SaveSettings;
                Application.Current.Exit += SaveSettings;
            }

        }

        /// <summary>
        /// Debounces typing. Each call restarts a one-shot 1000 ms timer, since a period of 0 means
        /// no repeat. Typing "a" and then "b" 300 ms later gives one search 1000 ms after "b",
        /// using the text "ab".
        /// </summary>
        private void Search(string text)
        {
            _searchString = text;
            _searchTimer.Change(1000, 0);
        }

        /// <summary>
        /// Settings are saved on application exit. Any exception is swallowed so a failed save does
        /// not interrupt shutdown.
        /// </summary>
        private void SaveSettings(object sender, ExitEventArgs exitEventArgs)
        {
            try
            {
                if (Settings != null)
                {
                    Settings.Save();
                }
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// True when any listed property contains the text as a case-insensitive substring. For
        /// example, "bl" matches a Sample of "Blank". Null or empty properties never match.
        /// </summary>
        private bool SearchFilter(ChromatogramBase chromatogram, string searchText)
        {
            return EnumerateChromatogramProps(chromatogram).Any(p => !string.IsNullOrEmpty(p)
                                                                            && p.IndexOf(searchText, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        /// <summary>
        /// The order here is also the column order of the tab-separated text copied by
        /// CommandCopyExecuted. Date and Volume are formatted with the current culture, so the
        /// search matches the text as the user sees it. IsReject becomes the localized reject text
        /// or an empty string.
        /// </summary>
        private IEnumerable<string> EnumerateChromatogramProps(ChromatogramBase chromatogram)
        {
            yield return chromatogram.Number.Value;
            yield return chromatogram.Analyst;
            yield return chromatogram.Comments;
            yield return chromatogram.MethodParent;
            yield return chromatogram.Purpose;
            yield return chromatogram.Sample;
            yield return chromatogram.SamplingPlace;
            yield return chromatogram.Date.ToString(CultureInfo.CurrentCulture);
            yield return chromatogram.IsReject ? Properties.Resources.Chromatogram_IsReject : "";
            yield return chromatogram.Volume.ToString(CultureInfo.CurrentCulture);
            yield return chromatogram.CalcType.Name;
        }

        /// <summary>
        /// Keeps the selection within MaxSelectedCount, then publishes it. The handler unhooks
        /// itself during trimming because each deselection raises SelectionChanged again.
        /// </summary>
        private void GrdChromatograms_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var dataGrid = sender as DataGrid;
            if (dataGrid == null) return;
            dataGrid.SelectionChanged -= GrdChromatograms_OnSelectionChanged;
            try
            {
                // Items beyond MaxSelectedCount are removed from the end of SelectedItems. If the
                // last item has no generated row, for example because it is virtualised out of
                // view, it is removed from SelectedItems directly.
                while (dataGrid.SelectedItems.Count > MaxSelectedCount)
                {
                    var item = dataGrid.SelectedItems.OfType<ChromatogramBase>().LastOrDefault();
                    if (item != null)
                    {
                        var row = dataGrid.ItemContainerGenerator.ContainerFromItem(item) as DataGridRow;
                        if (row != null)
                        {
                            row.IsSelected = false;
                            foreach (var cell in dataGrid.SelectedCells.Where(c => Equals(c.Item, item)))
                            {
                                dataGrid.SelectedCells.Remove(cell);
                            }
                        }
                        else
                        {
                            dataGrid.SelectedItems.Remove(item);
                        }
                    }
                }
            }
            finally
            {
                dataGrid.SelectionChanged += GrdChromatograms_OnSelectionChanged;
            }
            // The trimmed selection is pushed into the Chromatograms and SelectedChromatogram
            // properties.
            UpdateChromatograms(dataGrid);

            // Brings the select-all check box in line with the new selection.
            UpdateSelectedTotal();
        }

        /// <summary>
        /// Writes the grid selection into the dependency properties inside BeginUpdate and
        /// EndUpdate, so their change callbacks do not re-select the grid. Nothing is written while
        /// the async collection is clearing. Chromatograms becomes a lazy view over SelectedItems.
        /// The paths are kept in _chromatogramsToSelect so the same rows are chosen again after a
        /// refill.
        /// </summary>
        private void UpdateChromatograms(DataGrid dataGrid)
        {
            if (ChromatogramsAsync.IsClearing) return;
            if (dataGrid == null) return;
            BeginUpdate();
            try
            {
                SetValue(ChromatogramsProperty, dataGrid.SelectedItems.Cast<ChromatogramBase>());
                _chromatogramsToSelect = Chromatograms.Select(ch => ch.Path).ToArray();
                // With an empty selection SelectedChromatogram keeps its previous value. Otherwise
                // it becomes the first selected path; selecting rows p1 then p2 gives p1.
                if (!Chromatograms.Any()) return;
                SetValue(SelectedChromatogramProperty, _chromatogramsToSelect.FirstOrDefault());
            }
            finally
            {
                EndUpdate();
            }
        }

        /// <summary>
        /// A single flag, not a counter. One EndUpdate ends updating even after nested BeginUpdate
        /// calls.
        /// </summary>
        public void BeginUpdate()
        {
            _isUpdating = true;
        }

        public void EndUpdate()
        {
            _isUpdating = false;
        }

        /// <summary>
        /// If the project has gained chromatograms since the displayed collection was built, the
        /// source is rebuilt. The pending paths are saved first and restored afterwards in case the
        /// rebuild changed them. Column visibilities are then applied and the pending selection is
        /// made.
        /// </summary>
        private void ChromatogramsSelector_OnLoaded(object sender, RoutedEventArgs e)
        {
            var chromatogramsToSelect = _chromatogramsToSelect;
            if (SelectedProject != null && ChromatogramsAsync != null && SelectedProject.ChromatogramsExt.Count > ChromatogramsAsync.Source.Count)
            {
                CreateCompositeChromatogramsSource();
                _chromatogramsToSelect = chromatogramsToSelect;
            }
            ColumnVisibilityChanged(this, new DependencyPropertyChangedEventArgs());
            SelectChromatograms(GetSource(), chromatogramsToSelect);
        }

        /// <summary>
        /// Внешний фильтр
        /// </summary>
        public event ChromatogramsFilterEventHandler ExternalFilter;

        /// <summary>
        /// Captures the items and the selection now, then scrolls later at Normal priority after a
        /// layout pass, so the rows exist. It scrolls to the first and then the last selected item
        /// to bring both ends of the selection into view where it fits. With no selection both
        /// calls scroll to the last item. An empty or missing collection does nothing.
        /// </summary>
        private void ScrollToSelected()
        {
            if (_chromatogramsAsync == null || _chromatogramsAsync.Count == 0) return;
            var items = _chromatogramsAsync.ToArray();
            var selectedItems = GrdChromatograms.SelectedItems.Count > 0 ? GrdChromatograms.SelectedItems.Cast<ChromatogramBase>().ToList() : new List<ChromatogramBase>();
            var firstSelected = selectedItems.FirstOrDefault();
            var lastSelected = selectedItems.LastOrDefault();
            GuiDispatcher.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action) delegate
            {
                GrdChromatograms.UpdateLayout();
                GrdChromatograms.ScrollIntoView(firstSelected ?? items[items.Length - 1], null);
                GrdChromatograms.ScrollIntoView(lastSelected ?? items[items.Length - 1], null);
            });
        }

        private void ProjectSelected(ProjectBase obj)
        {
            // Only announces a SelectedProject change; the argument is not read.
            RaisePropertyChanged("SelectedProject");
        }

        /// <summary>
        /// Выбранный проект
        /// </summary>
        public ProjectBase SelectedProject
        {
            get
            {
                return _selectedProject;
            }
            // The held project is closed before the new value is stored, even when the same
            // instance is assigned again. No PropertyChanged is raised here.
            set
            {
                if (_selectedProject != null)
                {
                    _selectedProject.Close();
                }
                _selectedProject = value;
            }
        }

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Событие возникает при изменении свойств
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Invokes the PropertyChanged event in the appropriate context.
        /// </summary>
        /// <param name="propertyName">Name of the property that was changed.</param>
        [Localizable(false)]
        protected virtual void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        /// <summary>
        /// Current search text. While it is non-empty, AsyncFilter uses it instead of the combo
        /// filters. Search sets it and ClearFilters resets it.
        /// </summary>
        private string _searchString;

        /// <summary>
        /// One-shot debounce timer. Search arms it and its callback runs CommandSearchExecuted.
        /// </summary>
        private readonly Timer _searchTimer;

        /// <summary>
        /// Applies one column filter. TextChanged is unhooked so that ClearFilters emptying the
        /// search box does not start a new debounced search; the finally block re-hooks it even on
        /// the early returns. A negative index comes from ClearFilters resetting this box and is
        /// ignored. The other combo boxes are reset, so only one column filter is active at a time.
        /// </summary>
        private void CbFilterSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                TbxSearch.TextChanged -= SearchTextChanged;
                var comboBox = sender as ComboBox;
                if (comboBox == null) return;
                if (comboBox.SelectedIndex < 0) return;
                ClearFilters(comboBox);
                // Tag holds the column header text. AsyncFilter compares it with the localized
                // header resources to choose the property to test.
                var column = (string)comboBox.Tag;
                _filters[column] = (string)comboBox.SelectedItem;
                if (GrdChromatograms.ItemsSource == null) return;
                GrdChromatograms.CancelEdit();
    #region Отладка
                GrdChromatograms.CancelEdit();
    #endregion
                ChromatogramsAsync.Refresh();
            }
            finally
            {
                TbxSearch.TextChanged += SearchTextChanged;
            }
        }

        /// <summary>
        /// Each time a drop-down opens, ItemsSource is bound again to the current project through
        /// FilterConverter, with the parent's DataContext as the converter parameter. IsAsync keeps
        /// the UI responsive while the values are produced.
        /// </summary>
        private void CbFilterDropDownOpened(object sender, EventArgs e)
        {
            if (SelectedProject == null) return;
            var comboBox = sender as ComboBox;
            if (comboBox == null) return;
            var binding = new Binding
            {
                Source = SelectedProject,
                Converter = new FilterConverter(),
                ConverterParameter = ((FrameworkElement) comboBox.Parent).DataContext,
                IsAsync = true
            };
            comboBox.SetBinding(ItemsControl.ItemsSourceProperty, binding);
        }

        /// <summary>
        /// Loaded can fire more than once for the same element, so the Contains check keeps the
        /// list free of duplicates.
        /// </summary>
        private void FilterComboBoxLoaded(object sender, RoutedEventArgs e)
        {
            var comboBox = sender as ComboBox;
            if (comboBox == null) return;
            if (_filterComboBoxes.Contains(comboBox)) return;
            _filterComboBoxes.Add(comboBox);
        }

        /// <summary>
        /// Removed on Unloaded so ClearFilters does not touch combo boxes that have left the tree.
        /// A later Loaded adds it back.
        /// </summary>
        private void FilterComboBoxUnloaded(object sender, RoutedEventArgs e)
        {
            var comboBox = sender as ComboBox;
            if (comboBox == null) return;
            _filterComboBoxes.Remove(comboBox);
        }

        /// <summary>
        /// Ticking one row's check box applies its state to every selected row except the
        /// accentuated chromatogram, so several rows can be checked at once. When the view is
        /// sorted by IsChecked, a Refresh(false) is posted to the dispatcher so the list re-sorts
        /// after this event has finished.
        /// </summary>
        private void ChromatogramChecked(object sender, RoutedEventArgs e)
        {
            var checkBox = sender as CheckBox;
            if (checkBox == null) return;
            foreach (var ch in GrdChromatograms.SelectedItems.OfType<ChromatogramBase>().Where(ch => !string.Equals(ch.Path, AccentuatedChromatogram, StringComparison.InvariantCultureIgnoreCase)))
            {
                ch.IsChecked = checkBox.IsChecked ?? false;
            }
            RaiseChromatogramChecked();

            var view = CollectionViewSource.GetDefaultView(GrdChromatograms.ItemsSource);
            if (view == null) return;
            if (view.SortDescriptions.Any(sd => sd.PropertyName == "IsChecked"))
            {
                GuiDispatcher.Dispatcher.BeginInvoke(new Action<bool>(Refresh), false);
            }
            UpdateHeaderCheckBox();
        }

        /// <summary>
        /// Three states: false when no row is checked, true when all are, null otherwise. The
        /// second test wins on an empty grid: 0 checked equals 0 items, so the box shows true. Its
        /// Checked and Unchecked handlers are detached while setting, because HeaderCheckBoxChecked
        /// would otherwise overwrite every row.
        /// </summary>
        private void UpdateHeaderCheckBox()
        {
            if (_headerCheckBox == null) return;
            var items = GrdChromatograms.Items.OfType<ChromatogramBase>().ToArray();
            var checkedCount = items.Count(ch => ch.IsChecked);
            bool? checkValue = null;
            if (checkedCount == 0)
                checkValue = false;
            if (checkedCount == items.Length)
                checkValue = true;
            _headerCheckBox.Checked -= HeaderCheckBoxChecked;
            _headerCheckBox.Unchecked -= HeaderCheckBoxChecked;
            try
            {
                _headerCheckBox.SetValue(ToggleButton.IsCheckedProperty, checkValue);
                _headerCheckBox.IsChecked = checkValue;
            }
            finally
            {
                _headerCheckBox.Checked += HeaderCheckBoxChecked;
                _headerCheckBox.Unchecked += HeaderCheckBoxChecked;
            }
        }

        /// <summary>
        /// Raised once after rows change check state through a row or header check box. The
        /// CheckedChromatograms setter does not raise it.
        /// </summary>
        public event EventHandler OnChromatogramChecked;

        protected virtual void RaiseChromatogramChecked()
        {
            var handler = OnChromatogramChecked;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Отмеченные хроматограммы
        /// </summary>
        public IEnumerable<string> CheckedChromatograms
        {
            // A lazy query over the whole composite source, not just the filtered rows. Its result
            // reflects IsChecked at the moment it is enumerated.
            get
            {
                return CompositeChromatogramsSource != null
                    ? (from chromatogram in CompositeChromatogramsSource where chromatogram.IsChecked select chromatogram.Path)
                    : new string[0];
            }
            // Unchecks everything, then checks chromatograms whose path equals a given path
            // ignoring case. A path listed twice just sets true twice. A null value leaves all
            // unchecked and returns before the header box and PropertyChanged are updated.
            set
            {
                if (CompositeChromatogramsSource == null) return;
                foreach (var ch in CompositeChromatogramsSource)
                {
                    ch.IsChecked = false;
                }
                if (value == null) return;
                foreach (var chromatogramPath in from chromatogram in CompositeChromatogramsSource
                                                 from chromatogramPath in value
                                                 where string.Equals(chromatogram.Path, chromatogramPath, StringComparison.InvariantCultureIgnoreCase)
                                                 select chromatogram)
                {
                    chromatogramPath.IsChecked = true;
                }
                UpdateHeaderCheckBox();
                RaisePropertyChanged("CheckedChromatograms");
            }
        }

        /// <summary>
        /// Источник данных - список хроматограмм со всех проектов
        /// </summary>
        public ObservableCollection<ChromatogramBase> CompositeChromatogramsSource
        {
            get { return _compositeChromatogramsSource; }
            // Every assignment creates a new AsyncCollection over the value, so the displayed
            // collection follows the source.
            private set
            {
                _compositeChromatogramsSource = value;
                ChromatogramsAsync = new AsyncCollection<ChromatogramBase>(value);
                RaisePropertyChanged("CompositeChromatogramsSource");
            }
        }

        /// <summary>
        /// Источник данных - отображаемые хроматограммы
        /// </summary>
        public AsyncCollection<ChromatogramBase> ChromatogramsAsync
        {
            get { return _chromatogramsAsync; }
            // The old collection is disposed and unsubscribed so it no longer calls AsyncFilter or
            // AsyncFilled here. Handlers are attached to the new value unconditionally, so it must
            // not be null. Here it is only assigned from the CompositeChromatogramsSource setter,
            // which passes a new instance.
            private set
            {
                if (_chromatogramsAsync != null)
                {
                    _chromatogramsAsync.Dispose();
                    _chromatogramsAsync.Filter -= AsyncFilter;
                    _chromatogramsAsync.Filled -= AsyncFilled;
                }
                _chromatogramsAsync = value;
                _chromatogramsAsync.Filter += AsyncFilter;
                _chromatogramsAsync.Filled += AsyncFilled;
                RaisePropertyChanged("ChromatogramsAsync");
            }
        }

        /// <summary>
        /// Once the collection has finished filling, the grid has items, so the pending paths can
        /// be selected.
        /// </summary>
        private void AsyncFilled(AsyncCollection<ChromatogramBase> obj)
        {
            SelectChromatograms(GetSource(), _chromatogramsToSelect);
        }

        /// <summary>
        /// Decides whether a chromatogram is shown. An ExternalFilter handler can veto it first,
        /// and a null item is rejected. A non-empty search string replaces the combo filters
        /// entirely. The grouping rule then applies on top of either. For example, with a Sample
        /// filter "Blank", a chromatogram whose Sample is "Blank" passes unless the grouping rule
        /// excludes it.
        /// </summary>
        private bool AsyncFilter(ChromatogramBase chromatogram)
        {
            if (ExternalFilter != null)
            {
                var args = new ChromatogramsFilterEventArgs(chromatogram);
                ExternalFilter(this, args);
                if (!args.Accepted) return false;
            }

            var filtered = chromatogram != null;
            if (chromatogram != null)
            {
                if (!string.IsNullOrEmpty(_searchString))
                {
                    filtered = SearchFilter(chromatogram, _searchString);
                }
                else
                {
                    // Entries whose value is the localized "all" text impose nothing. Keys are
                    // matched against the localized column headers, the same text the combo boxes
                    // carry in Tag. Value comparisons are exact and case-sensitive.
                    foreach (var filter in _filters.Where(f => f.Value != Properties.Resources.Filter_All))
                    {
                        if (Properties.Resources.ColumnSample_Header == filter.Key && chromatogram.Sample != filter.Value)
                        {
                            filtered = false;
                        }
                        if (Properties.Resources.ColumnAnalyst_Header == filter.Key && chromatogram.Analyst != filter.Value)
                        {
                            filtered = false;
                        }
                        if (Properties.Resources.ColumnPurpose_Header == filter.Key && chromatogram.Purpose != filter.Value)
                        {
                            filtered = false;
                        }
                        if (Properties.Resources.ColumnComments_Header == filter.Key && chromatogram.Comments != filter.Value)
                        {
                            filtered = false;
                        }
                        if (Properties.Resources.ColumnIsReject_Header == filter.Key)
                        {
                            // The same text EnumerateChromatogramProps yields. Choosing the reject
                            // text keeps rejected chromatograms, and an empty value keeps the
                            // others.
                            var isRejectValue = chromatogram.IsReject ?  Properties.Resources.Chromatogram_IsReject : "";
// ReSharper disable once PossibleNullReferenceException
                            if (isRejectValue != filter.Value)
                            {
                                filtered = false;
                            }
                        }
                    }
                }

                if (GroupingRule != null && !GroupingRule.IsInGroup(chromatogram))
                    filtered = false;

            }
            return filtered;
        }

        /// <summary>
        /// The previous source is disposed when it supports that. Without a project an empty
        /// collection is still created, so ChromatogramsAsync is never left unset by this method.
        /// </summary>
        private void CreateCompositeChromatogramsSource()
        {
            var disposableSource = CompositeChromatogramsSource as IDisposable;
            if (disposableSource != null) disposableSource.Dispose();
            if (SelectedProject == null)
            {
                CompositeChromatogramsSource = new CompositeCollection<ChromatogramBase>();
                return;
            }
            CompositeChromatogramsSource = new CompositeCollection<ChromatogramBase>(
                SelectedProject.ChromatogramsExt
                );
        }

        /// <summary>
        /// Created on first read of FakeChromatograms.
        /// </summary>
        private ObservableCollection<ChromatogramBase> _fakeChromatograms;
        private ObservableCollection<ChromatogramBase> _compositeChromatogramsSource;
        private AsyncCollection<ChromatogramBase> _chromatogramsAsync;
        /// <summary>
        /// Captured when the header check box loads. Until then UpdateHeaderCheckBox does nothing.
        /// </summary>
        private CheckBox _headerCheckBox;

        /// <summary>
        /// Временная коллекция, пока не инициализировалась хроматограммами выбранного проекта
        /// </summary>
        public ObservableCollection<ChromatogramBase> FakeChromatograms
        {
            get { return _fakeChromatograms ?? (_fakeChromatograms = new ObservableCollection<ChromatogramBase>()); }
        }
        /// <summary>
        /// Acts only when the control becomes visible. The converted column's visibility is
        /// re-evaluated each time, so an ExternalConvertedGetter assigned later shows the column on
        /// the next show.
        /// </summary>
        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(bool) e.NewValue) return;
            if (GrdChromatograms.Items.Count > 0)
            {
                ScrollToSelected();
            }
            ColumnConverted.Visibility = ChromatogramBase.ExternalConvertedGetter != null ? Visibility.Visible : Visibility.Collapsed;
            if (!IsCheckingActive) return;
            UpdateHeaderCheckBox();
        }

        /// <summary>
        /// Handles both Checked and Unchecked. It works on the items of ChromatogramsAsync rather
        /// than the whole composite source and skips the accentuated chromatogram. An indeterminate
        /// box counts as false. OnChromatogramChecked is raised once after all rows are set.
        /// </summary>
        private void HeaderCheckBoxChecked(object sender, RoutedEventArgs e)
        {
            var checkBox = sender as CheckBox;
            if (checkBox == null) return;
            if (ChromatogramsAsync == null || CompositeChromatogramsSource == null) return;
            var allItems = ChromatogramsAsync.ToArray().Where(ch => !string.Equals(ch.Path, AccentuatedChromatogram, StringComparison.InvariantCultureIgnoreCase)).ToArray();
            // Скидываем чек у всех, чтобы установить всем одно и тоже значение
            // Благодаря этому не вылить событие для каждой хроматограммы
            foreach (var ch in allItems)
            {
                ch.IsChecked = false;
            }
            foreach (var ch in allItems)
            {
                ch.IsChecked = checkBox.IsChecked ?? false;
            }

            RaiseChromatogramChecked();
        }

        private void HeaderChaeckBoxLoaded(object sender, RoutedEventArgs e)
        {
            // The header check box comes from a template, so its reference is taken here and its
            // state synced at once.
            _headerCheckBox = sender as CheckBox;
            UpdateHeaderCheckBox();
        }

        private bool PresenterFilter(Presenter presenter)
        {
            // Accepts only ProjectsManagerPresenter instances.
            return presenter is ProjectsManagerPresenter;
        }

        private void CommandSearchCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = GrdChromatograms != null;
        }

        /// <summary>
        /// Runs from the debounce timer or as a command. Tag is true during ClearFilters so the
        /// search text and _searchString survive while the combo filters are reset. Refresh then
        /// re-runs AsyncFilter with the search text.
        /// </summary>
        private void CommandSearchExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            TbxSearch.Tag = true;
            ClearFilters();
            Refresh();
            TbxSearch.Tag = false;
        }

        private void SearchTextChanged(object sender, TextChangedEventArgs e)
        {
            // Each keystroke only re-arms the debounce timer; filtering happens when it fires.
            Search(TbxSearch.Text);
        }

        /// <summary>
        /// Контрол для поиска
        /// </summary>
        public UIElement SearchControl
        {
            // Each read detaches GrdSearch from its parent panel so the caller can place it
            // elsewhere, since an element can have only one parent. A later read detaches it again
            // from wherever it was placed, if that parent is a Panel.
            get
            {
                var panel = this.GrdSearch.Parent as Panel;
                if (panel != null) panel.Children.Remove(this.GrdSearch);
                return this.GrdSearch;
            }
        }

        private void CommandCopyCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Copying needs at least one selected row.
            e.CanExecute = GrdChromatograms != null && GrdChromatograms.SelectedItems.Count > 0;
        }

        /// <summary>
        /// Builds one line per selected chromatogram with its fields tab-separated, in
        /// EnumerateChromatogramProps order, then puts the text on the clipboard. string.Join turns
        /// null fields into empty ones.
        /// </summary>
        private void CommandCopyExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var sb = new StringBuilder();
            // ReSharper disable once PossibleMultipleEnumeration
            (from c in GrdChromatograms.SelectedItems.OfType<ChromatogramBase>()
             select string.Join("\t", EnumerateChromatogramProps(c))).ProcessAll(
                  s=>sb.AppendLine(s)
            );
            Clipboard.SetText(sb.ToString());
        }

        private void PbSearchLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            var progressBar = (ProgressBar) sender;
            // The path goes through ChromatogramsAsync on this control, so the bar follows a
            // replaced collection, because the ChromatogramsAsync setter raises PropertyChanged.
            var binding = new Binding("ChromatogramsAsync.Percents") {Source = this};
            progressBar.SetBinding(RangeBase.ValueProperty, binding);
        }

        /// <summary>
        /// Order matters. Filters and search are cleared, and the old rule reverts its own
        /// adjustments before the new rule is stored and allowed to adjust this control. Refresh
        /// then re-filters by the new rule. A null item leaves the list ungrouped.
        /// </summary>
        private void GroupingControlSelectionChanged(GroupingControl control, IGroupingRule item)
        {
            BtnGroup.IsChecked = false;
            ClearFilters();
            ResetGrouping();
            GroupingRule = item;
            var selectorAdjustingGroupingRule = GroupingRule as ISelectorAdjustingGroupingRule;
            if (selectorAdjustingGroupingRule != null)
            {
                selectorAdjustingGroupingRule.AdjustSelector(this);
            }
            Refresh();
        }

        /// <summary>
        /// MouseDoubleClick is raised only when the double-click lands on an element bound to a
        /// chromatogram. Clicks on headers, empty space or the search box do not reach its
        /// handlers.
        /// </summary>
        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            var element = e.OriginalSource as FrameworkElement;
            if (element == null) return;
            if (element.DataContext is ChromatogramBase)
            {
                base.OnMouseDoubleClick(e);
            }
        }

        private void CommandCopyChromatogramExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Copies the path of the grid's SelectedItem only, the first selected row when several
            // are selected.
            var chromatogram = GrdChromatograms.SelectedItem as ChromatogramBase;
            if (chromatogram == null) return;
            Clipboard.SetText(chromatogram.Path);
        }

        /// <summary>
        /// Добавляет хроматограмму в проект
        /// </summary>
        /// <param name="chromatogram">Файл хроматограммы</param>
        public void AddChromatogram(string chromatogram)
        {
            // Only projects implementing IUpdatableProject accept new files. For other projects
            // the call does nothing.
            var project = SelectedProject as IUpdatableProject;
            if (project == null) return;
            project.AddChromatogram(chromatogram);
        }

        /// <summary>
        /// Toggles the check box itself and marks the event handled. This stops the mouse-down from
        /// going on to the box's own click handling and the row's mouse selection. An indeterminate
        /// box stays indeterminate.
        /// </summary>
        private void SelectedPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var checkBox = sender as CheckBox;
            if (checkBox == null) return;
            checkBox.IsChecked = checkBox.IsChecked == null ? (bool?) null : !checkBox.IsChecked.Value;
            e.Handled = true;
        }

        /// <summary>
        /// Selects or clears all rows, ignored in Single mode. SelectAll still passes through
        /// GrdChromatograms_OnSelectionChanged, so MaxSelectedCount trims the result.
        /// </summary>
        private void SelectedTotalCheckboxChecked(object sender, RoutedEventArgs e)
        {
            var checkBox = sender as CheckBox;
            if (checkBox == null) return;
            if (GrdChromatograms.SelectionMode == DataGridSelectionMode.Single) return;
            if (checkBox.IsChecked.GetValueOrDefault())
            {
                GrdChromatograms.SelectAll();
            }
            else
            {
                GrdChromatograms.UnselectAll();
            }
        }

        private void SelectedTotalLoaded(object sender, RoutedEventArgs e)
        {
            // The select-all check box comes from a template, so it is captured here and synced
            // right away.
            _selectedTotal = sender as CheckBox;
            UpdateSelectedTotal();
        }

        private CheckBox _selectedTotal;

        /// <summary>
        /// false with nothing selected, true when all rows are selected, null otherwise. For
        /// example, 3 of 10 gives null. An empty grid gives false, because the zero-selection test
        /// comes first.
        /// </summary>
        private void UpdateSelectedTotal()
        {
            if (_selectedTotal == null) return;
            _selectedTotal.IsChecked = GrdChromatograms.SelectedItems.Count == 0
                                           ? (bool?) false
                                           : GrdChromatograms.SelectedItems.Count == GrdChromatograms.Items.Count
                                                 ? true
                                                 : new bool?();
        }

        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(ChromatogramsSelector), new PropertyMetadata(null));

        /// <summary>
        /// Changes from outside select the named chromatogram through SelectedChromatogramChanged.
        /// </summary>
        public static readonly DependencyProperty SelectedChromatogramProperty =
            DependencyProperty.Register("SelectedChromatogram", typeof(string), typeof(ChromatogramsSelector),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.OverridesInheritanceBehavior, SelectedChromatogramChanged));

        public static readonly DependencyProperty IsCheckingActiveProperty =
            DependencyProperty.Register("IsCheckingActive", typeof(bool), typeof(ChromatogramsSelector),
                new FrameworkPropertyMetadata(false, IsCheckingActiveChanged));

        public static readonly DependencyProperty SelectionCheckBoxActiveProperty =
            DependencyProperty.Register("SelectionCheckBoxActive", typeof(bool), typeof(ChromatogramsSelector),
                new PropertyMetadata(false, SelectionCheckBoxActiveChanged));

        public static readonly DependencyProperty DateGroupVisibilityProperty =
            DependencyProperty.Register("DateGroupVisibility", typeof(Visibility), typeof(ChromatogramsSelector),
                new FrameworkPropertyMetadata(Visibility.Visible, DateGroupVisibilityChanged));

        public static readonly DependencyProperty ProjectVisibilityProperty =
            DependencyProperty.Register("ProjectVisibility", typeof(Visibility), typeof(ChromatogramsSelector),
                new FrameworkPropertyMetadata(Visibility.Visible, ProjectVisibilityChanged));

        public static readonly DependencyProperty ColumnProjectVisibilityProperty =
            DependencyProperty.Register("ColumnProjectVisibility", typeof(Visibility), typeof(ChromatogramsSelector),
                new FrameworkPropertyMetadata(Visibility.Collapsed, ColumnVisibilityChanged));

        public static readonly DependencyProperty ColumnNumberVisibilityProperty =
            DependencyProperty.Register("ColumnNumberVisibility", typeof(Visibility), typeof(ChromatogramsSelector),
                new FrameworkPropertyMetadata(Visibility.Visible, ColumnVisibilityChanged));

        public static readonly DependencyProperty ColumnDateVisibilityProperty =
            DependencyProperty.Register("ColumnDateVisibility", typeof(Visibility), typeof(ChromatogramsSelector),
                new FrameworkPropertyMetadata(Visibility.Visible, ColumnVisibilityChanged));

        public static readonly DependencyProperty ColumnSampleVisibilityProperty =
            DependencyProperty.Register("ColumnSampleVisibility", typeof(Visibility), typeof(ChromatogramsSelector),
                new FrameworkPropertyMetadata(Visibility.Visible, ColumnVisibilityChanged));

        public static readonly DependencyProperty ColumnAnalystVisibilityProperty =
            DependencyProperty.Register("ColumnAnalystVisibility", typeof(Visibility), typeof(ChromatogramsSelector),
                new FrameworkPropertyMetadata(Visibility.Visible, ColumnVisibilityChanged));

        public static readonly DependencyProperty ColumnPurposeVisibilityProperty =
            DependencyProperty.Register("ColumnPurposeVisibility", typeof(Visibility), typeof(ChromatogramsSelector),
                new FrameworkPropertyMetadata(Visibility.Visible, ColumnVisibilityChanged));

        public static readonly DependencyProperty ColumnFileVisibilityProperty =
            DependencyProperty.Register("ColumnFileVisibility", typeof(Visibility), typeof(ChromatogramsSelector),
                new FrameworkPropertyMetadata(Visibility.Collapsed, ColumnVisibilityChanged));

        public static readonly DependencyProperty ColumnCommentsVisibilityProperty =
            DependencyProperty.Register("ColumnCommentsVisibility", typeof(Visibility), typeof(ChromatogramsSelector),
                new FrameworkPropertyMetadata(Visibility.Visible, ColumnVisibilityChanged));

        public static readonly DependencyProperty ColumnIsRejectVisibilityProperty =
            DependencyProperty.Register("ColumnIsRejectVisibility", typeof(Visibility), typeof(ChromatogramsSelector),
                new FrameworkPropertyMetadata(Visibility.Visible, ColumnVisibilityChanged));

        public static readonly DependencyProperty SelectionModeProperty =
            DependencyProperty.Register("SelectionMode", typeof(DataGridSelectionMode), typeof(ChromatogramsSelector),
                new PropertyMetadata(DataGridSelectionMode.Single));

        /// <summary>
        /// int.MaxValue disables trimming.
        /// </summary>
        public static readonly DependencyProperty MaxSelectedCountProperty =
            DependencyProperty.Register("MaxSelectedCount", typeof(int), typeof(ChromatogramsSelector),
                new PropertyMetadata(int.MaxValue));

        /// <summary>
        /// Each change reloads the project and rebuilds the data source through ProjectPathChanged.
        /// </summary>
        public static readonly DependencyProperty ProjectPathProperty =
            DependencyProperty.Register("ProjectPath", typeof(string), typeof(ChromatogramsSelector),
                new UIPropertyMetadata(null, ProjectPathChanged));

        public static readonly DependencyProperty ChromatogramsProperty =
            DependencyProperty.Register("Chromatograms", typeof(IEnumerable<ChromatogramBase>), typeof(ChromatogramsSelector),
                new UIPropertyMetadata(null, ChromatogramsChanged));

        public static readonly DependencyProperty AccentuatedChromatogramProperty =
            DependencyProperty.Register("AccentuatedChromatogram", typeof(string), typeof(ChromatogramsSelector),
                new FrameworkPropertyMetadata(null, AccentuatedChromatogramChanged));

        public static readonly DependencyProperty ProjectTypeVisibilityProperty =
            DependencyProperty.Register("ProjectTypeVisibility", typeof(Visibility), typeof(ChromatogramsSelector),
                new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// The default is one shared settings instance for all selectors that do not set their own.
        /// SaveSettings saves it on exit.
        /// </summary>
        public static readonly DependencyProperty SettingsProperty =
            DependencyProperty.Register("Settings", typeof(ApplicationSettingsBase), typeof(ChromatogramsSelector),
                new PropertyMetadata(Properties.Settings.Default));

        public static readonly DependencyProperty PresortedColumnNameProperty =
            DependencyProperty.Register("PresortedColumnName", typeof(string), typeof(ChromatogramsSelector),
                new PropertyMetadata(Properties.Resources.Column_DateTime));

        public static readonly DependencyProperty StorageNameProperty =
            DependencyProperty.Register("StorageName", typeof(string), typeof(ChromatogramsSelector),
                new PropertyMetadata("ChromatogramsSelector"));

        public static readonly DependencyProperty SearchVisibilityProperty =
            DependencyProperty.Register("SearchVisibility", typeof(Visibility), typeof(ChromatogramsSelector),
                new PropertyMetadata(Visibility.Visible));

        public static readonly DependencyProperty FilterVisibilityProperty =
            DependencyProperty.Register("FilterVisibility", typeof(Visibility), typeof(ChromatogramsSelector),
                new PropertyMetadata(Visibility.Visible));
    }
}
