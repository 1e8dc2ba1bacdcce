/*
 * Turns the progress of a CoeffsTune run into four charts and a result string. The constructor
 * subscribes to the model's change notifications and passes each property name through Wpf.Invoke
 * to OnUpdate, which picks the chart to redraw from that name. The gain chart is shared by two
 * notifications: Gain2Multiplier redraws the measured curve, and Result overlays the fitted curve
 * without clearing. Every notification, whatever its name, also refreshes the Result text once
 * coefficients exist.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Media;
using Welnovel.Msd.AutoTune;
using Welnovel.Msd.AutoTune.Tunes;
using Welnovel.Msd.Communication.Helpers;
using Welnovel.Msd.Communication.Scanning;
using Welnovel.Msd.Tuner.Helpers;
using Welnovel.Msd.Tuner.Pages;
using Welnovel.Msd.Tuner.Properties;
using Welnovel.UI.Chart;

namespace Welnovel.Msd.Tuner.TuneViews
{
    class CoeffsTuneViewModel : QueueViewModel
    {
        readonly CoeffsTune _model = new CoeffsTune();
        public CoeffsTune Model { get { return _model; } }

        readonly PointsChart _scanChart = new PointsChart(), _multiplierChart = new PointsChart(),
            _heightsChart = new PointsChart(), _gainChart = new PointsChart();

        public PointsChart ScanChart { get { return _scanChart; } }
        public PointsChart MultiplierChart { get { return _multiplierChart; } }
        public PointsChart HeightsChart { get { return _heightsChart; } }
        public PointsChart GainChart { get { return _gainChart; } }

        public CoeffsTuneViewModel()
        {
            ScanChart.AxisX.Label = Resources.Unit_MZ;
            MultiplierChart.AxisX.Label = Resources.Unit_V;
            GainChart.AxisY.Label = Resources.Unit_V;

            // Only the property name is passed on, and OnUpdate reads the current values back from
            // Model when it runs, so it draws the latest state rather than a snapshot taken when
            // the event fired.
            Model.PropertyChanged += (sender, args) => Wpf.Invoke(() => OnUpdate(args.PropertyName));
        }

        void OnUpdate(string property)
        {
            switch (property)
            {
                case "ScanBuilded":
                {
                    PointsPlot plot = ScanChart.Plot;
                    plot.Clear();

                    ScanBuilded scanBuilded = Model.ScanBuilded;
                    plot.Draw(scanBuilded);

                    // The header shows the configured mass, then a blank line, then the peak
                    // summary, whose level of detail depends on Globals.IsExpert.
                    plot.Header.Text = Model.Settings.Mass + " " + Resources.Unit_U + "\n\n" +
                        scanBuilded.CalcPeakInfo().ToString(Globals.IsExpert);
                    break;
                }
                case "Multiplier2Height":
                {
                    PointsPlot plot = MultiplierChart.Plot;
                    plot.Clear();

                    IList<KeyValuePair<double, double>> multiplier2Height = Model.Multiplier2Height;
                    if (multiplier2Height != null)
                        plot.AddPolyline(multiplier2Height.Select(pair => new LabeledPoint(pair.Key, pair.Value)), Colors.Black, true);

                    plot.Header.Text = Resources.Msg_DependenceOfHeightOnMultiplier;
                    break;
                }
                case "Heights":
                {
                    PointsPlot plot = HeightsChart.Plot;
                    plot.Clear();

                    IList<double> heights = Model.Heights;
                    if (heights != null)
                        plot.AddPoints(heights.Select((value, i) => new LabeledPoint(i, value)), Colors.Black, true);

                    // g3 keeps three significant digits, so an average of 1234.5 shows as 1.23E+03
                    // and an RSD of 0.04567 shows as 0.0457.
                    plot.Header.Text = string.Format("{0}\n\n{1} = {2:g3}\n{3} = {4:g3}",
                        Resources.Msg_DependenceOfHeightOnScan, Resources.Msg_Average, Model.AvgHeight,
                        Resources.Msg_RelativeStandardDeviation, Model.RsdHeight);
                    break;
                }
                case "Gain2Multiplier":
                {
                    PointsPlot plot = GainChart.Plot;
                    plot.Clear();

                    IList<KeyValuePair<double, double>> gain2Multiplier = Model.Gain2Multiplier;
                    if (gain2Multiplier != null)
                        plot.AddPolyline(gain2Multiplier.Select(pair => new LabeledPoint(pair.Key, pair.Value)), Colors.Black, true);

                    plot.Header.Text = Resources.Msg_DependenceOfMultiplierOnGain;
                    break;
                }
                // Draws the fit over the measured gain curve without clearing it, so a later
                // Gain2Multiplier notification clears the plot and removes this gray curve.
                // Nothing is drawn until both the measured pairs and the coefficients exist.
                case "Result":
                {
                    IList<KeyValuePair<double, double>> gain2Multiplier = Model.Gain2Multiplier;
                    if (gain2Multiplier != null && Model.Result != null)
                        GainChart.Plot.AddPolyline(gain2Multiplier.Select(pair =>
                            new LabeledPoint(pair.Key, Math.Exp(Polynomial.CalcValue(Model.Result, Math.Log(pair.Key))))), Colors.Gray, false);
                    break;
                }
            }

            // Runs after every case, including names the switch ignores. Coefficients are joined
            // by the culture's list separator plus a space, so under en-US three coefficients read
            // like 0.5, 1.2, -0.03.
            if (Model.Result != null)
                Result = string.Join(CultureInfo.CurrentCulture.TextInfo.ListSeparator + " ", Model.Result.Select(coeff => coeff.ToString("g3")));
        }
    }
}
