/*
 * Displays a ResolutionTune run as four pairs of charts, one pair for each combination of slow or
 * fast scan rate with the first or second mass, plus a text summary of the fitted resolution
 * coefficients. The constructor subscribes to the model and to each ResolutionMass the model
 * lists, and passes the sender and the property name through Wpf.Invoke to OnUpdate. GetPlots maps
 * a mass object to its pair: the even chart holds the width-versus-intercept curve and its header,
 * and the odd chart holds the latest scan. Intercept and Vernier only append to the header that
 * Intercept2Width writes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Welnovel.Msd.AutoTune;
using Welnovel.Msd.AutoTune.Tunes;
using Welnovel.Msd.Communication.Scanning;
using Welnovel.Msd.Tuner.Helpers;
using Welnovel.Msd.Tuner.Pages;
using Welnovel.Msd.Tuner.Properties;
using Welnovel.UI.Chart;

namespace Welnovel.Msd.Tuner.TuneViews
{
    class ResolutionTuneViewModel : QueueViewModel
    {
        readonly ResolutionTune _model = new ResolutionTune();
        public ResolutionTune Model { get { return _model; } }

        readonly PointsChart[] _charts = new PointsChart[8];
        public PointsChart[] Charts { get { return _charts; } }

        public ResolutionTuneViewModel()
        {
            for (int i = 0; i < Charts.Length; i++)
            {
                PointsChart chart = new PointsChart();
                (i % 2 == 0 ? chart.AxisY : chart.AxisX).Label = Resources.Unit_MZ;

                Charts[i] = chart;
            }
            
            Model.PropertyChanged += (sender, args) => Wpf.Invoke(() => OnUpdate(sender, args.PropertyName));

            // Subscription happens once, here, for the masses listed in Model.Masses at this
            // point.
            foreach (ResolutionMass resolutionMass in Model.Masses)
                resolutionMass.PropertyChanged += (sender, args) => Wpf.Invoke(() => OnUpdate(sender, args.PropertyName));
        }

        /// <summary>
        /// Matches by reference against the Slow and Fast properties. Item1 is the even curve
        /// chart, Item2 the odd scan chart, Item3 the mass and Item4 the target scan rate. Any
        /// other object, including the model, yields null.
        /// </summary>
        Tuple<PointsPlot, PointsPlot, int, double> GetPlots(ResolutionMass resolutionMass)
        {
            if (ReferenceEquals(resolutionMass, Model.SlowMass1))
                return Tuple.Create(Charts[0].Plot, Charts[1].Plot, Model.Settings.Mass1, Globals.PropertyItems.SlowScanRate.TargetValue);
            if (ReferenceEquals(resolutionMass, Model.SlowMass2))
                return Tuple.Create(Charts[2].Plot, Charts[3].Plot, Model.Settings.Mass2, Globals.PropertyItems.SlowScanRate.TargetValue);
            if (ReferenceEquals(resolutionMass, Model.FastMass1))
                return Tuple.Create(Charts[4].Plot, Charts[5].Plot, Model.Settings.Mass1, Globals.PropertyItems.FastScanRate.TargetValue);
            if (ReferenceEquals(resolutionMass, Model.FastMass2))
                return Tuple.Create(Charts[6].Plot, Charts[7].Plot, Model.Settings.Mass2, Globals.PropertyItems.FastScanRate.TargetValue);

            return null;
        }

        void OnUpdate(object sender, string property)
        {
            ResolutionMass resolutionMass = sender as ResolutionMass;
            Tuple<PointsPlot, PointsPlot, int, double> plots = GetPlots(resolutionMass);
            // Model notifications give a null resolutionMass, so this block is skipped and only
            // the result text is refreshed.
            if (resolutionMass != null && plots != null)
            {
                switch (property)
                {
                    case "ScanBuilded":
                    {
                        PointsPlot plot = plots.Item2;
                        plot.Clear();

                        ScanBuilded scanBuilded = resolutionMass.ScanBuilded;
                        plot.Draw(scanBuilded);

                        // A null scan still gets the mass line, with the peak info left empty.
                        plot.Header.Text = plots.Item3 + " " + Resources.Unit_U + "\n\n" +
                            (scanBuilded != null ? scanBuilded.CalcPeakInfo().ToString(Globals.IsExpert) : string.Empty);
                        break;
                    }
                    case "Intercept2Width":
                    {
                        PointsPlot plot = plots.Item1;
                        plot.Clear();

                        IList<KeyValuePair<double, double>> pairs = resolutionMass.Intercept2Width;
                        if (pairs != null)
                            plot.AddPolyline(pairs.Select(pair => new LabeledPoint(pair.Key, pair.Value)), Colors.Black, true);

                        // The smoothed curve is drawn in gray over the raw black one, and either
                        // curve may be absent on its own.
                        pairs = resolutionMass.Intercept2WidthSmoothed;
                        if (pairs != null)
                            plot.AddPolyline(pairs.Select(pair => new LabeledPoint(pair.Key, pair.Value)), Colors.Gray, false);

                        // Assigning the header here wipes any Intercept or Vernier lines appended
                        // earlier, so they return only if their notifications fire again.
                        plot.Header.Text = Resources.Msg_DependenceOfWidthOnResolutionIntercept + "\n\n" +
                            Resources.Msg_ScanRate + " = " + plots.Item4;
                        break;
                    }
                    case "Intercept":
                        // Appends rather than replaces, so repeated Intercept notifications stack
                        // several lines under one header.
                        plots.Item1.Header.Text += "\n" + Resources.Msg_ResolutionIntercept + " = " + resolutionMass.Intercept;
                        break;
                    case "Vernier":
                        plots.Item1.Header.Text += "\nVernier = " + resolutionMass.Vernier;
                        break;
                }
            }

            // Runs for every notification, so the summary appears as soon as Model.Result is set.
            Tune result = Model.Result;
            if (result != null)
                Result = string.Format("K1={0}, K0min={1}, K0max={2}", result.ResolutionSlope, result.SlowResolutionIntercept, result.FastResolutionIntercept);
        }
    }
}
