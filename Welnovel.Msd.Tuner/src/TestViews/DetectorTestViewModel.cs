/*
 * View models for three test pages; each one owns its test model and exposes it as Model. The lens
 * view model also builds six PointsChart objects labelled in volts. Whenever the result object of
 * a lens channel raises PropertyChanged, it redraws that channel's chart through Wpf.Invoke. The
 * chart is chosen by the integer value of the channel.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;
using Welnovel.Msd.AutoTune.Tests;
using Welnovel.Msd.Communication.Frames;
using Welnovel.Msd.Communication.Helpers;
using Welnovel.Msd.Tuner.Helpers;
using Welnovel.Msd.Tuner.Pages;
using Welnovel.Msd.Tuner.PropertyGrid;
using Welnovel.Msd.Tuner.Properties;
using Welnovel.UI.Chart;
using Math = System.Math;

namespace Welnovel.Msd.Tuner.TestViews
{
    #region DetectorTestViewModel

    internal class DetectorTestViewModel : QueueViewModel
    {
        private readonly DetectorTest _model = new DetectorTest();
        public DetectorTest Model { get { return _model; } }
    }

    #endregion DetectorTestViewModel

    #region PowerSupplyTestViewModel

    internal class PowerSupplyTestViewModel : QueueViewModel
    {
        private readonly PowerSupplyTest _model = new PowerSupplyTest();
        public PowerSupplyTest Model { get { return _model; } }
    }

    #endregion PowerSupplyTestViewModel

    #region LensTestViewModel

    internal class LensTestViewModel : QueueViewModel
    {
        private readonly LensTest _model = new LensTest();
        /// <summary>
        /// One chart for each LensChannel value handled in OnUpdate, indexed by (int)Channel.
        /// </summary>
        private readonly PointsChart[] _charts = new PointsChart[6];

        public LensTest Model { get { return _model; } }
        public PointsChart[] Charts { get { return _charts; } }

        public LensTestViewModel()
        {
            for (var i = 0; i < Charts.Length; i++)
            {
                var chart = new PointsChart();
                chart.AxisX.Label = chart.AxisY.Label = Resources.Unit_V;
                Charts[i] = chart;
            }
            foreach (var lens in Model.Result)
            {
                lens.PropertyChanged += (sender, args) => Wpf.Invoke(() => OnUpdate(sender));
            }
        }

        private void OnUpdate(object sender)
        {
            var lens = sender as LensVoltage;
            if (lens == null) { return; }

            // Clearing happens before the null check, so a result without values leaves an empty
            // chart.
            var plot = Charts[(int)lens.Channel].Plot;
            plot.Clear();
            plot.Header.Text = string.Empty;
            if (lens.Values == null) { return; }

            // The x value of sample i is target.X2Y(i), on a line given by the points (0, Start)
            // and (Count-1, End).
            var target = new Line(0, lens.Start, lens.Values.Count - 1, lens.End);
            // The grey reference line runs from (Start, Start) to (End, End), where measured
            // equals target; sorting by X draws it left to right even when End is less than Start.
            plot.AddPolyline(new[] { new LabeledPoint(lens.Start, lens.Start), new LabeledPoint(lens.End, lens.End), }.OrderBy(point => point.X), Colors.Gray);
            plot.AddPoints(lens.Values.Select((value, i) => new LabeledPoint(target.X2Y(i), value)).OrderBy(point => point.X), Colors.Black, true);

            var name = string.Empty;
            // A channel not listed here leaves the name empty.
            switch (lens.Channel)
            {
                case LensChannel.ElecLens: name = Globals.PropertyItems.ElectronLensVoltage.Name; break;
                case LensChannel.Lens1:   name = Globals.PropertyItems.Lens1Voltage.Name; break;
                case LensChannel.Lens2Gate:   name = Globals.PropertyItems.Lens2Voltage.Name; break;
                case LensChannel.Lens3:   name = Globals.PropertyItems.Lens3Voltage.Name; break;
                case LensChannel.PrefOffset:name = Globals.PropertyItems.PrefilterOffset.Name; break;
                case LensChannel.ElEnergy:name = Globals.PropertyItems.ElectronsEnergy.Name; break;
            }
            plot.Header.Text = Resources.Msg_DependenceOfMeasuredOnTarget + " - " + name + Environment.NewLine;
            // The standard deviation is shown with two decimals (0.1234 gives 0.12); its colour
            // and weight follow IsInRange.
            plot.Header.Inlines.Add(new System.Windows.Documents.Run(string.Format(Environment.NewLine + "{0} = {1:F2}", Resources.Msg_StandardDeviation, lens.StandardDeviation)) { Foreground = BoolToBrushConverter.Convert(lens.IsInRange), FontWeight = BoolToFontWeightConverter.Convert(lens.IsInRange) });
        }
    }

    #endregion LensTestViewModel
}
