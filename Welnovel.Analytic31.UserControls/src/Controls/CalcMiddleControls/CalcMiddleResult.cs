/*
 * Computes a result from the chromatogram package behind the DataContext and shows it either as a
 * flat peak table or as a master/detail pair of group tables. When the package binding changes,
 * MiddleCalc.CalcMiddleResult runs with the project's CalcMiddleSettings and Refresh loads the
 * tables. Refresh does this only when the DataContext is an IAnalytic31SpecialView in special
 * mode. Peak selection runs both ways between the view's SelectedPeak and resultTable, and
 * _isChanged stops the echo. Picking a result row loads its parallel peaks into peakTupleTable and
 * resets the area and height colour ranges there.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.CalcMiddle;
using static Welnovel.Analytic31.CommonClasses.Storage;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.UserControls.Classes;
using Welnovel.Analytic31.UserControls.Controls.DownControls.ResultsControls;
using Welnovel.Analytic31.UserControls.Properties;
using Welnovel.Chromatogram.Model;
using Welnovel.Controls.Common;
using System.Linq;

namespace Welnovel.Analytic31.UserControls.Controls.CalcMiddleControls {
    public partial class CalcMiddleResult : INotifyPropertyChanged, IAnalytic31ViewControlDataGrid {
        #region Fields

        /// <summary>
        /// Raises Changed when the package reachable from the DataContext changes, and
        /// PackageBindChanged then recomputes _middleResult.
        /// </summary>
        private readonly ChromatogramPackageBind _packageBind = new ChromatogramPackageBind(false);
        /// <summary>
        /// Reports property changes of the view, and only "SelectedPeak" is acted on in
        /// SelectedPeakBindChanged.
        /// </summary>
        private readonly SelectedPeakBind _selectedPeakBind = new SelectedPeakBind();

        /// <summary>
        /// True only while Select pushes a row into resultTable, so SelectionChanged does not write
        /// that same peak back to the view.
        /// </summary>
        private bool _isChanged;
        /// <summary>
        /// Null until the package binding first fires; Refresh, SelectionChanged and
        /// PeakTupleTableRefreshed all read it.
        /// </summary>
        private Welnovel.Analytic31.CommonClasses.CalcMiddle.CalcMiddleResult _middleResult;
        private bool _isGroup;
        /// <summary>
        /// Hold the Min/Max range used to shade the Area and Height columns of peakTupleTable, and
        /// SetupColor rewrites them.
        /// </summary>
        private readonly SimpleBackgroundColorer _areaColorer = new SimpleBackgroundColorer();
        private readonly SimpleBackgroundColorer _heightColorer = new SimpleBackgroundColorer();
        private PeakTuple[] _selectedPeakTuple;

        #endregion

        #region Constructors
        public CalcMiddleResult() {
            InitializeComponent();

            resultTable.ClearSelectedItemBinding().UnsubscribeDataContext();
            groupMaster.ClearSelectedItemBinding().UnsubscribeDataContext();
            groupDetail.ClearSelectedItemBinding().UnsubscribeDataContext();
            // Both main tables permanently hide the ten Peak.Strings.Value0 to Value9 columns.
            HideColumns(resultTable);
            HideColumns(groupMaster);
            ClearStorePath(resultTable.GetDataGrid());
            ClearStorePath(groupMaster.GetDataGrid());

            // _isGroup is still false here, so the control starts with resultTable and
            // peakTupleTable shown.
            SetupVisibility();
            // The extra columns go only into the flat result table, not the group tables.
            CreateAddColumns(resultTable.GetDataGrid());
            // Shading is attached once, and later selections only move the colourers' ranges.
            AttachColorer(peakTupleTable.DataGrid);

            // The handler rebinds both binders to the new DataContext, and their Changed events
            // then drive recomputation and selection.
            DataContextChanged += CalcMiddleResultDataContextChanged;

            _packageBind.Changed += PackageBindChanged;
            _selectedPeakBind.Changed += SelectedPeakBindChanged;
        }

        [Localizable(false)]
        private void SelectedPeakBindChanged(object peak, string propertyName) {
            // Other property names reported by the binder are ignored.
            if(propertyName == "SelectedPeak") {
                Select(peak as Peak);
            }
        }

        private void PackageBindChanged(object arg1, string arg2) {
            // Recomputed on every package change with the current project settings and stored even
            // if Refresh then returns early, so a later Refresh can still show it.
            _middleResult = MiddleCalc.CalcMiddleResult<Welnovel.Analytic31.CommonClasses.CalcMiddle.CalcMiddleResult>(_packageBind.ChromatogramPackage, Storage.ProjectSettings.CalcMiddleSettings);
            Refresh();
        }

        private void CalcMiddleResultDataContextChanged(object sender, DependencyPropertyChangedEventArgs e) {
            _packageBind.Bind(DataContext);
            _selectedPeakBind.Bind(DataContext);
        }

        #endregion

        #region Properties
        /// <summary>
        /// The setter always reapplies visibility, reloads and notifies, even when the value is
        /// unchanged.
        /// </summary>
        public bool IsGroup {
            get { return _isGroup; }
            set {
                _isGroup = value;
                SetupVisibility();
                Refresh();
                OnPropertyChanged(nameof(IsGroup));
            }
        }
        private void SetupVisibility() {
            // The two modes never overlap: group mode shows groupMaster and groupDetail, otherwise
            // resultTable and peakTupleTable are shown.
            groupMaster.Visibility = groupDetail.Visibility = _isGroup ? Visibility.Visible : Visibility.Collapsed;
            resultTable.Visibility = peakTupleTable.Visibility = _isGroup ? Visibility.Collapsed : Visibility.Visible;
        }

        public void Refresh() {
            // Handlers are detached first so that clearing Items fires no SelectionChanged and
            // repeated refreshes never subscribe twice; on the early return below they stay
            // detached.
            resultTable.SelectionChanged -= SelectionChanged;
            groupMaster.SelectionChanged -= SelectionChanged;

            var middleResult = _middleResult;
            var special = DataContext as IAnalytic31SpecialView;
            if(middleResult == null || special == null || !special.IsSpecialMode) {
                return;
            }

            // The tables are emptied before reassignment, so they pass through an empty state even
            // when the new collections are the same instances.
            resultTable.Items = null;
            groupMaster.Items = null;

            resultTable.Items = middleResult.CalcMidle;
            groupMaster.Items = middleResult.CalcGroup;

            resultTable.SelectionChanged += SelectionChanged;
            groupMaster.SelectionChanged += SelectionChanged;

            // Deferred so the selection happens after the tables have taken their new items;
            // SelectFirst keeps any row already selected.
            GuiUtils.BeginInvoke(() => SelectFirst(_isGroup ? groupMaster : resultTable));
        }

        private void Select(Peak peak) {
            var special = DataContext as IAnalytic31SpecialView;
            if(_isGroup || special == null || !special.IsSpecialMode || resultTable.Items == null) {
                return;
            }
            // If no row holds the peak, including a null peak, the last row is chosen, so a
            // non-empty table always gets a selection.
            var item = resultTable.Items.FirstOrDefault(a => a.Peak == peak) ?? resultTable.Items.LastOrDefault();

            // Set around SelectItem so the SelectionChanged it triggers does not write back to the
            // view's SelectedPeak.
            _isChanged = true;

            resultTable.SelectItem(item);

            _isChanged = false;
        }
        /// <summary>
        /// Leaves an existing selection alone; an empty table gets SelectItem(null).
        /// </summary>
        private void SelectFirst(ResultTable table) {
            if(table.Items == null)
                return;
            if(table.SelectedItem != null) {
                return;
            }
            table.SelectItem(table.Items.FirstOrDefault());
        }

        /// <summary>
        /// Setting a non-null array recomputes the area and height ranges; null leaves the previous
        /// ranges in place.
        /// </summary>
        public PeakTuple[] SelectedPeakTuple {
            get { return _selectedPeakTuple; }
            set {
                _selectedPeakTuple = value;
                SetupColor(value);
                OnPropertyChanged(nameof(SelectedPeakTuple));
            }
        }
        #endregion

        #region Methods Override

        private void SelectionChanged(object sender, ResultPeak resultPeak) {
            // In group mode the chosen master row fills the detail table with its group's peaks,
            // and a null selection clears it.
            if(IsGroup && sender == groupMaster) {
                groupDetail.Items = resultPeak == null ? null : _middleResult.Package.Chromatogram.GetGroupPeaks(resultPeak);
            } else if(sender == resultTable) {
                // Deselecting clears the tuple table without touching the view's SelectedPeak.
                if(resultPeak == null) {
                    SelectedPeakTuple = null;
                    return;
                }

                // Only selections made by the user, not those made by Select, are pushed to the
                // view.
                if(!_isChanged) {
                    var viewBind = DataContext as IAnalytic31View;
                    if(viewBind != null) {
                        viewBind.SelectedPeak = resultPeak.Peak;
                    }
                }

                // Gathers the same peak across every chromatogram purpose for this row's channel
                // in the result's package.
                SelectedPeakTuple = resultPeak.Peak.GetParallelPeaks(ChromatogramPurpose.All, resultPeak.Channel, _middleResult.Package);
            }
        }

        private void SetupColor(PeakTuple[] tuples) {
            // Tuples without a peak yield NaN, and because every comparison with NaN is false they
            // never move min or max.
            SetupColor(tuples, a => a.Peak == null ? double.NaN : a.Peak.Calculation.Area, _areaColorer);
            SetupColor(tuples, a => a.Peak == null ? double.NaN : a.Peak.Calculation.Height, _heightColorer);
        }

        private void SetupColor(PeakTuple[] tuples, System.Func<PeakTuple, double> valueFunc, SimpleBackgroundColorer colorer) {
            if(tuples == null)
                return;
            
            // If the array is empty or every value is NaN, min and max keep these starting values.
            double min = double.MaxValue, max = double.MinValue;
            foreach(var tuple in tuples) {
                var value = valueFunc(tuple);
                if(value < min) {
                    min = value;
                }
                if(value > max) {
                    max = value;
                }
            }
            var interval = max - min;

            colorer.Max = max;
            // Min sits 5% of the span below the smallest value: values 10, 30 and 20 give max 30,
            // interval 20, and Min 10 − 1 = 9.
            colorer.Min = min - interval * 0.05;
        }
        #endregion
        
        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        [Localizable(false)]
        protected void OnPropertyChanged(string propertyName) {
            // Copied to a local so a handler removed between the null check and the call cannot
            // cause a null invocation.
            var handler = PropertyChanged;
            if(handler != null) {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region IAnalytic31ViewControlDataGrid

        public void SetDataGridProps(string value, StorageType storage) {
            // Each table gets its own id built by Id from value plus a fixed suffix, stored at
            // project level.
            resultTable.SetDataGridProps(Id(value, "ResultTable"), null, StorageType.Project);

            // These columns are hidden for good in the tuple table, whatever the stored layout
            // says.
            peakTupleTable.SetDataGridProps(Id(value, "PeakTupleTable"), null, StorageType.Project)
                .PermanentHideColumns(new[] {
                    "Peak.IsReject",
                    "Peak.Calculation.Volume",
                    "Response",
                    "Peak.Calculation.CalibrationAccuracyPercent",
                    "Peak.Concentration"
                });

            // Group display is switched on before the settings are applied to the master table.
            groupMaster.IsShowGroup = true;
            groupMaster.SetDataGridProps(Id(value, "GroupMaster"), null, StorageType.Project);
            groupMaster.PermanentHideColumns(new[] {
                "Peak.Name",
                "Peak.Points.Top.Time",
                "Channel.Name",
                "Peak.Retention.Time.Percent",
                "Peak.OrdinalNumber",
                "Calculation.Amplitude"
            }).ClearSelectedItemBinding();

            groupDetail.SetDataGridProps(Id(value, "GroupDetail"), null, StorageType.Project);
            groupDetail.PermanentHideColumns(new[] { "Calculation.Amplitude" });

            // Registers IsGroup under the same id scheme so the mode can be saved and restored,
            // and a restore goes through the setter, which reloads the tables.
            Storage.UniversalStorage.Register(Id(value, nameof(IsGroup)), () => IsGroup, a => IsGroup = (bool)a);
        }

        [Localizable(false)]
        private string Id(string id, string value) { return "#" + id + "_" + value; }
        #endregion

        private void HideColumns(ResultTable rT) {
            for(var i = 0; i < 10; i++) {
                rT.PermanentHideColumns(new[] { "Peak.Strings.Value" + i });
            }
        }

        private void ClearStorePath(DataGrid dataGrid) {
            dataGrid.SetStorePath(null);
        }

        private void AttachColorer(DataGrid dataGrid) {
            dataGrid.AttachBackgroundColorer("Peak.Calculation.Area", _areaColorer, 100d);
            dataGrid.AttachBackgroundColorer("Peak.Calculation.Height", _heightColorer, 100d);
        }

        private void CreateAddColumns(DataGrid dataGrid) {
            // The four double columns read Peak.Extras entries and share one group resource, and
            // the int column that follows has no group.
            CreateAddColumn(dataGrid, Properties.Resources.CalcMiddleResult_CreateAddColumns_СКО__Время____, "Peak.Extras[SKOTime].Value", Properties.Resources.CalcMiddleResult_CreateAddColumns_σ, new DataGridDoubleColumn());
            CreateAddColumn(dataGrid, Properties.Resources.CalcMiddleResult_CreateAddColumns_СКО__Площадь____, "Peak.Extras[SKOArea].Value", Properties.Resources.CalcMiddleResult_CreateAddColumns_σ, new DataGridDoubleColumn());
            CreateAddColumn(dataGrid, Properties.Resources.CalcMiddleResult_CreateAddColumns_СКО__Высота____, "Peak.Extras[SKOHeight].Value", Properties.Resources.CalcMiddleResult_CreateAddColumns_σ, new DataGridDoubleColumn());
            CreateAddColumn(dataGrid, Properties.Resources.CalcMiddleResult_CreateAddColumns_СКО__Концентрация____, "Peak.Extras[SKOConc].Value", Properties.Resources.CalcMiddleResult_CreateAddColumns_σ, new DataGridDoubleColumn());

            CreateAddColumn(dataGrid, Properties.Resources.CalcMiddleResult_CreateAddColumns_Количество, "Peak.Calculation2.Count", string.Empty, new DataGridIntColumn());
        }

        private void CreateAddColumn(DataGrid dataGrid, string header, [Localizable(false)] string bindPath, string group, DataGridBaseColumn column) {
            column.MinWidth = 50d;
            column.SortMemberPath = bindPath;
            column.Header = header;
            column.Binding = new System.Windows.Data.Binding(bindPath);

            // Columns that pass the same non-empty group get the same key, so the four grouped
            // columns share one key, while the ungrouped count column is keyed by its bind path.
            column.SetKey(string.IsNullOrEmpty(group) ? bindPath : group);
            column.SetName(group);
            column.SetDefaultVisible(true);
            // The header is always a string here, so the default name matches the header text.
            column.SetDefaultName(column.Header as string);
            column.SetDataGrid(dataGrid);

            dataGrid.Columns.Add(column);
        }
        #region Handles

        private void PeakTupleTableSelectionChanged(object sender, SelectionChangedEventArgs e) {
            // Choosing a tuple row switches the view's special package to that row's chromatogram
            // and does nothing when either is missing.
            var chroma = peakTupleTable.GetRealSelectedChromatogram();
            var view = DataContext as IAnalytic31View;
            if(chroma == null || view == null) {
                return;
            }
            view.ShuffleSpecialPackage(chroma);
        }

        private void PeakTupleTableRefreshed() {
            var selectedPeakTuple = SelectedPeakTuple;
            // Reads the package before the guard; with no computed result the package is null.
            var package = _middleResult?.Package;
            if(_isGroup || selectedPeakTuple == null || package == null) {
                return;
            }

            // Reselects the tuple whose peak belongs to the result package's chromatogram; if none
            // matches, SafeSelect receives null.
            peakTupleTable.SafeSelect(selectedPeakTuple.FirstOrDefault(a => a.Peak.FindOwner<Chromatogram.Model.Chromatogram>() == package.Chromatogram));
        }

        #endregion
        /// <summary>
        /// Only the flat result table's columns are exposed, not those of the group tables.
        /// </summary>
        public ColumnHandler[] GetAllColumnHandlers() {
            return resultTable.GetAllColumnHandlers();
        }
    }
}
