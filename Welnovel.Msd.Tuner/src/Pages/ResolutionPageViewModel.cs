/*
 * Runs a repeating resolution check on the instrument and draws each scan into one of six charts.
 * The Scan command queues this item on the shared queue executor, which later calls Run with a
 * state holding the instrument and tune. Run switches to the selected calibration gas once, then
 * loops over a slow and a fast scan method covering a fixed list of masses. Each scan callback
 * copies the scan and marshals an update onto the UI thread to redraw one chart. The Run loop has
 * no exit condition of its own: it returns false when a send-and-scan call fails, and otherwise
 * goes on until checkCancellation stops it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Welnovel.Msd.AutoTune;
using Welnovel.Msd.AutoTune.Helpers;
using Welnovel.Msd.AutoTune.Tunes;
using Welnovel.Msd.Communication.Frames;
using Welnovel.Msd.Communication.Scanning;
using Welnovel.Msd.Tuner.Helpers;
using Welnovel.Msd.Tuner.PropertyGrid;
using Welnovel.Msd.Tuner.Properties;
using Welnovel.UI.Chart;

namespace Welnovel.Msd.Tuner.Pages
{
    internal class ResolutionPageViewModel : QueueItem
    {
        /// <summary>
        /// Six charts are used because there are two scan rates times these three masses; adding a
        /// mass without more charts would make the chart index in Run run past the array.
        /// </summary>
        private readonly double[] _masses = new[] { 68.99, 218.99, 501.97 };
        private readonly PointsChart[] _charts = new PointsChart[6];
        /// <summary>
        /// Read inside each UI update, so toggling it changes the next redraw without restarting
        /// the scan.
        /// </summary>
        private bool _isCentroidsOn = false;

        public override string Name
        {
            get { return Resources.Msg_ResolutionMasses; }
        }

        public PointsChart[] Charts
        {
            get { return _charts; }
        }

        public PropertyItem<CalibrationGas> CalibrationGas
        {
            get { return Globals.PropertyItems.CalibrationGas; }
        }

        public bool IsCentroidsOn
        {
            get { return _isCentroidsOn; }
            set
            {
                SetProperty(ref _isCentroidsOn, value);
            }
        }

        public double[] Masses
        {
            get { return _masses; }
        }

        public IEnumerable<double> FavoriteMasses
        {
            get { return FavoriteMass.Items; }
        }

        public PropertyItem<double> ResolutionSlope
        {
            get { return Globals.PropertyItems.ResolutionSlope; }
        }

        public PropertyItem<double> SlowResolutionIntercept
        {
            get { return Globals.PropertyItems.SlowResolutionIntercept; }
        }

        public PropertyItem<double> FastResolutionIntercept
        {
            get { return Globals.PropertyItems.FastResolutionIntercept; }
        }

        public PropertyItem<double> MassSlope
        {
            get { return Globals.PropertyItems.MassSlope; }
        }

        public PropertyItem<double> SlowMassIntercept
        {
            get { return Globals.PropertyItems.SlowMassIntercept; }
        }

        public PropertyItem<double> FastMassIntercept
        {
            get { return Globals.PropertyItems.FastMassIntercept; }
        }

        public ICommand Cancel
        {
            get
            {
                // Cancel is enabled exactly while the executor is running, and Scan only while it
                // is not and an instrument exists, so the two are never enabled together.
                return new Command(
                    delegate
                    {
                        Globals.QueueExecutor.Cancel();
                    },
                    delegate
                    {
                        return Globals.QueueExecutor.IsRunning;
                    }
                    );
            }
        }

        public ICommand Scan
        {
            get
            {
                return new Command(
                    OnScan,
                    delegate
                    {
                        return Globals.Msd != null && !Globals.QueueExecutor.IsRunning;
                    }
                    );
            }
        }

        private void OnScan(object obj)
        {
            // The instrument and tune are captured from the globals at click time; the executor
            // later passes this state to Run.
            Globals.QueueExecutor.ScanAsync(this, new QueueState(Globals.Msd, Globals.Tune.Value, true));
        }

        /// <summary>
        /// Redraws a plot from scratch: first the whole scan, then the pieces from Split drawn over
        /// it, with the centroid flag passed through.
        /// </summary>
        private static void OnUpdate(ScanBuilded scanBuilded,
                                     PointsPlot plot,
                                     bool isCentroidsOn,
                                     double mass,
                                     double scanRate,
                                     PeakInfo peak
            )
        {
            plot.Clear();

            plot.Draw(scanBuilded);
            plot.Draw(scanBuilded
                          .Split()
                          .ToArray(),
                      isCentroidsOn, false, true);

            // The mass is shown with no decimals, so 218.99 appears as 219, and the peak text
            // depends on Globals.IsExpert.
            plot.Header.Text = string.Format("{0:f0} {1}\n{2} = {3}\n\n{4}",
                                              mass,
                                              Resources.Unit_U,
                                              Resources.Msg_ScanRate,
                                              scanRate,
                                              peak.ToString(Globals.IsExpert)
                );
        }

        /// <summary>
        /// Scans the three masses (±5) at the slow and then the fast rate, with the chosen
        /// calibration gas, until cancelled: charts 0-2 show the slow scans, 3-5 the fast ones.
        /// </summary>
        protected override bool Run(QueueState state, Action checkCancellation)
        {
            // The gas is set once, before the loop, so changing the selection during a run has no
            // effect until the next run.
            state.Msd.SetCalibrationGas(CalibrationGas.TargetValue, checkCancellation);
            // Index 0 is the slow rate and index 1 the fast rate; both are read once from the tune
            // when Run starts.
            var scanRates = new[] { state.Tune.SlowScanRate, state.Tune.FastScanRate };
            for (;;)
            {
                for (var rate = 0; rate < scanRates.Length; rate++)
                {
                    checkCancellation();
                    var scanRate = scanRates[rate];
                    // Each mass gets a window 10 u wide, and its duration is 10 divided by the
                    // rate, so a rate of 500 gives 0.02 for each window.
                    var method = Method.Create(Masses.Select(mass => new MethodScan { MinMass = mass - 5, MaxMass = mass + 5, Duration = 10 / scanRate }));
                    // For example, the fast rate (index 1) with three masses gives offset 3, so
                    // the scan of the third mass lands in chart 5.
                    var chartOffset = rate * Masses.Length;
                    // A false result from the send ends Run with false; otherwise the rates
                    // alternate until cancellation.
                    if (!state.Msd.SendMethodAndScan(method, state.Tune, state.Noise, null, scan =>
                        {
                            // The copy is the one handed to the UI-thread update and used to
                            // compute the peak info.
                            var scanBuilded = scan.Clone();
                            // ScanIndex is used both as the position in Masses and as the offset
                            // into the charts, so it must stay below the mass count.
                            var index = scan.ScanIndex;
                            // The peak info is computed on the UI thread inside the lambda, from
                            // the copy.
                            Wpf.Invoke(() => OnUpdate(scanBuilded, Charts[chartOffset + index].Plot, IsCentroidsOn, Masses[index], scanRate, scanBuilded.CalcPeakInfo()));
                        }))
                        return false;
                }
            }
        }

        public ResolutionPageViewModel()
        {
            // Every chart must exist before Run starts, because the update indexes Charts without
            // a null check.
            for (var i = 0; i < Charts.Length; i++)
            {
                var chart = new PointsChart();
                chart.AxisX.Label = Resources.Unit_MZ;
                Charts[i] = chart;
            }
        }
    }
}
