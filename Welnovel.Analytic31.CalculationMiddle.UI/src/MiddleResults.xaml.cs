/*
 * Shows middle-calculation results in one of two layouts: a flat result table with a per-peak
 * detail table, or a group master/detail pair, switched by IsGroup. Refresh reads the MiddleResult
 * from the assigned CalculationMiddle and loads its flat and grouped rows into the tables.
 * Selecting a row in either table fills the matching detail view. A flat selection loads parallel
 * calibration peaks into SelectedPeakTuple, whose setter rescales the area and height background
 * colorers on the tuple grid. Refresh does nothing until CalculationMiddle is set, and
 * double-clicking a tuple opens its chromatogram in the host view.
 */
#region

using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Welnovel.Analytic31.CalculationMiddle;
using Welnovel.Analytic31.Calculation;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.CalcMiddle;
using Welnovel.Analytic31.UserControls.Classes;
using Welnovel.Analytic31.UserControls.Controls.DownControls.ResultsControls;
using Welnovel.Chromatogram.Model;
using Welnovel.Controls.Common;
using MiddleResources = Welnovel.Analytic31.CalculationMiddle.Properties.Resources;
using UiResources = Welnovel.Analytic31.CalculationMiddle.UI.Properties.Resources;

#endregion

namespace Welnovel.Analytic31.CalculationMiddle.UI
    {
    /// <summary>
    /// Interaction logic for MiddleResults.xaml
    /// </summary>
    public partial class MiddleResults : UserControl,
                                         IControl,
                                         INotifyPropertyChanged
        {
        private ICalculationMiddle _calculationMiddle;

        private ChromatogramPackage _package;

        /// <summary>
        /// AttachColorer attaches these two colorers to the tuple grid's area and height columns.
        /// SetupColor rewrites their Min and Max on each new selection, so shading is relative to
        /// the tuples now shown.
        /// </summary>
        private readonly SimpleBackgroundColorer _areaColorer = new SimpleBackgroundColorer();
        private readonly SimpleBackgroundColorer _heightColorer = new SimpleBackgroundColorer();

        /// <summary>
        ///   Initializes a new instance of the <see cref="MiddleResults" /> class.
        /// </summary>
        public MiddleResults()
            {
            // Делаем это перед всем остальным, чтобы не было проблем с ресурсами
            Enums.AddResourceManager(MiddleResources.ResourceManager);

            InitializeComponent();

            // The column layout is stored per project under this key; Refresh wires this table's
            // SelectionChanged to fill the tuple detail.
            resultTable.SetDataGridProps("#CalculationMiddleResultTable", null, StorageType.Project).ClearSelectedItemBinding();
            HideColumns(resultTable);

            peakTupleTable.SetDataGridProps("#CalculationMiddlePeakTupleTable", null)
                          .PermanentHideColumns(
                              "Peak.IsReject",
                              "Peak.Calculation.Volume",
                              "Response",
                              "Peak.Calculation.CalibrationAccuracyPercent",
                              "Peak.Concentration");

            groupMaster.IsShowGroup = true;
            groupMaster.SetDataGridProps("#CalculationMiddleGroupMaster", null, StorageType.Project);
            groupMaster.PermanentHideColumns(
                "Peak.Name",
                "Peak.Points.Top.Time",
                "Channel.Name",
                "Peak.Retention.Time.Percent",
                "Peak.OrdinalNumber",
                "Calculation.Amplitude")
                       .ClearSelectedItemBinding();

            HideColumns(groupMaster);

            groupDetail.SetDataGridProps("#CalculationMiddleGroupDetail", null, StorageType.Project);
            groupDetail.PermanentHideColumns("Calculation.Amplitude");

            // Persists the layout mode under this key; restoring goes through the IsGroup setter,
            // so it also switches visibility and reloads the tables.
            Storage.UniversalStorage.Register("#CalculationMiddle_IsGroup", () => IsGroup, a => IsGroup = (bool)a);

            // _isGroup is still false here, so the control starts in flat mode with both group
            // tables collapsed.
            SetupVisibility();
            CreateAddColumns(resultTable.GetDataGrid());
            AttachColorer(peakTupleTable.DataGrid);
            }

        private void HideColumns(ResultTable rT)
            {
            // Permanently hides Peak.Strings.Value0 through Peak.Strings.Value9 in the given
            // table.
            for (int i = 0; i < 10; i++)
                {
                rT.PermanentHideColumns("Peak.Strings.Value" + i);
                }
            }

        private void CreateAddColumns(DataGrid dataGrid)
            {
            // Appends standard-deviation columns for time, area and height, read from the peak's
            // Extras entries, plus a count column to the flat table.
            CreateAddColumn(dataGrid, UiResources.MiddleResults_CreateSKOColumns_σT__, "Peak.Extras[SKOTime].Value", UiResources.MiddleResults_CreateSKOColumns_σ, new DataGridDoubleColumn());
            CreateAddColumn(dataGrid, UiResources.MiddleResults_CreateSKOColumns_σA__, "Peak.Extras[SKOArea].Value", UiResources.MiddleResults_CreateSKOColumns_σ, new DataGridDoubleColumn());
            CreateAddColumn(dataGrid, UiResources.MiddleResults_CreateSKOColumns_σH__, "Peak.Extras[SKOHeight].Value", UiResources.MiddleResults_CreateSKOColumns_σ, new DataGridDoubleColumn());
            CreateAddColumn(dataGrid, UiResources.MiddleResults_CreateAddColumns_Количество, "Peak.Calculation2.Count", string.Empty, new DataGridIntColumn());
            }

        private void AttachColorer(DataGrid dataGrid)
            {
            dataGrid.AttachBackgroundColorer("Peak.Calculation.Area", _areaColorer);
            dataGrid.AttachBackgroundColorer("Peak.Calculation.Height", _heightColorer);
            }

        private void CreateAddColumn(DataGrid dataGrid, string header, [Localizable(false)] string bindPath, string group, DataGridBaseColumn c)
            {
            c.MinWidth = 50;
            // Sorting uses the same path as the displayed binding, so each column sorts by its
            // bound value.
            c.SortMemberPath = bindPath;
            c.Header = header;
            c.Binding = new Binding(bindPath);
            // The three σ columns share the group string as key; the count column passes an empty
            // group, so Peak.Calculation2.Count becomes its key.
            c.SetKey(string.IsNullOrEmpty(group) ? bindPath : group);
            c.SetName(group);
            c.SetDefaultVisible(true);
            c.SetDefaultName(c.Header as string);
            c.SetDataGrid(dataGrid);
            dataGrid.Columns.Add(c);
            }

        #region IControl Members

        /// <summary>
        ///   Gets the parent calculation
        /// </summary>
        /// <value>The calculation.</value>
        public ICalculationMiddle CalculationMiddle
            {
            get { return _calculationMiddle; }
            set { _calculationMiddle = value; }
            }


        public bool CustomScroll
            {
            // Always true: the control reports that it handles its own scrolling.
            get { return true; }
            }

        private PeakTuple[] _selectedPeakTuple;

        public PeakTuple[] SelectedPeakTuple
            {
            get { return _selectedPeakTuple; }
            set
                {
                _selectedPeakTuple = value;
                // Colorer ranges are recomputed before listeners are notified; a null array leaves
                // the previous ranges in place.
                SetupColor(value);

                OnPropertyChanged("SelectedPeakTuple");
                }
            }

        private void SetupColor(PeakTuple[] tuples)
            {
            // A tuple without a peak yields NaN, which fails both comparisons in the scan and so
            // never moves the range.
            SetupColor(tuples, a => (a.Peak==null) ? double.NaN: a.Peak.Calculation.Area, _areaColorer);
            SetupColor(tuples, a => (a.Peak==null) ? double.NaN : a.Peak.Calculation.Height, _heightColorer);
            }

        private void SetupColor(PeakTuple[] tuples, System.Func<PeakTuple, double> valueFunc, SimpleBackgroundColorer colorer)
            {
            if (tuples == null)
                {
                return;
                }

            // Starting at the opposite extremes lets the first real value replace both bounds.
            double minV = double.MaxValue;
            double maxV = double.MinValue;

            foreach (var tuple in tuples)
                {
                double v = valueFunc(tuple);

                if (v < minV)
                    {
                    minV = v;
                    }
                if (v > maxV)
                    {
                    maxV = v;
                    }
                }

            double dist = maxV - minV;

            colorer.Max = maxV;
            // The floor is lowered by 5% of the span below the smallest value; for areas from 100
            // to 200, Max becomes 200 and Min 95.
            colorer.Min = minV - dist * 0.05;
            }


        private bool _isGroup;

        public bool IsGroup
            {
            get { return _isGroup; }
            set
                {
                _isGroup = value;

                // Visibility is switched before reloading, so the shown tables get fresh items and
                // the selection handler is rewired.
                SetupVisibility();
                Refresh();

                OnPropertyChanged("IsGroup");
                }
            }

        private void SetupVisibility()
            {
            // The layouts are exclusive: group mode shows master and detail, flat mode shows the
            // result table and its detail grid.
            groupMaster.Visibility = groupDetail.Visibility = _isGroup ? Visibility.Visible : Visibility.Collapsed;
            resultTable.Visibility = detailGrid.Visibility = _isGroup ? Visibility.Collapsed : Visibility.Visible;
            }

        public void Refresh()
            {
            var cc = _calculationMiddle;

            // Without an assigned calculation, existing items and handlers are left untouched.
            if (cc==null)
                {
                return;
                }
            
            // Handlers are removed first so repeated refreshes never subscribe them twice; they
            // are added back only when a result exists.
            resultTable.SelectionChanged -= SelectionChanged;
            groupMaster.SelectionChanged -= SelectionChanged;

            // A result of any other type is treated as no result and clears both tables.
            var res = cc.Result as MiddleResult;

            if (res == null)
                {
                resultTable.Items = null;
                groupMaster.Items = null;
                _package = null;
                }
            else
                {
                // Kept for group lookups in SelectionChanged; the handler is attached only in this
                // branch, so _package is set whenever it runs.
                _package = res.Package;

                resultTable.SelectionChanged += SelectionChanged;
                groupMaster.SelectionChanged += SelectionChanged;

                resultTable.Items = res.CalcMidle;
                groupMaster.Items = res.CalcGroup;
                }
            }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        [Localizable(false)]
        protected void OnPropertyChanged(string propertyName)
            {
            // Copying to a local keeps a subscriber detaching between the null check and the call
            // from causing a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;

            if (handler != null)
                {
                handler(this, new PropertyChangedEventArgs(propertyName));
                }
            }

        #endregion

        private void SelectionChanged(object sender, ResultPeak resultPeak)
            {
            // Master selections count only in group mode; a null row clears the group detail
            // table.
            if (IsGroup && sender == groupMaster)
                {
                groupDetail.Items = resultPeak == null
                                        ? null
                                        : _package.Chromatogram.GetGroupPeaks(resultPeak);
                }
            else if (sender == resultTable)
                {
                if (resultPeak==null)
                    {
                    SelectedPeakTuple = null;
                    }
                else
                    {
                    // Fetches parallel peaks for the row's channel from calibration chromatograms
                    // of the calculation's Package, not _package; the assignment also recolors the
                    // tuple grid.
                    SelectedPeakTuple = resultPeak.Peak.
                        GetParallelPeaks(ChromatogramPurpose.Calibration, 
                        resultPeak.Channel, 
                        _calculationMiddle.Package);
                    }
                }
            }

        private void PeakTupleTableMouseDoubleClick(object sender, MouseButtonEventArgs e)
            {
            var chrom = peakTupleTable.SelectedChromatogram;
            var ea = DataContext as IAnalytic31View;

            // Does nothing unless a chromatogram is selected and the DataContext is an
            // IAnalytic31View.
            if (chrom == null || ea==null)
                {
                return;
                }

            ea.Open(chrom.GetProviderString());
            // The view type is switched only after the chromatogram has been opened by its
            // provider string.
            ea.ViewType = ViewType.Grad;
            }
        }
    }
