/*
 * Runs free survey scans and shows them. The page only creates the view model that does the work.
 * Scan queues the view model through Globals.QueueExecutor, which calls Run to scan the chosen
 * mass range at the tune's slow rate. After each step past the first, OnStepChanged draws the
 * newest built scan on the UI thread. The drawing varies with the detector: for the electrometer
 * it is the bare trace, otherwise peaks and a TIC header are added. Range presets and the centroid
 * and label switches change what later scans and redraws use.
 */
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using Welnovel.Msd.AutoTune;
using Welnovel.Msd.Tuner.Helpers;
using Welnovel.Msd.Tuner.Properties;
using Welnovel.UI.Chart;
using Welnovel.Msd.Communication.Helpers;
using Welnovel.Msd.Communication.Scanning;

namespace Welnovel.Msd.Tuner.Pages
{
    public partial class ScanningPage
    {
        public ScanningPage()
        {
            InitializeComponent();
            DataContext = new ScanningPageViewModel();
        }
    }

    internal class ScanningPageViewModel : QueueItem
    {
        public override string Name => Resources.Msg_Scanning;

        public PointsChart Chart => _chart;

        private readonly PointsChart _chart = new PointsChart
        {
            AxisX = { Label = Resources.Unit_MZ },
            Plot = { LabelsOrientation = Orientation.Horizontal, UseLabelsDecimator = true }
        };

        public double MinMass
        {
            get { return _minMass; }
            // The value passes through ToRange with bounds 1 and the tune's max mass; the same
            // happens in MaxMass.
            set { SetProperty(ref _minMass, value.ToRange(1, Globals.PropertyItems.MaxMass.TargetValue)); }
        }

        private double _minMass = 10;

        public double MaxMass
        {
            get { return _maxMass; }
            set { SetProperty(ref _maxMass, value.ToRange(1, Globals.PropertyItems.MaxMass.TargetValue)); }
        }

        private double _maxMass = 100;

        public bool IsCentroidsOn
        {
            get { return _isCentroidsOn; }
            set { SetProperty(ref _isCentroidsOn, value); }
        }

        private bool _isCentroidsOn;

        public bool IsLabelsOn
        {
            get { return _isLabelsOn; }
            set { SetProperty(ref _isLabelsOn, value); }
        }

        private bool _isLabelsOn = true;

        public PropertyGrid.PropertyItem<CalibrationGas> CalibrationGas => Globals.PropertyItems.CalibrationGas;

        public PropertyGrid.PropertyItem<bool> IsCathodeOn => Globals.PropertyItems.IsCathodeOn;

        public PropertyGrid.PropertyItem<bool> IsDynodeOn => Globals.PropertyItems.IsDynodeOn;

        public PropertyGrid.PropertyItem<bool> IsMultiplierOn => Globals.PropertyItems.IsMultiplierOn;

        public ICommand Cancel => new Command(_ => Globals.QueueExecutor.Cancel(),
            _ => Globals.QueueExecutor.IsRunning);

        public ICommand Scan => new Command(OnScan, _ => Globals.Msd != null && !Globals.QueueExecutor.IsRunning);

        private void OnScan(object obj)
        {
            Globals.QueueExecutor.ScanAsync(this, new QueueState(Globals.Msd, Globals.Tune.Value, true));
        }

        public ICommand From10To100 => new Command(_ =>
        {
            // MinMass is set before MaxMass, and each setter bounds its own value.
            MinMass = 10;
            MaxMass = 100;
        });

        public ICommand From50To650 => new Command(_ =>
        {
            MinMass = 50;
            MaxMass = 650;
        });

        public ICommand From60To700 => new Command(_ =>
        {
            MinMass = 60;
            MaxMass = 700;
        });

        private static void Export(ScanBuilded scan)
        {
            // A null scan returns before any writer is created, so no file is made.
            if (scan == null)
            {
                return;
            }
            using (TextWriter textWriter = TextWriterExtension.Create("Scan", true))
            {
                textWriter.WriteSeparated("Mass").WriteSeparated("Intensity").WriteLine();
                // ValuesIndexToMass maps each sample index to its mass, so every row holds the
                // mass for index i and the intensity Values[i].
                var result = scan.ValuesIndexToMass;
                for (var i = 0; i < scan.Values.Count; ++i)
                {
                    textWriter.WriteSeparated(result(i)).WriteSeparated(scan.Values[i]).WriteLine();
                }
            }
        }

        private void OnUpdate(ScanBuilded scanBuilded, bool isElectrometer)
        {
            var plot = Chart.Plot;
            plot.Clear();
            plot.Draw(scanBuilded);

            // For an electrometer scan the header text is cleared and no peaks are drawn.
            if (isElectrometer)
            {
                plot.Header.Text = null;
            }
            else
            {
                // The peaks come from Split, and the centroid and label switches, expert mode and
                // the Debug feature flag decide how they are drawn.
                plot.Draw(scanBuilded.Split().ToArray(), IsCentroidsOn, IsLabelsOn, Globals.IsExpert, Globals.Features.HasFlag(Features.Debug));
                Canvas.SetRight(plot.Header, 0);
                // The "g2" format gives two significant digits, so a TIC of 123456 shows as
                // "1.2E+05".
                plot.Header.Text = $"TIC = {scanBuilded.Tic:g2} ";
            }
        }

        /// <summary>
        /// Scans MinMass..MaxMass at the tune's slow rate with the chosen calibration gas until
        /// cancelled.
        /// </summary>
        protected override bool Run(QueueState state, System.Action checkCancellation)
        {
            // Duration is the span divided by the tune's slow rate: the default 10 to 100 range
            // gives 90 / SlowScanRate.
            var method = Method.Create(new MethodScan { MinMass = MinMass, MaxMass = MaxMass, Duration = (MaxMass - MinMass) / state.Tune.SlowScanRate });
            return Globals.QueueExecutor.Scan(this, state, method, CalibrationGas.TargetValue, checkCancellation);
        }

        protected override void OnStepChanged(int step)
        {
            // Steps 0 and 1 never redraw, and nothing is drawn before the first scan is built.
            if (step > 1)
            {
                var scansBuilded = Globals.QueueExecutor.ScansBuilded;
                if (scansBuilded.Any())
                {
                    var buildedScan = scansBuilded.Last();
                    // The method is read here on the calling thread, so the UI callback uses the
                    // electrometer setting of this step.
                    var method = Globals.QueueExecutor.Method;
                    Wpf.Invoke(() => OnUpdate(buildedScan, method.IsElectrometer));
                }
            }
        }
    }
}
