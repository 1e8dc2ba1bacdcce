/*
 * Repeatedly sweeps the device over a frequency range and plots the readings, which arrive
 * interleaved in groups of three channels. Test starts a scan through Globals.QueueExecutor with
 * this item, and the executor then calls Run. Run queries one sweep at a time and passes each
 * result to OnUpdate through Wpf.Invoke until a query returns null. OnUpdate redraws the three
 * channel curves and finds the midpoint between the first and last points at or above half the
 * peak of the first two channels averaged. It stores three markers around that midpoint for the
 * chart's Render handler to draw and writes the midpoint and a disbalance figure into the chart
 * header.
 */
using System;
using System.Windows.Input;
using System.Windows.Media;
using Welnovel.Msd.AutoTune;
using Welnovel.Msd.Communication.Frames;
using Welnovel.Msd.Communication.Helpers;
using Welnovel.UI.Chart;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Msd.Tuner.Helpers;

namespace Welnovel.Msd.Tuner.Pages
{
    internal class DebugGraphPageViewModel : QueueItem
    {
        private readonly PointsChart _chart = new PointsChart { Plot = { UseLabelsDecimator = true } };
        /// <summary>
        /// Frequencies that are redrawn as markers on every render. OnUpdate clears them after each
        /// sweep and stores the centre and the centre ± DeltaFrequency.
        /// </summary>
        private readonly List<double> _markers = new List<double>();

        public override string Name
        {
            get { return "Debug"; }
        }

        public double MinFrequency { get; set; }
        public double MaxFrequency { get; set; }
        public double StepFrequency { get; set; }
        public ushort Amplitude { get; set; }
        public double DeltaFrequency { get; set; }

        public PointsChart Chart
        {
            get { return _chart; }
        }

        public ICommand Cancel
        {
            get
            {
                // A new Command is built on each get, and it is enabled only while the queue
                // executor reports a scan in progress.
                return new Command
                (
                    obj => Globals.QueueExecutor.Cancel(),
                    obj => Globals.QueueExecutor.IsRunning
                );
            }
        }

        public ICommand Test
        {
            get
            {
                // Enabled only when a device is present and no scan is running.
                return new Command
                (
                    OnTest,
                    obj => Globals.Msd != null && !Globals.QueueExecutor.IsRunning
                );
            }
        }

        private void OnTest(object obj)
        {
            Globals.QueueExecutor.ScanAsync(this, new QueueState(Globals.Msd, Globals.Tune.Value, true));
        }

        public DebugGraphPageViewModel()
        {
            // With these defaults the sweep runs from 1050 to 1150 in 0.5 steps, which is 200
            // points, and the window is ±15 around the detected centre.
            MinFrequency = 1050;
            MaxFrequency = 1150;
            StepFrequency = 0.5;
            Amplitude = 60000;
            DeltaFrequency = 15;

            Chart.Plot.Render += (context, viewX, viewY) =>
            {
                foreach (var marker in _markers)
                    Chart.Plot.DrawMarkerX(context, viewX, marker);
            };
        }

        /// <summary>
        /// Maps a per-channel point index to its frequency; with the defaults, index 10 gives 1050
        /// + 0.5 × 10 = 1055.
        /// </summary>
        public double Index2Frequency(int index)
        {
            return MinFrequency + StepFrequency * index;
        }

        /// <summary>
        /// Inverse of Index2Frequency, rounded to the nearest index: 1075.3 gives 25.3 / 0.5 =
        /// 50.6, so 51.
        /// </summary>
        public int Frequency2Index(double frequency)
        {
            return (int)Math.Round((frequency - MinFrequency) / StepFrequency);
        }

        /// <summary>
        /// Averages the first two readings of each triple into one item and skips the third. The
        /// item is flagged overloaded if either reading is. The Count - 1 bound drops a trailing
        /// group with fewer than two readings.
        /// </summary>
        private static IEnumerable<FreqItem> TransformValues_ElectronicsNew(IList<FreqItem> values)
        {
            for (int i = 0; i < values.Count - 1; i += 3)
            {
                var v1 = values[i];
                var v2 = values[i + 1];
                yield return new FreqItem(((v1.Value + v2.Value) * 0.5).ToInt16(), v1.IsOverload || v2.IsOverload);
            }
        }

        private void OnUpdate(IList<FreqItem> items)
        {
            var plot = Chart.Plot;
            _markers.Clear();
            plot.Clear();
            // Readings are interleaved per frequency step. Filtering by index mod 3 and reindexing
            // each channel from zero places readings 3k, 3k+1 and 3k+2 at Index2Frequency(k).
            plot.AddPolyline(items.Where((item, index) => (index % 3) == 0).Select((item, index) => new LabeledPoint(Index2Frequency(index), item.Voltage)), Colors.Red);
            plot.AddPolyline(items.Where((item, index) => (index % 3) == 1).Select((item, index) => new LabeledPoint(Index2Frequency(index), item.Voltage)), Colors.Blue);
            plot.AddPolyline(items.Where((item, index) => (index % 3) == 2).Select((item, index) => new LabeledPoint(Index2Frequency(index), item.Voltage)), Colors.Green);
            var values = TransformValues_ElectronicsNew(items).Select(item => item.Value).ToArray();
            if (values.Length == 0)
                return;

            // Half of the peak is the threshold. imin is the first point at or above it, and imax
            // is the last such point.
            var level = values.Max() / 2;
            // Example with the defaults: values 2, 6, 10, 7, 3 give a threshold of 5, imin 1 and
            // imax 3, so the centre is (1050.5 + 1051.5) / 2 = 1051.
            var imin = values.TakeWhile(value => value < level).Count();
            var imax = values.Length - 1 - values.Reverse().TakeWhile(value => value < level).Count();
            var fmedium = (Index2Frequency(imin) + Index2Frequency(imax)) / 2;
            _markers.Add(fmedium);
            _markers.Add(fmedium - DeltaFrequency);
            _markers.Add(fmedium + DeltaFrequency);
            var sum = 0.0;
            var count = 0;
            // Covers the triples from centre - Delta to centre + Delta, which is 30 steps either
            // side with the defaults. The range is clamped to the first triple and to (Count + 1)
            // / 3.
            for (int i = Math.Max(0, Frequency2Index(fmedium - DeltaFrequency)); i < Math.Min(Frequency2Index(fmedium + DeltaFrequency), (items.Count + 1) / 3); ++i)
            {
                var pos = i * 3;
                // A zero in either channel gives an infinite or NaN term. The window is limited
                // to the sweep.
                sum += Math.Log10((double)items[pos].Value / items[pos + 1].Value);
                ++count;
            }

            // The disbalance is 20 times the mean log10 of the first-to-second channel ratio. An
            // empty window leaves count at zero, so the division yields NaN.
            Chart.Plot.Header.Text = "Frequency = " + fmedium + Environment.NewLine + "Disbalance = " + 20 * sum / count;
        }

        protected override bool Run(QueueState state, Action checkCancellation)
        {
            for (;;)
            {
                checkCancellation();
                // The start frequency and step are sent multiplied by 1000 (1050000 and 500 by
                // default), along with the point count (Max - Min) / Step, which is 200 by
                // default.
                var items = state.Msd.Connection.QueryFreq((uint)(MinFrequency * 1e3), (ushort)(StepFrequency * 1e3), (ushort)((MaxFrequency - MinFrequency) / StepFrequency), Amplitude);
                // Apart from this null reply, the loop can only be left by an exception from
                // checkCancellation or from the query.
                if (items == null)
                    return false;

                Wpf.Invoke(() => OnUpdate(items));
            }
        }
    }
}
