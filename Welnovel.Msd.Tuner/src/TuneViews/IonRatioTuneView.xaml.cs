/*
 * Code-behind views and view models for several tune steps, each view model owning a tune model
 * plus the charts that show its progress. Most view models subscribe to their model's
 * PropertyChanged and pass the property name through Wpf.Invoke into an OnUpdate switch, which
 * redraws charts for names such as "ScanBuilded" or "Masses" and refreshes the Result text. The
 * report and ion-offset view models keep one chart per mass and rebuild that collection whenever
 * the mass list changes. The ion-offset view model also subscribes to each mass object and draws
 * extra markers from a Render hook. The views only load their XAML, except the report view, which
 * starts report generation on a key chord.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using Welnovel.Msd.AutoTune;
using Welnovel.Msd.AutoTune.Tunes;
using Welnovel.Msd.Communication;
using Welnovel.Msd.Communication.Helpers;
using Welnovel.Msd.Communication.Scanning;
using Welnovel.Msd.Tuner.Helpers;
using Welnovel.Msd.Tuner.Pages;
using Welnovel.Msd.Tuner.Properties;
using Welnovel.UI.Chart;

namespace Welnovel.Msd.Tuner.TuneViews
{
    /// <summary>
    /// Exposes its model only: it has no chart and does not subscribe to model changes.
    /// </summary>
    internal class SetTuneViewModel : QueueViewModel
    {
        private readonly SetTune _model = new SetTune();
        public SetTune Model { get { return _model; } }
    }

    // Interaction logic for IonRatioTuneView.xaml
    public partial class IonRatioTuneView : UserControl
    {
        public IonRatioTuneView()
        {
            InitializeComponent();
        }
    }

    internal class IonRatioTuneViewModel : QueueViewModel
    {
        private readonly IonRatioTune _model = new IonRatioTune();
        public IonRatioTune Model { get { return _model; } }

        private readonly PointsChart _chart = new PointsChart();
        public PointsChart Chart { get { return _chart; } }

        public IonRatioTuneViewModel()
        {
            Chart.AxisX.Label = Resources.Unit_MZ;
            // The event handler does not touch the chart itself; it hands the property name to
            // OnUpdate through Wpf.Invoke.
            Model.PropertyChanged += (sender, args) => Wpf.Invoke(() => OnUpdate(args.PropertyName));
        }

        void OnUpdate(string property)
        {
            switch (property)
            {
                case "ScanBuilded":
                    {
                        var plot = Chart.Plot;
                        var scanBuilded = Model.ScanBuilded;
                        if (scanBuilded == null) return;
                        // A scan index of zero or below starts a fresh plot. Later scans add
                        // another polyline to the same plot, so one sweep shows its successive
                        // scans overlaid.
                        if (scanBuilded.ScanIndex <= 0) plot.Clear();

                        // Maps a value's position to its mass on the X axis, so Values[3] is drawn
                        // at indexToMass(3).
                        var indexToMass = scanBuilded.ValuesIndexToMass;
                        plot.AddPolyline(scanBuilded.Values.Select((value, i) => new LabeledPoint(indexToMass(i), value)), System.Windows.Media.Colors.Black);
                        break;
                    }
            }
            // Runs after every property change, not only ScanBuilded. Coefficients are joined with
            // the culture's list separator and a space, each to three significant digits: 1.23456
            // and 0.5 with a comma separator give "1.23, 0.5".
            if (Model.Result != null) Result = string.Join(System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator + " ", Model.Result.Select(interval => interval.Coeff.ToString("g3")));
        }
    }

    // Interaction logic for GainTuneView.xaml
    public partial class GainTuneView : UserControl
    {
        public GainTuneView()
        {
            InitializeComponent();
        }
    }

    internal class GainTuneViewModel : QueueViewModel
    {
        private readonly GainTune _model = new GainTune();
        public GainTune Model { get { return _model; } }

        private readonly PointsChart _chart = new PointsChart();
        public PointsChart Chart { get { return _chart; } }

        public GainTuneViewModel()
        {
            Chart.AxisX.Label = Resources.Unit_MZ;
            Model.PropertyChanged += (sender, args) => Wpf.Invoke(() => OnUpdate(args.PropertyName));
        }

        void OnUpdate(string property)
        {
            switch (property)
            {
                case "ScanBuilded":
                    {
                        var plot = Chart.Plot;
                        var scanBuilded = Model.ScanBuilded;

                        // The plot is cleared even when the scan is null, which leaves an empty
                        // chart.
                        plot.Clear();
                        plot.Draw(scanBuilded);
                        if (scanBuilded != null) plot.Draw(scanBuilded.Centroids);

                        // The header holds the target mass and, when a scan exists, its peak info,
                        // whose detail follows Globals.IsExpert.
                        plot.Header.Text = Model.Settings.Mass + " " + Resources.Unit_U + "\n\n"
                                         + (scanBuilded != null ? scanBuilded.CalcPeakInfo().ToString(Globals.IsExpert) : string.Empty);
                    }
                    break;
            }
            if (Model.Result != null) Result = Model.Result.Value.ToString("G");
        }
    }

    // Interaction logic for ReportTuneView.xaml
    public partial class ReportTuneView : UserControl
    {
        public ReportTuneView()
        {
            InitializeComponent();
        }

        void OnKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Keyboard.IsKeyDown reads the current key state, so R, E and P can be pressed in any
            // order. The key that completes the chord triggers the report.
            if (Keyboard.IsKeyDown(Key.R) && Keyboard.IsKeyDown(Key.E) && Keyboard.IsKeyDown(Key.P))
            {
                var viewModel = DataContext as ReportTuneViewModel;
                // Does nothing without a ReportTuneViewModel as data context or without
                // Globals.Msd.
                if ((viewModel == null) || (Globals.Msd == null)) return;
                var tune = Globals.Tune.Value;
                if (tune != null) viewModel.Model.GenerateReport(new QueueState(Globals.Msd, tune, true));
            }
        }
    }

    internal class ReportTuneViewModel : QueueViewModel
    {
        private readonly ReportTune _model = new ReportTune();
        private readonly PointsChart _scanChart;
        private readonly ObservableCollection<PointsChart> _massCharts = new ObservableCollection<PointsChart>();

        public ReportTune Model { get { return _model; } }

        /// <summary>
        /// Static, and a new Command is built on each read. It can execute only while Globals.Msd
        /// is set, and TaskViewModel reuses it for its report-folder button.
        /// </summary>
        public static System.Windows.Input.ICommand Explore
        {
            get
            {
                return new Command(OnExplore, obj => Globals.Msd != null);
            }
        }
        static void OnExplore(object obj)
        {
            // The path is computed before the try, so only directory creation and Process.Start
            // failures reach the message box.
            var fullPath = ReportStorage.GetReportsPath(Globals.Msd.Connection.Identify.SerialId, "Tune");
            try
            {
                if (!System.IO.Directory.Exists(fullPath)) System.IO.Directory.CreateDirectory(fullPath);
                // Starting a process on a directory path opens that folder in the shell.
                System.Diagnostics.Process.Start(fullPath);
            }
            catch (Exception exception)
            {
                Wpf.ShowMessageBox(exception.Message + Environment.NewLine + fullPath, System.Windows.MessageBoxImage.Error);
            }
        }

        public ReportTuneViewModel()
        {
            _scanChart = new PointsChart();
            _scanChart.Plot.LabelsOrientation = System.Windows.Controls.Orientation.Horizontal;
            _scanChart.Plot.UseLabelsDecimator = true;
            _scanChart.Plot.Padding = new System.Windows.Thickness(1, 0, 1, 0);
            _scanChart.AxisX.Label = Resources.Unit_MZ;
            _scanChart.AxisY.Label = "%";
            // Builds one empty chart per configured mass, so the collection matches the settings
            // before any data arrives.
            ResizeCharts(_massCharts, Model.Settings.Masses.Count);

            Model.PropertyChanged += (sender, args) => Wpf.Invoke(() => OnUpdate(args.PropertyName));

            // Data events feed the same OnUpdate as model events, so property names from both
            // sources share one switch.
            Model.Data.PropertyChanged += (sender, args) => Wpf.Invoke(() => OnUpdate(args.PropertyName));
        }

        public PointsChart ScanChart { get { return _scanChart; } }
        public IEnumerable<PointsChart> MassCharts { get { return _massCharts; } }

        /// <summary>
        /// Rebuilds from scratch: existing charts and their contents are dropped. The first chart
        /// gets a zero top border and every later one gets 1, which draws separator lines between
        /// the stacked charts. A count of 3 gives borders 0, 1, 1, and a count of 0 leaves the
        /// collection empty.
        /// </summary>
        private static void ResizeCharts(ICollection<PointsChart> charts, int count)
        {
            charts.Clear();
            var border = 0.0;
            for (var i = 0; i < count; i++)
            {
                var chart = new PointsChart();
                chart.AxisX.Label = Resources.Unit_MZ;
                chart.BorderThickness = new System.Windows.Thickness(0, border, 0, 0);
                charts.Add(chart);
                border = 1;
            }
        }

        private void OnUpdate(string property)
        {
            switch (property)
            {
                case "Settings":
                    ResizeCharts(_massCharts, Model.Settings.Masses.Count);
                    break;
                case "ScanBuilded":
                    {
                        var plot = ScanChart.Plot;

                        plot.Clear();
                        var scanBuilded = Model.ScanBuilded;
                        // Either break leaves the plot cleared. The empty check also keeps Max
                        // from throwing on an empty sequence.
                        if (scanBuilded == null) break;
                        var centroids = scanBuilded.Centroids.ToArray();
                        if (centroids.Length == 0) break;
                        var max = centroids.Max(centroid => centroid.Value);
                        // Scales each centroid to a percentage of the largest one, so values 200
                        // and 50 become 100 and 25. Only points above 0.5 percent get a label,
                        // with no decimals, and the percentage also becomes the point's Weight.
                        var points = centroids.Select(centroid => new { centroid, percent = (centroid.Value * 100) / max })
                                              .Select(e => new LabeledPoint(e.centroid.Mass, e.percent, e.percent > 0.5 ? e.percent.ToString("F0") : null) { Weight = e.percent });
                        plot.AddSpectrum(points, System.Windows.Media.Colors.Black);
                        break;
                    }
                case "Masses":
                    var masses = Model.Data.Masses;
                    // The charts are recreated on every Masses change and then filled in order.
                    // The header reads Settings.Masses[i], so Settings.Masses must hold at least
                    // masses.Count entries.
                    ResizeCharts(_massCharts, masses.Count);
                    for (var i = 0; i < masses.Count; i++)
                    {
                        var plot = _massCharts[i].Plot;
                        var scanBuilded = masses[i].ScanBuilded;

                        plot.Clear();
                        plot.Draw(scanBuilded);

                        plot.Header.Text = Model.Settings.Masses[i] + " " + Resources.Unit_U + Environment.NewLine + Environment.NewLine
                                         + (scanBuilded != null ? scanBuilded.CalcPeakInfo().ToString(Globals.IsExpert) : string.Empty);
                    }
                    break;
            }
        }
    }

    // Interaction logic for IonOffsetTuneView.xaml
    public partial class IonOffsetTuneView : UserControl
    {
        public IonOffsetTuneView()
        {
            InitializeComponent();
        }
    }

    internal class IonOffsetTuneViewModel : QueueViewModel
    {
        private readonly IonOffsetTune _model = new IonOffsetTune();
        public IonOffsetTune Model { get { return _model; } }

        /// <summary>
        /// The summary chart plots against voltage on the X axis, while each per-mass chart uses
        /// m/z.
        /// </summary>
        private readonly PointsChart _chart = new PointsChart { AxisX = { Label = Resources.Unit_V } };
        public PointsChart Chart { get { return _chart; } }

        private readonly ObservableCollection<PointsChart> _massCharts = new ObservableCollection<PointsChart>();
        public IEnumerable<PointsChart> MassCharts { get { return _massCharts; } }

        public IonOffsetTuneViewModel()
        {
            // Draws one marker per mass at its IonOffset, in that mass's colour at half alpha. The
            // index advances even for non-finite offsets that are skipped, so marker colours stay
            // aligned with the mass charts. Color is a struct, so halving c.A (255 becomes 127)
            // leaves the shared brush unchanged.
            Chart.Plot.Render += (context, viewX, viewY) =>
                                 {
                                     var i = -1;
                                     foreach (var mass in Model.Masses)
                                     {
                                         i++;
                                         if (mass.IonOffset.IsFinite())
                                         {
                                             var c = GetBrushByIndex(i).Color;
                                             c.A /= 2;
                                             Chart.Plot.DrawMarkerX(context, viewX, mass.IonOffset, c);
                                         }
                                     }
                                 };
            Model.PropertyChanged += (sender, args) => Wpf.Invoke(() => OnUpdate(sender, args.PropertyName));
        }

        /// <summary>
        /// Fixed palette for indices 0 to 9. Index 10 and above, and any negative index, fall back
        /// to Gray.
        /// </summary>
        private static System.Windows.Media.SolidColorBrush GetBrushByIndex(int index)
        {
            switch (index)
            {
                case 0: return System.Windows.Media.Brushes.Blue;
                case 1: return System.Windows.Media.Brushes.Green;
                case 2: return System.Windows.Media.Brushes.Red;
                case 3: return System.Windows.Media.Brushes.Cyan;
                case 4: return System.Windows.Media.Brushes.Yellow;
                case 5: return System.Windows.Media.Brushes.Violet;
                case 6: return System.Windows.Media.Brushes.LightSkyBlue;
                case 7: return System.Windows.Media.Brushes.LightGreen;
                case 8: return System.Windows.Media.Brushes.LightCoral;
                case 9: return System.Windows.Media.Brushes.Orange;
                default: return System.Windows.Media.Brushes.Gray;
            }
        }

        private void OnUpdate(object sender, string property)
        {
            // Events from both the model and each IonOffsetMass arrive here, so the sender decides
            // which switch applies.
            if (sender == Model)
            {
                switch (property)
                {
                    case "Masses":
                        // A new mass list clears the summary plot and builds one chart per mass
                        // with the same border scheme as the report view. It also subscribes to
                        // each mass so that its scan and curve updates reach this method.
                        Chart.Plot.Clear();
                        _massCharts.Clear();
                        var border = 0.0;
                        foreach (var mass in Model.Masses)
                        {
                            var chart = new PointsChart();
                            chart.AxisX.Label = Resources.Unit_MZ;
                            chart.BorderThickness = new System.Windows.Thickness(0, border, 0, 0);
                            _massCharts.Add(chart);
                            border = 1;

                            mass.PropertyChanged += (o, e) => Wpf.Invoke(() => OnUpdate(o, e.PropertyName));
                        }
                        break;
                    case "Result":
                        var result = Model.Result;
                        if (result != null) Result = string.Format("K0min={0}, K0max={1}", result.IonOffsetMin, result.IonOffsetMax);
                        break;
                }
            }
            if (sender is IonOffsetMass)
            {
                switch (property)
                {
                    case "ScanBuilded":
                        {
                            var index = -1;
                            // Finds the sender's position by reference. That same position selects
                            // its chart, its colour and its Settings.Masses entry, so the charts
                            // must already have been built by a "Masses" event.
                            foreach (var mass in Model.Masses)
                            {
                                index++;
                                if (sender == mass)
                                {
                                    var plot = _massCharts[index].Plot;
                                    var brush = GetBrushByIndex(index);
                                    plot.Clear();
                                    plot.Draw(mass.ScanBuilded, brush.Color);

                                    var inlines = plot.Header.Inlines;
                                    inlines.Clear();
                                    inlines.Add(new System.Windows.Documents.Run(Model.Settings.Masses[index] + " " + Resources.Unit_U + "\n\n") { Foreground = brush });
                                    // There is no null check here, so this relies on ScanBuilded
                                    // being set whenever this event fires.
                                    inlines.Add(new System.Windows.Documents.Run(mass.ScanBuilded.CalcPeakInfo().ToString(Globals.IsExpert)));
                                }
                            }
                        }
                        break;
                    case "IonOffsetIndex2Height":
                        {
                            // Only the last mass's curve triggers a redraw. All masses' curves are
                            // then drawn together, with height at each index j plotted against
                            // Index2Voltage(j) in the colour that mass uses elsewhere.
                            if (sender != Model.Masses.LastOrDefault()) break;
                            var plot = Chart.Plot;
                            plot.Clear();
                            var i = 0;
                            foreach (var m in Model.Masses)
                            {
                                plot.AddPolyline(m.IonOffsetIndex2Height.Select((v, j) => new LabeledPoint(Model.Settings.Index2Voltage(j), v)), GetBrushByIndex(i).Color, true);
                                i++;
                            }
                            plot.Header.Text = Resources.Msg_DependenceOfHeightOnIonOffset;
                        }
                        break;
                    case "IonOffset":
                        // Only invalidates the plot, so the Render hook redraws the offset markers
                        // without rebuilding the curves.
                        Chart.Plot.InvalidateVisual();
                        break;
                }
            }
        }
    }
}
