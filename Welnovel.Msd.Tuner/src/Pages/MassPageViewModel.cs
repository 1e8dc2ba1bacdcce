/*
 * Lets the user calibrate the mass scale. A scan covers the two target masses at the fast or the
 * slow rate, and the user copies the chart marker position for each peak into the pair for the
 * current rate. When both pairs are set, Save turns them into a mass slope and per-rate intercepts
 * and writes them to the tune. Scan queues this item through Globals.QueueExecutor, which calls
 * Run, while OnStepChanged redraws the newest built scan. The two measured pairs are shared state
 * that GetMarkerX fills and Save consumes and then resets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using Welnovel.Msd.AutoTune;
using Welnovel.Msd.Communication;
using Welnovel.Msd.Communication.Scanning;
using Welnovel.Msd.Tuner.Helpers;
using Welnovel.Msd.Tuner.Properties;
using Welnovel.UI.Chart;

namespace Welnovel.Msd.Tuner.Pages
{
    internal class MassPageViewModel : QueueItem
    {
        public override string Name => Resources.Msg_MassScale;

        public PointsChart Chart => _chart;

        private readonly PointsChart _chart = new PointsChart { AxisX = { Label = Resources.Unit_MZ } };

        public PropertyGrid.PropertyItem<double> SlowScanRate => Globals.PropertyItems.SlowScanRate;

        public PropertyGrid.PropertyItem<double> FastScanRate => Globals.PropertyItems.FastScanRate;

        public bool IsFastScanRate
        {
            get { return _isFastScanRate; }
            set { SetProperty(ref _isFastScanRate, value); }
        }

        private bool _isFastScanRate = true;

        public TwoMasses TargetTwoMasses => _targetTwoMasses;

        public TwoMasses SlowScanRateTwoMasses => _slowScanRateTwoMasses;

        public TwoMasses FastScanRateTwoMasses => _fastScanRateTwoMasses;

        public IEnumerable<double> TargetMasses => AutoTune.Tunes.FavoriteMass.Items;

        /// <summary>
        /// Reference masses that the measured peaks are mapped onto; Run and both Save formulas
        /// read them, and their gap is 501.97 - 68.99 = 432.98.
        /// </summary>
        private readonly TwoMasses _targetTwoMasses = new TwoMasses { Mass1 = 68.99, Mass2 = 501.97 };

        private readonly TwoMasses _slowScanRateTwoMasses = new TwoMasses();

        private readonly TwoMasses _fastScanRateTwoMasses = new TwoMasses();

        public ICommand GetMarkerX => new Command(OnGetMarkerX, OnGetMarkerXCanExecute);

        private void OnGetMarkerX(object obj)
        {
            // A parameter that is not a string becomes null and matches no case, so nothing is
            // changed.
            switch (obj as string)
            {
                case "Slow1":
                    SlowScanRateTwoMasses.Mass1 = Chart.Plot.MarkerX;
                    break;
                case "Slow2":
                    SlowScanRateTwoMasses.Mass2 = Chart.Plot.MarkerX;
                    break;
                case "Fast1":
                    FastScanRateTwoMasses.Mass1 = Chart.Plot.MarkerX;
                    break;
                case "Fast2":
                    FastScanRateTwoMasses.Mass2 = Chart.Plot.MarkerX;
                    break;
            }
        }

        private bool OnGetMarkerXCanExecute(object obj)
        {
            var key = obj as string;
            // The XOR enables only the buttons of the current rate: with IsFastScanRate true,
            // "Slow1" gives true ^ true = false and "Fast1" gives true ^ false = true. Any other
            // key, null included, follows IsFastScanRate alone.
            return IsFastScanRate ^ (key == "Slow1" || key == "Slow2");
        }

        public ICommand Save => new Command(OnSave, _ => SlowScanRateTwoMasses.IsValid && FastScanRateTwoMasses.IsValid);

        private void OnSave(object obj)
        {
            var tune = Globals.Tune.Value;

            // Slope for one rate: the Rf difference between the two measured peaks, scaled by
            // (MaxMass - 1) and divided by 65535 times the target gap of 432.98.
            Func<double, TwoMasses, double> func = (scanRate, masses) =>
                (tune.Rf(scanRate, masses.Mass2) - tune.Rf(scanRate, masses.Mass1)) *
                (tune.MaxMass - 1) / (ushort.MaxValue * (TargetTwoMasses.Mass2 - TargetTwoMasses.Mass1));

            // The slope stored in the tune is the plain mean of the slow-rate and fast-rate
            // results, so both measured pairs feed it.
            var massSlope = (func(SlowScanRate.TargetValue, SlowScanRateTwoMasses) + func(FastScanRate.TargetValue, FastScanRateTwoMasses)) / 2;

            // Intercept: the Rf at the measured first peak, minus the shared slope carried back to
            // target mass 1 (68.99 - 1 = 67.99 mass units times 65535 / (MaxMass - 1)).
            Func<double, double, double> getMassIntercept = (scanRate, mass) =>
                tune.Rf(scanRate, mass) - (TargetTwoMasses.Mass1 - 1) * ushort.MaxValue * massSlope / (tune.MaxMass - 1);

            var slowMassIntercept = getMassIntercept(SlowScanRate.TargetValue, SlowScanRateTwoMasses.Mass1);
            var fastMassIntercept = getMassIntercept(FastScanRate.TargetValue, FastScanRateTwoMasses.Mass1);

            // The slope is rounded to five decimals and the intercepts to whole numbers before
            // they are written.
            tune.MassSlope = Math.Round(massSlope, 5);
            tune.SlowMassIntercept = Math.Round(slowMassIntercept);
            tune.FastMassIntercept = Math.Round(fastMassIntercept);

            // Reloads the property items from the updated tune so that the edited values show up
            // in them.
            Globals.PropertyItems.ReadFromTune(tune);

            // Sets all four picked masses to NaN, so a new calibration starts from empty pairs.
            SlowScanRateTwoMasses.Mass1 = double.NaN;
            SlowScanRateTwoMasses.Mass2 = double.NaN;
            FastScanRateTwoMasses.Mass1 = double.NaN;
            FastScanRateTwoMasses.Mass2 = double.NaN;
        }

        public ICommand Cancel => new Command(_ => Globals.QueueExecutor.Cancel(),
            _ => Globals.QueueExecutor.IsRunning);

        public ICommand Scan => new Command(OnScan, _ => Globals.Msd != null && !Globals.QueueExecutor.IsRunning);

        private void OnScan(object obj)
        {
            Globals.QueueExecutor.ScanAsync(this, new QueueState(Globals.Msd, Globals.Tune.Value, true));
        }

        /// <summary>
        /// Scans from 5 below the first target mass to 5 above the second, at the fast or slow rate,
        /// with the chosen calibration gas until cancelled; the peaks are then picked on the chart.
        /// </summary>
        protected override bool Run(QueueState state, Action checkCancellation)
        {
            // The window is widened by 5 on each side, so the defaults give 63.99 to 506.97, a
            // span of 442.98.
            var minMass = TargetTwoMasses.Mass1 - 5;
            var maxMass = TargetTwoMasses.Mass2 + 5;
            var scanRate = IsFastScanRate ? FastScanRate.TargetValue : SlowScanRate.TargetValue;
            // Duration is span divided by rate: at a rate of 1000 the default span gives 442.98 /
            // 1000 = 0.44298.
            var method = Method.Create(new MethodScan { MinMass = minMass, MaxMass = maxMass, Duration = (maxMass - minMass) / scanRate });
            return Globals.QueueExecutor.Scan(this, state, method, Globals.PropertyItems.CalibrationGas.TargetValue, checkCancellation);
        }

        protected override void OnStepChanged(int step)
        {
            // Steps 0 and 1 never redraw; a redraw also needs at least one built scan.
            if (step > 1)
            {
                var scansBuilded = Globals.QueueExecutor.ScansBuilded;
                if (scansBuilded.Any())
                {
                    var buildedScan = scansBuilded.Last();
                    // The newest scan is taken before Wpf.Invoke and the plot is cleared and
                    // redrawn inside it, so the chart shows one scan at a time.
                    Wpf.Invoke(() =>
                    {
                        var plot = Chart.Plot;
                        plot.Clear();
                        plot.Draw(buildedScan);
                        plot.Draw(buildedScan.Split().ToArray(), true, false, true, false);
                    });
                }
            }
        }
    }
}
