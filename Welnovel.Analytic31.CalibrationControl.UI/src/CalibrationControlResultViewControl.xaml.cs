/*
 * Displays calibration-control results in two tables. ResultTable lists result peaks and has extra
 * calibration-statistic columns; PeakTupleTable shows the parallel peaks of the selected row
 * through SelectedPeakTuple. Refresh takes Result and ReportResult from Extension, fills
 * ResultTable, and then either handles the current selection or asks the async runner to select
 * the first row. The selection handler looks up the parallel analysis peaks for the chosen row.
 * ResultMessage and IsUncorrectResult are read from the chromatogram package, and every property
 * setter raises PropertyChanged for the bindings.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Welnovel.Analytic31.CalibrationControl.UI.Properties;
using Welnovel.Analytic31.Calculation;
using Welnovel.Analytic31.Calculation.Classes;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Chromatogram.Model;
using Welnovel.Analytic31.UserControls.Classes;
using Welnovel.Controls.Common;
using System.ComponentModel;

namespace Welnovel.Analytic31.CalibrationControl.UI
{
	/// <summary>
	/// Логика взаимодействия для CalibrationControlResultViewControl.xaml
	/// </summary>
	public partial class CalibrationControlResultViewControl : UserControl, IControl, INotifyPropertyChanged
	{
		/// <summary>
		/// Refresh calls this only when the grid has no selection, and it runs SelectFirst with a
		/// null state.
		/// </summary>
		private readonly AsyncRuner _asyncSelectorFirst;
		private PeakTuple[] _selectedPeakTuple;
		private string _resultMessage;
		private bool _isUncorrectResult;

		public CalibrationControlResultViewControl()
		{
			InitializeComponent();
			Enums.AddResourceManager(Welnovel.Analytic31.CalibrationControl.Properties.Resources.ResourceManager);
			// Column settings are kept under this key with global storage, and the listed
			// concentration, area, height and amplitude columns stay hidden permanently.
			ResultTable
				.SetDataGridProps("#CalibrationControlResultTable", null, StorageType.Global)
				.PermanentHideColumns(
					"Calculation.Concentration.Value",
					"Calculation.Area",
					"Calculation.Height",
					"Calculation.Amplitude",
					"Calculation.AmplitudePercent");
			PeakTupleTable
				.SetDataGridProps("#CalibrationControlPeakTupleTable", null, StorageType.Global)
				.PermanentHideColumns(
					"Peak.Name",
					"Peak.Concentration",
					"Peak.Calculation.Concentration.Value",
					"Peak.Calculation.Area",
					"Peak.Calculation.Height",
					"Peak.Calculation.AccuracyPercent",
					"Peak.Calculation.Accuracy");
			CreateCalibrationColumns(ResultTable.GetDataGrid());
			_asyncSelectorFirst = new AsyncRuner(SelectFirst, true, 100L);
		}

		private static void CreateCalibrationColumns(DataGrid dataGrid)
		{
			CreateCalibrationParameterColumn(dataGrid, Welnovel.Analytic31.CalibrationControl.UI.Properties.Resources.Param_Rsd, "Peak.CalibrationFunc.Statistics.RelativeStandardDeviation", "Параметр градуировки");
			CreateCalibrationParameterColumn(dataGrid, Welnovel.Analytic31.CalibrationControl.UI.Properties.Resources.Param_R2, "Peak.CalibrationFunc.Statistics.Determination", "Параметр градуировки");
		}

		/// <summary>
		/// bindPath serves as both the binding and the sort path. Both parameter columns pass the
		/// same group as key and name, are visible by default, and keep their header as the default
		/// name.
		/// </summary>
		private static void CreateCalibrationParameterColumn(DataGrid dataGrid, string header, [Localizable(false)] string bindPath, string group)
		{
			DataGridDoubleColumn dataGridBounder = new DataGridDoubleColumn
			{
                MinWidth = 50,
                SortMemberPath = bindPath,
                Header = header,
                Binding = new System.Windows.Data.Binding(bindPath)
            };
			ColumnHandlerProps.SetKey(dataGridBounder, group);
			ColumnHandlerProps.SetName(dataGridBounder, group);
			ColumnHandlerProps.SetDefaultVisible(dataGridBounder, true);
			ColumnHandlerProps.SetDefaultName(dataGridBounder, dataGridBounder.Header as string);
			ColumnHandlerProps.SetDataGrid(dataGridBounder, dataGrid);
			dataGrid.Columns.Add(dataGridBounder);
		}

		public PeakTuple[] SelectedPeakTuple
		{
			get { return _selectedPeakTuple; }
			set
			{
				_selectedPeakTuple = value;
				OnPropertyChanged("SelectedPeakTuple");
			}
		}

		public string ResultMessage
		{
			get { return _resultMessage; }
			set
			{
				_resultMessage = value;
				OnPropertyChanged("ResultMessage");
			}
		}

		public bool IsUncorrectResult
		{
			get { return _isUncorrectResult; }
			set
			{
				_isUncorrectResult = value;
				OnPropertyChanged("IsUncorrectResult");
			}
		}

		public CalibrationControlExtension Extension { get; set; }

		public void Refresh()
		{
			// ReSharper disable once ConvertIfStatementToReturnStatement
			if (Extension.Settings == null) return;
			// If Result is not a sequence of ResultPeak, Items becomes null and SelectFirst later
			// returns early.
			var results = Extension.Result as IEnumerable<ResultPeak>;
			var chrPackage = Extension.ReportResult as ChromatogramPackage;
			// Without a chromatogram package nothing is updated, so the previous rows and message
			// stay shown.
			if (chrPackage == null) return;
			// The handler is detached so that selection changes raised while Items is replaced
			// don't reach it. SelectionChanged attaches it again.
			ResultTable.SelectionChanged -= SelectionChanged;
			ResultTable.Items = results;
			var selectedItem = ResultTable.SelectedItem;
			// A kept selection is handled at once; otherwise the first row is selected
			// asynchronously.
			if (selectedItem == null) _asyncSelectorFirst.AsyncExecute(null);
			else SelectionChanged(null, selectedItem);
			ResultMessage = chrPackage.Chromatogram.Strings.Value0;
            // The first double is truncated before the comparison. For example, 0.7 gives 0 and so
            // false, while 1.0 gives true.
            IsUncorrectResult = (int)chrPackage.Chromatogram.Doubles.Value0 > 0;
		}

		private void SelectFirst(object state)
		{
			if (ResultTable.Items == null) return;
			// On an empty list this is null, so SelectionChanged clears SelectedPeakTuple.
			ResultPeak selectedItem = ResultTable.Items.FirstOrDefault();
			ResultTable.SelectItem(selectedItem);
			SelectionChanged(null, selectedItem);
		}

		private void SelectionChanged(object sender, ResultPeak resultPeak)
		{
			// Removing the handler before adding it keeps exactly one subscription, however many
			// times this runs.
			ResultTable.SelectionChanged -= SelectionChanged;
			ResultTable.SelectionChanged += SelectionChanged;
            // Looks up the parallel peaks of the row's peak for the Analysis purpose on the row's
            // channel.
            SelectedPeakTuple = resultPeak == null ? null : resultPeak.Peak.GetParallelPeaks(ChromatogramPurpose.Analysis, resultPeak.Channel, null);
		}

		#region INotifyPropertyChanged

		public event PropertyChangedEventHandler PropertyChanged;

        [Localizable(false)]
		protected void OnPropertyChanged(string propertyName)
		{
			// The local copy keeps a handler removed after the null check from causing a null
			// call.
			var propChanged = PropertyChanged;
			if (propChanged != null) propChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		#endregion
	}
}
