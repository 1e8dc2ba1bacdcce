/*
 * Shows the four scans of a MassTune run, slow and fast sweeps at two masses, each in its own
 * chart, plus a text summary of the fitted mass coefficients. The constructor subscribes to the
 * model and to each mass scan the model lists, and each notification passes only its sender
 * through Wpf.Invoke to OnUpdate. OnUpdate finds the sender's chart through GetPlot and redraws
 * that chart fully, whichever property changed.
 */
using System;
using System.Windows;
using Welnovel.Msd.AutoTune;
using Welnovel.Msd.AutoTune.Tunes;
using Welnovel.Msd.Communication.Scanning;
using Welnovel.Msd.Tuner.Helpers;
using Welnovel.Msd.Tuner.Pages;
using Welnovel.Msd.Tuner.Properties;
using Welnovel.UI.Chart;

namespace Welnovel.Msd.Tuner.TuneViews
{
    class MassTuneViewModel : QueueViewModel
    {
        readonly MassTune _model = new MassTune();
        public MassTune Model { get { return _model; } }

        readonly PointsChart[] _charts = new PointsChart[4];
        public PointsChart[] Charts { get { return _charts; } }

        public MassTuneViewModel()
        {
            for (int i = 0; i < Charts.Length; i++)
            {
                PointsChart chart = new PointsChart();
                chart.AxisX.Label = Resources.Unit_MZ;

                Charts[i] = chart;
            }

            Model.PropertyChanged += (sender, args) => Wpf.Invoke(() => OnUpdate(sender));

            // Subscription happens once, here, for the scans listed in Model.Masses at this point.
            foreach (MassScanBuilded massScan in Model.Masses)
                massScan.PropertyChanged += (sender, args) => Wpf.Invoke(() => OnUpdate(sender));
        }

        /// <summary>
        /// Matches by reference, so the scan object in Model.Masses must be the same instance held
        /// by the matching Slow or Fast property. Returns the plot, the mass for the header and the
        /// target scan rate, or null for any other object, including the model itself.
        /// </summary>
        Tuple<PointsPlot, double, double> GetPlot(MassScanBuilded massScan)
        {
            if (ReferenceEquals(massScan, Model.SlowMass1))
                return Tuple.Create(Charts[0].Plot, Model.Settings.Mass1, Globals.PropertyItems.SlowScanRate.TargetValue);
            if (ReferenceEquals(massScan, Model.SlowMass2))
                return Tuple.Create(Charts[1].Plot, Model.Settings.Mass2, Globals.PropertyItems.SlowScanRate.TargetValue);
            if (ReferenceEquals(massScan, Model.FastMass1))
                return Tuple.Create(Charts[2].Plot, Model.Settings.Mass1, Globals.PropertyItems.FastScanRate.TargetValue);
            if (ReferenceEquals(massScan, Model.FastMass2))
                return Tuple.Create(Charts[3].Plot, Model.Settings.Mass2, Globals.PropertyItems.FastScanRate.TargetValue);

            return null;
        }

        void OnUpdate(object sender)
        {
            MassScanBuilded massScan = sender as MassScanBuilded;
            // For model notifications massScan is null, so the chart block is skipped and only the
            // result text below is refreshed.
            Tuple<PointsPlot, double, double> plot1 = GetPlot(massScan);
            if (massScan != null && plot1 != null)
            {
                PointsPlot plot = plot1.Item1;
                plot.Clear();
                plot.Draw(massScan.ScanBuilded);

                // The split scan adds its centroids over the raw trace, and the header rounds the
                // mass with f0, so 68.6 shows as 69.
                ScanBuilded splitted = massScan.ScanSplitted;
                if (splitted != null) plot.Draw(splitted.Centroids);

                // Peak info is left empty until splitted is available.
                plot.Header.Text = string.Format("{0:f0} {1}\n{2} = {3}\n\n{4}", plot1.Item2, Resources.Unit_U,
                    Resources.Msg_ScanRate, plot1.Item3, splitted != null ? splitted.CalcPeakInfo().ToString(Globals.IsExpert) : string.Empty);
            }

            // Runs for every notification, so the summary appears as soon as Model.Result is set,
            // with default number formatting.
            Tune result = Model.Result;
            if (result != null)
                Result = string.Format("K1={0}, K0min={1}, K0max={2}", result.MassSlope, result.SlowMassIntercept, result.FastMassIntercept);
        }
    }
}
