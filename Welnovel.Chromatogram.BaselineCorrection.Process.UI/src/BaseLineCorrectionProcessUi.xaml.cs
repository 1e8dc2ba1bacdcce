/*
 * Holds the editing control for a baseline-correction step. GetUserControl builds a fresh control
 * with settings made from the stored extras and a detectors list over the package's chromatogram.
 * The grid of correction actions talks to the plot through MessageAggregator under the
 * ChromatogramPlot tag: selecting a row publishes its time adapters, and a new row publishes a
 * two-element array whose values then set its interval.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Welnovel.Chromatogram.BaselineCorrection.Process.Classes;
using Welnovel.Chromatogram.BaselineCorrection.Process.UI.Helpers;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Chromatogram.BaselineCorrection.Process.UI
{
    [PluginExport("Rennodex.Chromatogram.BaselineCorrection.Process")]
    public partial class BaseLineCorrectionProcessUi : UserControl, IEditPlugin, IPluginMetadata, INotifyPropertyChanged
    {
        private const string ChromatogramPlot = "ChromatogramPlot";

        private BaseLineCorrectionSettings _settings;
        private DetectorsPresenter _detectors;

        public BaseLineCorrectionProcessUi()
        {
            InitializeComponent();
        }

        string IPluginMetadata.Id
        {
            get { return "Rennodex.Chromatogram.BaselineCorrection.Process"; }
        }

        /// <summary>
        /// Returns a new control rather than this instance, so each call gets its own Settings and
        /// Detectors; the private Detectors setter is reachable here because the initializer runs
        /// inside the class.
        /// </summary>
        object IEditPlugin.GetUserControl(PluginData data, Extras settings)
        {
            return new BaseLineCorrectionProcessUi
            {
                Settings = new BaseLineCorrectionSettings(settings),
                Detectors = new DetectorsPresenter(data.Package.Chromatogram)
            };
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnDataGridSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var grid = sender as DataGrid;
            if (grid == null) return;
            if (e.AddedItems == null) return;
            // Only the first added CorrectionAction is used; a selection with no such item
            // publishes nothing.
            var item = e.AddedItems.OfType<CorrectionAction>().FirstOrDefault();
            if (item == null) return;
            MessageAggregator.Publish(item.TimeAdapter.OfType<INumberAdapter>(), ChromatogramPlot);
        }

        public BaseLineCorrectionSettings Settings
        {
            get { return _settings; }
            set
            {
                _settings = value;
                PropertyChanged.Raise(this, "Settings");
            }
        }

        public DetectorsPresenter Detectors
        {
            get { return _detectors; }
            private set
            {
                _detectors = value;
                PropertyChanged.Raise(this, "Detectors");
            }
        }

        private void DataGridOnInitializingNewItem(object sender, InitializingNewItemEventArgs e)
        {
            var grid = sender as DataGrid;
            if (grid == null) return;
            // The worker has no DoWork handler, so it finishes at once, and its completed handler
            // is posted back to the UI thread, committing the new row only after this initializing
            // handler has returned.
            var worker = new BackgroundWorker();
            worker.RunWorkerCompleted += (s, ev) => grid.CommitEdit(DataGridEditingUnit.Row, true);
            worker.RunWorkerAsync();
            var action = e.NewItem as CorrectionAction;
            if (action == null) return;
            // The array is read back after Publish, so its values come from whatever handles the
            // message; if nothing writes to it both stay 0 and the interval becomes 0 to 0.
            var range = new double[2];
            MessageAggregator.Publish(range, ChromatogramPlot);
            // Insets 1% of the range at each end: for a range of 10 to 20 the length is 0.1,
            // giving an interval of 10.1 to 19.9.
            var length = (range[1] - range[0]) * 0.01;
            action.BeginInterval = range[0] + length;
            action.EndInterval = range[1] - length;
        }

        private void DetectorsComboBoxOnLoaded(object sender, RoutedEventArgs e)
        {
            var comboBox = sender as ComboBox;
            if (comboBox == null) return;
            // Picks the first detector only when nothing is selected yet, leaving an existing
            // choice untouched.
            if (comboBox.SelectedIndex >= 0) return;
            comboBox.SelectedIndex = 0;
        }

        private void CommandDeleteCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _grdActions.SelectedItems.Count > 0;
        }

        private void CommandDeleteExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // ToArray copies the selection first, since removing actions changes SelectedItems
            // while it is being enumerated.
            foreach (var action in _grdActions.SelectedItems.OfType<CorrectionAction>().ToArray())
            {
                Settings.Actions.Remove(action);                
            }
        }

        public bool NeedChromatogramChart
        {
            get { return true; }
        }
    }
}
