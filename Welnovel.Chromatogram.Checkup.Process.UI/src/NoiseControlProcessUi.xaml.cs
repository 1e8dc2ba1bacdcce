/*
 * Hosts the noise-control settings of a chromatogram together with presenters for its integrable
 * channels. It links the grid to a chromatogram plot through MessageAggregator messages tagged
 * ChromatogramPlot. Selecting a row publishes that row's time adapters. Adding a row asks for the
 * plot borders, sets the new interval just inside them and assigns a detector not yet used.
 */
namespace Welnovel.Chromatogram.Checkup.Process.UI
{
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    using Welnovel.Chromatogram.Model;
    using Welnovel.Chromatogram.Model.Helpers;

    /// <summary>
    /// Main control for noise control process
    /// </summary>
    public partial class NoiseControlProcessUI
    {
        /// <summary>
        /// Settings
        /// </summary>
        public static readonly DependencyProperty SettingsProperty = DependencyProperty.Register(
            "Settings", 
            typeof(NoiseControlSettings), typeof(NoiseControlProcessUI), new PropertyMetadata(null));

        public NoiseControlSettings Settings
        {
            get { return (NoiseControlSettings)GetValue(SettingsProperty); }
            set { SetValue(SettingsProperty, value); }
        }

        /// <summary>
        /// Detectors
        /// </summary>
        public static readonly DependencyProperty DetectorsProperty = DependencyProperty.Register(
            "Detectors",
            typeof(DetectorPresenters), typeof(NoiseControlProcessUI), new PropertyMetadata(null));

        public DetectorPresenters Detectors
        {
            get { return (DetectorPresenters)GetValue(DetectorsProperty); }
            set { SetValue(DetectorsProperty, value); }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public NoiseControlProcessUI()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Loads the control
        /// </summary>
        /// <param name="data">data</param>
        /// <returns>new control</returns>
        public static NoiseControlProcessUI GetControl(PluginData data, Extras extras)
        {
            // Both values come from the same package chromatogram, so the detector list matches
            // its integrable channels.
            return new NoiseControlProcessUI
            {
                Settings = new NoiseControlSettings(extras, data.Package.Chromatogram), 
                Detectors = new DetectorPresenters(data.Package.Chromatogram)
            };
        }

        private const string ChromatogramPlot = "ChromatogramPlot";

        private void OnDataGridSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!(sender is DataGrid))
            {
                return;
            }

            if (e.AddedItems == null)
            {
                return;
            }

            // Only the first added ChannelNoiseControl is used; other item types, such as a
            // new-item placeholder, are skipped.
            var item = e.AddedItems.OfType<ChannelNoiseControl>().FirstOrDefault();
            if (item == null)
            {
                return;
            }

            // Only the time adapters that are INumberAdapter are sent to the plot.
            MessageAggregator.Publish(item.TimeAdapter.OfType<INumberAdapter>(), ChromatogramPlot);
        }

        private void DataGridOnInitializingNewItem(object sender, InitializingNewItemEventArgs e)
        {
            var grid = sender as DataGrid;
            if (grid == null)
            {
                return;
            }

            // The worker has no DoWork handler, so it finishes at once. Its completion is raised
            // on the UI thread after this handler returns, and it commits the new row then.
            var backgroundWorker = new BackgroundWorker();
            backgroundWorker.RunWorkerCompleted += (s, ev) =>
            {
                grid.CommitEdit(DataGridEditingUnit.Row, true);
            };
            backgroundWorker.RunWorkerAsync();

            var item = e.NewItem as ChannelNoiseControl;
            if (item == null)
            {
                return;
            }

            // The array is published for a subscriber to fill in place. With borders 0 and 10 the
            // step is 0.1, giving an interval of 0.1 to 9.9. If nothing fills it, both ends stay
            // 0.
            var border = new double[2];

            MessageAggregator.Publish(border, ChromatogramPlot);

            var step = (border[1] - border[0]) * 0.01;

            item.BeginInterval = border[0] + step;
            item.EndInterval = border[1] - step;

            // With no detectors, ChannelId is left unset.
            if (!Detectors.Any())
            {
                return;
            }

            // Prefers the first detector whose name no channel setting uses, and otherwise falls
            // back to the first detector.
            var detector = Detectors.FirstOrDefault(d => Settings.Channels.All(ch => ch.ChannelId != d.Name)) ?? Detectors[0];
            item.ChannelId = detector.Name;
        }

        void CbDetectorsLoaded(object sender, RoutedEventArgs e)
        {
            var box = sender as ComboBox;
            if (box == null)
            {
                return;
            }

            // Selects the first entry only when nothing is selected, so an existing choice is
            // kept.
            if (box.SelectedIndex < 0)
            {
                box.SelectedIndex = 0;
            }
        }
    }
}
