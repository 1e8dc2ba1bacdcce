/*
 * Shows the results of a middle calculation either as a flat table or as a grouped master/detail
 * pair, and the IsGroup flag switches between the two. IsGroup is registered with universal
 * storage through a getter and a setter. Refresh reads the MiddleResult from the assigned
 * CalculationMiddle, keeps its package and fills both master tables. Selecting a row in the flat
 * table fills SelectedPeakTuple with parallel peaks and rescales the area and height shading of
 * the peak tuple grid. Selecting a row in the group master fills the group detail table instead.
 * CalculationMiddle must be set before Refresh shows anything.
 */
#region Using

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.Calculation;
using Welnovel.Analytic31.UserControls.Classes;
using Welnovel.Analytic31.UserControls.Controls.DownControls.ResultsControls;
using Welnovel.Analytic31.UserControls.Controls.SubControls;
using Welnovel.Chromatogram.Model;
using Welnovel.Controls.Common;
using ComponentModelLocalizableAttribute = System.ComponentModel.LocalizableAttribute;
using Localization = Welnovel.Analytic31.ExportMiddleToEnergy.UI.Properties.Resources;
using Utils = Welnovel.Analytic31.CommonClasses.Utils;

#endregion

namespace Welnovel.Analytic31.ExportMiddleToEnergy.UI
{
    public partial class ExportMiddleToEnergyResultViewControl : IControl, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Конструктор по умолчанию.
        /// </summary>
        public ExportMiddleToEnergyResultViewControl() {
            // This runs before InitializeComponent, so the module's resources are already
            // registered with Enums when the XAML is loaded.
            Enums.AddResourceManager(
                Welnovel.Analytic31.ExportMiddleToEnergy.Properties.Resources.ResourceManager);

            InitializeComponent();

            // Each grid gets its own storage key with Permanent storage, and HideColumns then
            // hides the ten string value columns.
            resultTable.SetDataGridProps("#ExportMiddleToEnergyResultTable",
                null, StorageType.Permanent);
            HideColumns(resultTable);

            // nameof yields only the last identifier, so each dotted path is built by joining the
            // parts, for example "Peak.Calculation.Volume".
            peakTupleTable.SetDataGridProps("#ExportMiddleToEnergyPeakTupleTable", null, StorageType.Permanent)
                .PermanentHideColumns(
                    nameof(PeakTuple.Peak) + "." + nameof(PeakTuple.Peak.IsReject),
                    nameof(PeakTuple.Peak) + "." + nameof(PeakTuple.Peak.Calculation) + "." + nameof(PeakTuple.Peak.Calculation.Volume),
                    nameof(PeakTuple.Response),
                    nameof(PeakTuple.Peak) + "." + nameof(PeakTuple.Peak.Calculation) + "." + nameof(PeakTuple.Peak.Calculation.CalibrationAccuracyPercent),
                    nameof(PeakTuple.Peak) + "." + nameof(PeakTuple.Peak.Calculation) + "." + nameof(PeakTuple.Peak.Calculation.AccuracyPercent),
                    nameof(PeakTuple.Peak) + "." + nameof(PeakTuple.Peak.Concentration)
                );

            // The master grid shows groups, so the per-peak identity columns hidden below do not
            // apply to a group row.
            groupMaster.IsShowGroup = true;
            groupMaster.SetDataGridProps("#ExportMiddleToEnergyGroupMaster", null, StorageType.Permanent);
            groupMaster.PermanentHideColumns(
                nameof(ResultPeak.Peak) + "." + nameof(ResultPeak.Peak.Name),
                nameof(ResultPeak.Peak) + "." + nameof(ResultPeak.Peak.Points) + "." + nameof(ResultPeak.Peak.Points.Top) + "." + nameof(ResultPeak.Peak.Points.Top.Time),
                nameof(ResultPeak.Channel) + "." + nameof(ResultPeak.Channel.Name), 
                nameof(ResultPeak.Peak) + "." + nameof(ResultPeak.Peak.Retention) + "." + nameof(ResultPeak.Peak.Retention.Time) + "." + nameof(ResultPeak.Peak.Retention.Time.Percent),
                nameof(ResultPeak.Peak) + "." + nameof(ResultPeak.Peak.OrdinalNumber),
                nameof(ResultPeak.Calculation) + "." + nameof(PeakCalculation2.Amplitude)
                ).ClearSelectedItemBinding();
            // The detail grid does not get this call, so its string value columns stay available.
            HideColumns(groupMaster);

            groupDetail.SetDataGridProps("#ExportMiddleToEnergyGroupDetail", null, StorageType.Permanent);
            // Amplitude is the only column hidden in the detail grid.
            groupDetail.PermanentHideColumns(
                nameof(ResultPeak.Calculation) + "." + nameof(PeakCalculation2.Amplitude)
                );

            // The setter casts the stored value to bool, so a value of any other type throws.
            // Assigning through it goes through the IsGroup property, which also reruns
            // SetupVisibility and Refresh.
            Storage.UniversalStorage.Register(
                "#ExportMiddleToEnergy_IsGroup",
                () => IsGroup,
                a => {IsGroup = (bool) a;},
                null
                );

            // This applies the current _isGroup value, so with the default false the flat table
            // and the detail grid are visible.
            SetupVisibility();
            // The extra sigma and count columns are added only to the flat result grid.
            CreateAddColumns(resultTable.GetDataGrid());
            // The colorers start without a range; SetupColor sets it when SelectedPeakTuple
            // changes.
            AttachColorer(peakTupleTable.DataGrid);
        }

        private void HideColumns(ResultTable rT) {
            // This hides Peak.Strings.Value0 through Value9. A string value with an index of 10 or
            // more would stay visible.
            for (int i = 0; i < 10; i++) {
                rT.PermanentHideColumns(
                    nameof(ResultPeak.Peak) + ".Strings.Value" + i
                );
            }
        }

        /// <summary>
        /// The same instances are attached to the grid and updated by SetupColor, so a range change
        /// applies to the columns that are already attached.
        /// </summary>
        private readonly SimpleBackgroundColorer _areaColorer = new SimpleBackgroundColorer();
        private readonly SimpleBackgroundColorer _heightColorer = new SimpleBackgroundColorer();

        private void CreateAddColumns(DataGrid dataGrid) {
            // The first three columns bind to Peak.Extras entries and share the group "σ". The
            // count column has an empty group, so its key falls back to its bind path.
            CreateAddColumn(dataGrid, Localization.ExportMiddleToEnergyResultViewControl_CreateAddColumns_СКО__Время____, "Peak.Extras[SKOTime].Value", "σ", new DataGridDoubleColumn());
            CreateAddColumn(dataGrid, Localization.ExportMiddleToEnergyResultViewControl_CreateAddColumns_СКО__Площадь____, "Peak.Extras[SKOArea].Value", "σ", new DataGridDoubleColumn());
            CreateAddColumn(dataGrid, Localization.ExportMiddleToEnergyResultViewControl_CreateAddColumns_СКО__Высота____, "Peak.Extras[SKOHeight].Value", "σ", new DataGridDoubleColumn());
            CreateAddColumn(dataGrid, Localization.ExportMiddleToEnergyResultViewControl_CreateAddColumns_Количество, "Peak.Calculation2.Count", string.Empty, new DataGridIntColumn());
        }

        private void AttachColorer(DataGrid dataGrid) {
            dataGrid.AttachBackgroundColorer("Peak.Calculation.Area", _areaColorer, 100d);
            dataGrid.AttachBackgroundColorer("Peak.Calculation.Height", _heightColorer, 100d);
        }

        private void CreateAddColumn(DataGrid dataGrid, string header,
            [ComponentModelLocalizable(false)]
            string bindPath, string @group, DataGridBaseColumn column) {
            // SortMemberPath equals the binding path, so sorting uses the value that is displayed.
            column.MinWidth = 50;
            column.SortMemberPath = bindPath;
            column.Header = header;
            column.Binding = new System.Windows.Data.Binding(bindPath);

            // The key resolves to "σ" for the three SKO columns and to "Peak.Calculation2.Count"
            // for the count column. The name is set to the group even when the group is empty.
            ColumnHandlerProps.SetKey(column, string.IsNullOrEmpty(@group) ? bindPath : @group);
            ColumnHandlerProps.SetName(column, @group);
            ColumnHandlerProps.SetDefaultVisible(column, true);
            // Header always holds the localized string passed in, so the default name matches the
            // header.
            ColumnHandlerProps.SetDefaultName(column, column.Header as string);
            ColumnHandlerProps.SetDataGrid(column, dataGrid);
            dataGrid.Columns.Add(column);
        }

        private ICalculationMiddle _calculationMiddle;

        /// <summary>
        /// Получает или задает среднюю настройку комплекса
        /// </summary>
        public ICalculationMiddle CalculationMiddle {
            get { return _calculationMiddle; }
            set { _calculationMiddle = value; }
        }

        /// <summary>
        /// Указывает, требуется ли прокрутка контрола в случае переполнения по сторонам. 
        /// Вертикальная прокрутка осуществляется внутренними объектами
        /// </summary>
        public bool CustomScroll {
            get { return true; }
        }

        private PeakTuple[] _selectedPeakTuple;

        /// <summary>
        /// The setter sets the colorer ranges before it raises the notification. Assigning null
        /// leaves the previous ranges in place.
        /// </summary>
        public PeakTuple[] SelectedPeakTuple {
            get { return _selectedPeakTuple; }
            set {
                _selectedPeakTuple = value;
                SetupColor(value);
                OnPropertyChanged(nameof(SelectedPeakTuple));
            }
        }

        private void SetupColor(PeakTuple[] tuples) {
            SetupColor(tuples, a => a.Peak == null ? double.NaN : a.Peak.Calculation.Area, _areaColorer);
            SetupColor(tuples, a => a.Peak == null ? double.NaN : a.Peak.Calculation.Height, _heightColorer);
        }

        private void SetupColor(PeakTuple[] tuples, System.Func<PeakTuple, double> valueFunc, SimpleBackgroundColorer colorer) {
            if (tuples == null) {
                return;
            }

            // The sentinels are chosen so the first real value replaces both. NaN fails every
            // comparison, so tuples without a peak are skipped. If there are no comparable values
            // at all, the bounds are derived from these sentinels.
            double min = double.MaxValue;
            double max = double.MinValue;

            foreach (PeakTuple a in tuples) {
                double c = valueFunc(a);
                if (c < min) {
                    min = c;
                }
                if (c > max) {
                    max = c;
                }
            }

            // The lower bound lies 5% of the range below the minimum. For areas 200 to 1200, delta
            // is 1000, so Min becomes 150 and Max 1200, and the smallest value is not at the very
            // bottom of the scale.
            double delta = max - min;
            colorer.Max = max;
            colorer.Min = min - delta * 0.05;
        }

        private bool _isGroup;

        public bool IsGroup {
            get { return _isGroup; }
            // Each assignment recollapses the tables and reloads them, even if the value has not
            // changed.
            set {
                _isGroup = value;
                SetupVisibility();
                Refresh();
                OnPropertyChanged(nameof(IsGroup));
            }
        }

        private void SetupVisibility() {
            groupMaster.Visibility = groupDetail.Visibility = _isGroup ? Visibility.Visible : Visibility.Collapsed;
            resultTable.Visibility = detailGrid.Visibility = _isGroup ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// This returns the group master in group mode and the flat table otherwise.
        /// </summary>
        private ResultTable MasterTable => IsGroup ? groupMaster : resultTable;

        public void Refresh() {
            if (_calculationMiddle is null) {
                return;
            }

            // The handlers are removed first and added back only when a result exists, so repeated
            // Refresh calls do not stack subscriptions, and the cleared tables have no handler
            // attached.
            resultTable.SelectionChanged -= SelectionChanged;
            groupMaster.SelectionChanged -= SelectionChanged;

            // The as cast means a result of any other type is treated the same as no result.
            MiddleResult result = _calculationMiddle.Result as MiddleResult;

            if (result == null) {
                resultTable.Items = null;
                groupMaster.Items = null;
                // _package is cleared together with the tables, so a later group lookup does not
                // use the package of an earlier result.
                _package = null;
                return;
            }

            _package = result.Package;

            resultTable.SelectionChanged += SelectionChanged;
            groupMaster.SelectionChanged += SelectionChanged;

            resultTable.Items = result.CalcMidle;
            groupMaster.Items = result.CalcGroup;
        }

        #region INotifyPropertyChanged Members

        /// <summary>
        /// The empty delegate lets OnPropertyChanged raise the event without checking for null.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged = delegate { };

        [ComponentModelLocalizable(false)]
        protected void OnPropertyChanged(string propertyName) {
            PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
        #endregion

        /// <summary>
        /// This holds the package from the last successful Refresh and is read only by the group
        /// detail lookup.
        /// </summary>
        ChromatogramPackage _package = null;

        private void SelectionChanged(object sender, ResultPeak resultPeak) {
            // The group master counts only in group mode; its detail rows come from the
            // chromatogram of the stored package.
            if (IsGroup && sender == groupMaster) {
                groupDetail.Items = resultPeak == null ? null : Utils.GetGroupPeaks(_package.Chromatogram, resultPeak);
                return; 
            }

            if (sender == resultTable) {
                if (resultPeak == null) {
                    SelectedPeakTuple = null;
                    return;
                }

                // Parallel peaks are looked up for the peak's channel in the calculation's current
                // package, using the default purpose.
                SelectedPeakTuple = resultPeak.Peak.GetParallelPeaks(default(ChromatogramPurpose), resultPeak.Channel, _calculationMiddle.Package);
                return;
            }
        }

        private void PeakTupleTableMouseDoubleClick(object sender, MouseButtonEventArgs e) {
            // The sender is cast to PeakTupleTable, so this handler must be attached only to that
            // kind of table.
            Chromatogram.Model.Chromatogram db = ((PeakTupleTable)sender).SelectedChromatogram;
            IAnalytic31View view = this.DataContext as IAnalytic31View;
            // Nothing happens when no chromatogram is selected or when the DataContext is not an
            // IAnalytic31View.
            if (db == null || view == null) {
                return;
            }

            // The chromatogram is opened by its provider string first, and only then does the view
            // switch to the information page.
            view.Open(db.GetProviderString());
            view.ViewType = ViewType.Information;
        }
    }
}
