/*
 * Renders chromatogram peaks, mass spectra and single-mass channels to System.Drawing bitmaps by
 * building a WPF chart control off screen. Each method sizes the chart with PrepareChart, sets its
 * axis ranges, renders it and converts the result with ToBitmap. A peak without stored points gets
 * a begin, top and end window from its retention time through CheckAndSetPeakPoints, which reads
 * responses with GetPointOnTop. The peak image first copies the view state of a shared plot
 * obtained through the message aggregator, read on the application's dispatcher thread.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml.Serialization;

using Welnovel.A4MSD.ChannelBuilder.BuilderClasses;
using Welnovel.A4MSD.Data;
using Welnovel.A4MSD.SearchResult.Common;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.MSD;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.UI.Chart;
using Welnovel.UI.Chart.Helpers;

namespace Welnovel.Analytic31.SequenceReview.UI
{
    public static class Channel2BitmapConverter
    {
        public static ChromatogramPlot Plot
        {
            get
            {
                // Publishes a one-slot array under the "ChromatogramPlot" key and returns the slot
                // afterwards; it stays null unless a receiver stores a plot there, so the caller
                // checks for null.
                ChromatogramPlot[] plot = new ChromatogramPlot[1];
                MessageAggregator.Publish(plot, "ChromatogramPlot");
                return plot[0];
            }
        }

        public static Bitmap GetPeakBitmap(
            Channel channel, string peakName, int width, int height, System.Windows.Media.Color color, double[] windowX = null)
        {
            // A missing channel, no peak with that name, or no buildable window all give null
            // rather than an exception; only the first peak with the exact name is drawn.
            if(channel == null)
                return null;
            Peak peak;
            peak = channel.Peaks.FirstOrDefault(p => p.Name == peakName);
            if(peak == null)
                return null;
            
            PeakPoints points = peak.Points == null ? CheckAndSetPeakPoints(channel, peak) : peak.Points;
            if(points == null)
                return null;

            // Invoke runs the read synchronously on the dispatcher thread, so viewState is filled
            // before it is used; if it stays empty, the chart falls back to ViewAll.
            byte[] viewState = new byte[] {};
            if(Application.Current != null && Application.Current.Dispatcher != null)
                Application.Current.Dispatcher.Invoke(new Action(() => { if(Plot != null) viewState = Plot.ViewState; }));
            var chart = PrepareChart(new ChromatogramChart(), width, height);
            ChannelWrapper channelWrapper = CreateChannelWrapper(channel, color);
            // The label is the top time with three decimals, e.g. 4.0 shows as "4.000".
            channelWrapper.SetPeakLabel(peak, $"{points.Top.Time:F3}", 100);
            chart.Plot.Channels.Add(channelWrapper);
            if(viewState.Length == 0) chart.Plot.ViewAll();
            else chart.Plot.ViewState = viewState;

            // Stored points get 0.02 of padding on each side, so 3.6 to 4.4 shows as 3.58 to 4.42;
            // a window computed from the retention time is drawn without padding. A windowX pair
            // replaces both limits.
            double newMargin = peak.Points == null ? 0 : 0.02;
            var viewX = chart.Plot.ViewX;
            // The X limits are written after the view state is restored, so this window sets the X
            // range.
            viewX.BeginInit(null);
            viewX.Minimum = windowX == null ? points.Begin.Time - newMargin : windowX[0];
            viewX.Maximum = windowX == null ? points.End.Time + newMargin : windowX[1];
            viewX.EndInit(null);
            chart.Plot.ViewAllY();
            chart.Plot.PeakLabelsOrientation = Orientation.Horizontal;
            chart.ChannelSelector.Visibility = Visibility.Collapsed;
            // Only a peak with its own stored points becomes the active peak.
            if(peak.Points != null)
                chart.Plot.ActivePeak = peak;
            chart.Plot.UpdateLayout();
            return chart.RenderAsBitmap().ToBitmap();
        }

        public static Bitmap GetSpectrumBitmap(IMSData msdData, Channel channel, string peakName, int width, int height)
        {
            if(msdData == null || channel == null)
                return null;
            Peak peak;
            peak = channel.Peaks.FirstOrDefault(p => p.Name == peakName);
            // Needs stored peak points; unlike GetPeakBitmap it builds no window from the
            // retention time.
            if(peak == null || peak.Points == null)
                return null;
            double peakTime = peak.Points.Top.Time;

            var chart = PrepareChart(new PointsChart(), width, height);
            // Spectrum points come from 0.01 on either side of the peak top, e.g. a top of 4.0
            // reads 3.99 to 4.01.
            var data = MsdWork.GetSpectrPoints(peakTime - 0.01, peakTime + 0.01, msdData, () => false);
            double maxY = data.Points.Max(p => p.Y);
            // Only the first point whose intensity matches the maximum within 1e-9 is labelled,
            // with its m/z to two decimals.
            SpectrPoint p1 = data.Points.FirstOrDefault(p => Math.Abs(p.Y - maxY) < 1e-9);
            if(p1 != null)
                p1.Label = $"{p1.X:F2}";

            double[] argsX = data.Points.Select(p => p.X).ToArray();
            double[] argsY = data.Points.Select(p => p.Y).ToArray();

            // Zero-intensity points 2 units beyond the first and last point widen the X range,
            // e.g. data from 50 to 300 gives an axis of 48 to 302.
            List<LabeledPoint> points = new List<LabeledPoint> {new LabeledPoint(argsX[0] - 2, 0, "")};
            points.AddRange(data.Points.Select(p => new LabeledPoint(p.X, p.Y, p.Label)));
            points.Add(new LabeledPoint(
                argsX[argsX.Length - 1] + 2, 0, ""));

            var viewX = chart.Plot.ViewX;
            viewX.BeginInit(null);
            viewX.Minimum = points.Min(p => p.X);
            viewX.Maximum = points.Max(p => p.X);
            viewX.EndInit(null);
            var viewY = chart.Plot.ViewY;
            viewY.BeginInit(null);
            viewY.Minimum = 0;
            viewY.Maximum = argsY.Max();
            viewY.EndInit(null);
            chart.AxisX.Label = "m/z";
            chart.Plot.LabelsOrientation = Orientation.Horizontal;
            chart.Plot.AddSpectrum(points, Colors.Black);
            chart.Plot.UpdateLayout();
            return chart.RenderAsBitmap().ToBitmap();
        }

        public static Bitmap GetChannelByMass(MSDChannel msdChannel, double mass, int width, int height)
        {
            var chart = PrepareChart(new PointsChart(), width, height);
            IList<double> valuesY = msdChannel.Y;
            List<double> valuesX = new List<double>();
            for(int i = 0; i < valuesY.Count; i++)
            {
                // Each sample's time is the channel start plus its index divided by Freq*60.
                double x = msdChannel.StartTime + i / (msdChannel.Freq * 60);
                valuesX.Add(x);
            }
            
            var viewX = chart.Plot.ViewX;
            viewX.BeginInit(null);
            viewX.Minimum = valuesX.Min();
            viewX.Maximum = valuesX.Max();
            viewX.EndInit(null);
            var viewY = chart.Plot.ViewY;
            viewY.BeginInit(null);
            viewY.Minimum = valuesY.Min();
            viewY.Maximum = valuesY.Max();
            viewY.EndInit(null);
            var label = new TextBlock {Text = $"m/z = {mass:F0}", Margin = new Thickness(4, 4, 0, 0)};
            chart.Child = label;
            chart.AxisX.Label = Properties.Resources.LabelX;
            chart.AxisY.Label = Properties.Resources.LabelY;
            var points = valuesX.Select((t, i) => new LabeledPoint(t, valuesY[i], null)).ToList();
            chart.Plot.AddPolyline(points, Colors.Black, true);
            chart.Plot.UpdateLayout();
            return chart.RenderAsBitmap().ToBitmap();
        }

        /// <summary>
        /// Builds begin, top and end points from the retention time and its tolerance. It returns
        /// null with no retention or a negative time. Percent 10 at time 4.0 gives the window 3.6
        /// to 4.4. A zero or negative percent uses the model's default of 5 percent, 3.8 to 4.2.
        /// </summary>
        private static PeakPoints CheckAndSetPeakPoints(Channel channel, Peak peak)
        {
            if(peak.Points != null)
                return peak.Points;
            if(peak.Retention == null)
                return null;

            double newMargin =
                peak.Retention.Time.Percent > 0 ? peak.Retention.Time.Percent * 0.01 : 0.05;
            double newTimeTop = peak.Retention.Time.Value.GetValueOrDefault();

            if(newTimeTop < 0)
                return null;

            double newTimeBegin = newTimeTop * (1 - newMargin);
            double newTimeEnd = newTimeTop * (1 + newMargin);

            // The window is clipped to the recorded samples: a top of 10.4 at 5 percent gives 9.88
            // to 10.92, an end time of 10.2 cuts the end to 10.2, and because the top then lies
            // past the end it moves to the middle, 10.04.
            if(newTimeBegin < channel.Samples.StartTime)
                newTimeBegin = channel.Samples.StartTime;

            if(newTimeEnd > channel.Samples.EndTime)
                newTimeEnd = channel.Samples.EndTime;

            if(newTimeTop > channel.Samples.EndTime)
                newTimeTop = newTimeBegin + (newTimeEnd - newTimeBegin) / 2;

            double newRespBegin = GetPointOnTop(channel, newTimeBegin);
            double newRespTopB = GetPointOnTop(channel, newTimeTop);
            double newRespEnd = GetPointOnTop(channel, newTimeEnd);

            // A negative response at the top rejects the whole window.
            if(newRespTopB < 0)
                return null;

            return new PeakPoints
            {
                Begin = new TimeResponse {Time = newTimeBegin, Response = newRespBegin},
                Top = new TimeResponse {Time = newTimeTop, Response = newRespTopB},
                End = new TimeResponse {Time = newTimeEnd, Response = newRespEnd}
            };
        }

        private static double GetPointOnTop(Channel channel, double x)
        {
            // Both times become sample indices at Frequency*60 samples per time unit. A start of
            // 1.0 at frequency 10 gives 600, and x of 1.5 gives 900 minus 600, which is sample
            // 300. Earlier times give 0, and later times give the last sample.
            int byteStart = (int)(channel.Samples.StartTime * channel.Samples.Frequency * 60);
            int byteX = (int)(x * channel.Samples.Frequency * 60) - byteStart;
            if (byteX < 0)
                return 0;
            if (byteX < channel.Samples.Data.Count)
                return channel.Samples.Data[byteX];

            return channel.Samples.Data[channel.Samples.Data.Count - 1];
        }

        private static T PrepareChart<T>(T chart, int width, int height) where T : System.Windows.Controls.UserControl
        {
            // Measure and Arrange give the control its size and layout without a window, which
            // rendering needs; the generic type hands the concrete chart back to the caller.
            chart.BorderBrush = System.Windows.Media.Brushes.Black;
            var size = new System.Windows.Size(width, height);
            chart.Measure(size);
            chart.Arrange(new Rect(size));
            return chart;
        }

        private static ChannelWrapper CreateChannelWrapper(Channel channel,
            System.Windows.Media.Color color)
        {
            var wrapper = new ChannelWrapper(channel)
            {
                Color = color
            };
            return wrapper;
        }
    }
}
