/*
 * Renders chromatogram channels, calibration curves and point series into off-screen WPF chart
 * controls and converts each rendering into a System.Drawing.Bitmap. Each public method builds a
 * chart control, sets its axis scales from ChartSettings, adds the data, calls UpdateLayout, and
 * returns GraphHelper.ToBitmap of RenderAsBitmap; any exception makes it return null. In
 * ChartSettings, a NaN value for MinX, MaxX, MinY or MaxY means the limit is not set. The
 * single-channel chart also reads the ChromatogramPlot requested through MessageAggregator, so it
 * can reuse that plot's channel names and view state.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.UI.Chart;
using Welnovel.UI.Chart.Helpers;
using Welnovel.Analytic31.CommonClasses.UI;

namespace Welnovel.ReportHelper
{
    public class ReportChart
    {
        #region Public methods

        /// <summary>
        /// Draws one channel and returns null if no ChromatogramPlot is available or the channel is
        /// null. The axes come from one of three branches. In Plot mode, when SplitForTime is zero
        /// and IsSkipMaxY is off, it copies the live plot's channel names and view state. In any
        /// mode other than Peaks, it fits X to Begin..End and fits Y to GetOnlyPeakPoints. In Peaks
        /// mode, it zooms around settings.Peak. Any explicit limits in settings then override the
        /// result.
        /// </summary>
        public static System.Drawing.Bitmap GetChannelChart(Channel channel, ChartSettings settings)
        {
            try
            {
                Byte[] viewState = new Byte[0];
                // The Plot property sends a new request on each read, and it is read again below
                // to get the view state.
                var anlChannels = Plot != null ? Plot.Channels : null;
                if (anlChannels == null || channel == null) return null;
                viewState = Plot.ViewState;
                var chartBox = PrepareChart(new ChromatogramChart(), settings.Width, settings.Height);
                var wrapper = CreateChannelWrapper(channel);
                // A peak gets a label only when it has computed Points and is permanent, or when
                // IsCaprionUnnamed allows unnamed peaks; the caption comes from its "PeakCaption"
                // extra, with an empty default.
                foreach (var peak in channel.Peaks.Where(p => (p.IsPermanent || settings.IsCaprionUnnamed) && p.Points != null))
                {
                    var peakCaption = GraphHelper.GetValue(peak.Extras, "PeakCaption", String.Empty);
                    wrapper.SetPeakLabel(peak, peakCaption, 100);
                }
                chartBox.Plot.Channels.Add(wrapper);
                if (anlChannels != null && settings.RenderMode == ChartRenderMode.Plot &&
                    settings.SplitForTime.IsZero() && !settings.IsSkipMaxY)
                {
                    // Names are copied from the live plot by channel Id, then its saved view state
                    // is applied so the report matches the analyst's current zoom.
                    MergeChannels(anlChannels, chartBox.Plot.Channels);
                    chartBox.Plot.ViewState = viewState;
                }
                else if (settings.RenderMode != ChartRenderMode.Peaks)
                {
                    // ViewAll fits both axes to the data first, so Y keeps that fit if no points
                    // are selected below; X is then replaced by the Begin..End window.
                    chartBox.Plot.ViewAll();
                    var scaleX = chartBox.Plot.ViewX;
                    scaleX.BeginInit(null);
                    scaleX.Minimum = settings.Begin;
                    scaleX.Maximum = settings.End;
                    scaleX.EndInit(null);
                    var pointsY = GetOnlyPeakPoints(channel, settings);
                    // The Any check is needed because Min and Max throw on an empty array.
                    if (pointsY.Any())
                    {
                        var scaleY = chartBox.Plot.ViewY;
                        scaleY.BeginInit(null);
                        scaleY.Minimum = pointsY.Min();
                        scaleY.Maximum = pointsY.Max();
                        scaleY.EndInit(null);
                    }
                }
                else
                {
                    if (settings.Peak == null) return null;
                    // A peak without its own Points is given an estimated window around its
                    // retention time.
                    PeakPoints peakPoints = settings.Peak.Points ?? CheckAndSetPeakPoints(channel, settings.Peak);
                    if (peakPoints == null) return null;
                    // Padding is added only when the peak has its own points: a peak spanning
                    // 2.50..2.80 gives an X axis of 2.48..2.82, while an estimated window is used
                    // as it is.
                    double stepX = settings.Peak.Points == null ? 0 : 0.02;
                    var scale = chartBox.Plot.ViewX;
                    scale.BeginInit(null);
                    scale.Minimum = peakPoints.Begin.Time - stepX;
                    scale.Maximum = peakPoints.End.Time + stepX;
                    scale.EndInit(null);
                    chartBox.Plot.ViewAllY();
                }

                // Explicit limits are applied last, so they win over every branch above.
                if (!double.IsNaN(settings.MinX)) chartBox.Plot.ViewX.Minimum = settings.MinX;
                if (!double.IsNaN(settings.MaxX)) chartBox.Plot.ViewX.Maximum = settings.MaxX;
                if (!double.IsNaN(settings.MinY)) chartBox.Plot.ViewY.Minimum = settings.MinY;
                if (!double.IsNaN(settings.MaxY)) chartBox.Plot.ViewY.Maximum = settings.MaxY;
                chartBox.ChannelSelector.Visibility = Visibility.Collapsed;
                if (settings.RenderMode == ChartRenderMode.Peaks && settings.Peak != null)
                {
                    chartBox.Plot.ActivePeak = settings.Peak;
                    chartBox.Plot.PeakLabelsOrientation = Orientation.Horizontal;
                }
                chartBox.Plot.UpdateLayout();
                return GraphHelper.ToBitmap(chartBox.RenderAsBitmap());
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Overlays several channels, each with a cycled color and a name of the form "#" +
        /// AdditionInfo + " " + Name. Later steps find a channel's source again by checking whether
        /// that name contains the channel's Name. Returns null when the list is null or empty.
        /// </summary>
        public static System.Drawing.Bitmap GetChannelChart(System.Collections.Generic.List<Channel> channels, ChartSettings settings)
        {
            try
            {
                var firstChannel = channels != null ? channels.FirstOrDefault() : null;
                var lastChannel = channels != null ? channels.LastOrDefault() : null;
                if (channels == null || firstChannel == null || lastChannel == null) return null;
                var chartBox = PrepareChart<ChromatogramChart>(new ChromatogramChart(), settings.Width, settings.Height);
                var colors = DefColors.Colors.ToArray();
                var i = 0;
                var j = 0;
                foreach (var channel in channels)
                {
                    // Colors repeat by index, so with three default colors the fourth channel gets
                    // the first color again.
                    var color = colors[i++ % colors.Length];
                    var wrapper = CreateChannelWrapper(channel);
                    wrapper.Name = "#" + channel.AdditionInfo + " " + channel.Name;
                    foreach (var peak in channel.Peaks.Where(p => (p.IsPermanent || settings.IsCaprionUnnamed) && p.Points != null))
                    {
                        // && binds tighter than ||, so in All and All3D modes only the first
                        // channel (j is 0) gets peak labels; in all other modes every channel
                        // does.
                        if (settings.RenderMode != ChartRenderMode.All && settings.RenderMode != ChartRenderMode.All3D || j <= 0)
                        {
                            var peakCaption = GraphHelper.GetValue(peak.Extras, "PeakCaption", String.Empty);
                            wrapper.SetPeakLabel(peak, peakCaption, 100);
                        }
                    }
                    wrapper.Color = color;
                    chartBox.Plot.Channels.Add(wrapper);
                    j++;
                }
                chartBox.Plot.ViewAll();
                if (!double.IsNaN(settings.MinX)) chartBox.Plot.ViewX.Minimum = settings.MinX;
                if (!double.IsNaN(settings.MaxX)) chartBox.Plot.ViewX.Maximum = settings.MaxX;
                // Each wrapper has its own Y scale, so the Y limits are set per channel rather
                // than on the plot.
                foreach (var ch in chartBox.Plot.Channels)
                {
                    if (!double.IsNaN(settings.MinY)) ch.ViewY.Minimum = settings.MinY;
                    if (!double.IsNaN(settings.MaxY)) ch.ViewY.Maximum = settings.MaxY;
                }

                if (settings.IsSkipMaxY || settings.Is3D)
                {
                    if (settings.Is3D)
                    {
                        // For 3D mode, step is 2% of the highest selected value across channels.
                        // Channel j has its minimum lowered by j steps and its maximum raised by
                        // (count - 1 - j) steps. With max 100 and three channels, the ranges end
                        // at 104, 102 and 100, so later channels are drawn higher. An empty point
                        // set makes Max throw, and the method then returns null.
                        var max = channels.Max(c => GetOnlyPeakPoints(c, settings).Max());
                        var step = 2 * max / 100;
                        j = 0;
                        foreach (ChannelWrapper channelW in chartBox.Plot.Channels)
                        {
                            var currentChannel = channels.FirstOrDefault(c => channelW.Name.Contains(c.Name));
                            if (currentChannel != null)
                            {
                                var scale = channelW.ViewY;
                                scale.BeginInit(null);
                                scale.Minimum = channelW.ViewY.Minimum - (j * step);
                                scale.Maximum = max + (Math.Abs(j - chartBox.Plot.Channels.Count + 1) * step);
                                scale.EndInit(null);
                                j++;
                            }
                        }
                    }
                    else
                    {
                        // Without 3D, each channel's Y axis is fitted separately to its selected
                        // points, which under IsSkipMaxY leave out the tallest peak.
                        foreach (ChannelWrapper channelChart in chartBox.Plot.Channels)
                        {
                            var currentChannel = channels.FirstOrDefault(c => channelChart.Name.Contains(c.Name));
                            if (currentChannel != null)
                            {
                                var pointsY = GetOnlyPeakPoints(currentChannel, settings);
                                var scale = channelChart.ViewY;
                                scale.BeginInit(null);
                                scale.Minimum = pointsY.Min();
                                scale.Maximum = pointsY.Max();
                                scale.EndInit(null);
                            }
                        }
                    }
                }
                // The first channel is made active.
                chartBox.Plot.Channels.Active = chartBox.Plot.Channels.FirstOrDefault();
                chartBox.Plot.UpdateLayout();
                return GraphHelper.ToBitmap(chartBox.RenderAsBitmap());
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Builds a calibration chart for the peak with its owning package and channel. The border
        /// is transparent unless IsNeedBorder is set, and axis labels are set only when non-empty.
        /// The chart is measured and arranged here instead of through PrepareChart, because
        /// PrepareChart always sets a black border.
        /// </summary>
        public static System.Drawing.Bitmap GetCalibrationChart(Peak peak, ChartSettings settings)
        {
            try
            {
                CalibrationChart chart;
                if (!settings.IsNeedBorder)
                {
                    chart = new CalibrationChart { BorderBrush = Brushes.Transparent };
                }
                else
                {
                    chart = new CalibrationChart { BorderBrush = Brushes.Black };
                }
                var size = new Size(settings.Width, settings.Height);
                if (!String.IsNullOrEmpty(settings.LabelY)) chart.AxisY.Label = settings.LabelY;
                if (!String.IsNullOrEmpty(settings.LabelX)) chart.AxisX.Label = settings.LabelX;
                chart.Measure(size);
                chart.Arrange(new Rect(size));
                chart.Plot.Peak = new PeakWrapper(peak,
                    peak.FindOwner<ChromatogramPackage>(),
                    peak.FindOwner<Channel>());
                chart.Plot.ViewAll();
                chart.Plot.UpdateLayout();
                return GraphHelper.ToBitmap(chart.RenderAsBitmap());
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Draws each series as a polyline in a cycled color. Each unset axis limit comes from the
        /// extremes across all series. Returns null when there are no series; a null array or an
        /// empty series throws and also gives null.
        /// </summary>
        public static System.Drawing.Bitmap GetUniversalChart(LabeledPoint[][] points, ChartSettings settings)
        {
            try
            {
                if (points.Length < 1) return null;
                var chart = PrepareChart(new PointsChart(), settings.Width, settings.Height);
                var scaleX = chart.Plot.ViewX;
                scaleX.BeginInit(null);
                scaleX.Minimum = double.IsNaN(settings.MinX) ? points.Min(lp => lp.Min(p => p.X)) : settings.MinX;
                scaleX.Maximum = double.IsNaN(settings.MaxX) ? points.Max(lp => lp.Max(p => p.X)) : settings.MaxX;
                scaleX.EndInit(null);

                var scale = chart.Plot.ViewY;
                scale.BeginInit(null);
                scale.Minimum = double.IsNaN(settings.MinY) ? points.Min(lp => lp.Min(p => p.Y)) : settings.MinY;
                scale.Maximum = double.IsNaN(settings.MaxY) ? points.Max(lp => lp.Max(p => p.Y)) : settings.MaxY;
                scale.EndInit(null);
                // A flat Y range is widened: a constant value 3 gives minimum 2.5 and a Range of
                // 1, so the line does not sit on a zero-height axis.
                if (Math.Abs(scale.Minimum - scale.Maximum) < 0.00001)
                {
                    scale.Minimum -= 0.5;
                    scale.Range = 1;
                }

                chart.AxisX.Label = settings.LabelX;
                chart.AxisY.Label = settings.LabelY;
                // The flag is true when there are more than 8 width units per point of the first
                // series. For example, width 400 with 40 points gives 10, which is true, and 100
                // points gives 4, which is false.
                var points2L = settings.Width / points[0].Length > 8;
                var colors = DefColors.Colors.ToArray();
                var i = 0;
                foreach (var lps in points)
                {
                    var color = colors[i++ % colors.Length];
                    chart.Plot.AddPolyline(lps, color, points2L);
                }
                chart.Plot.UpdateLayout();
                return GraphHelper.ToBitmap(chart.RenderAsBitmap());
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Draws the measured points as markers in the first default color and the fitted line as a
        /// polyline in the second. The unset axis limits come only from linePoints, so markers
        /// outside the line's range fall outside the view unless explicit limits are given. If
        /// linePoints is empty, Min throws and the method returns null.
        /// </summary>
        public static System.Drawing.Bitmap GetApproximationChart(LabeledPoint[] points, LabeledPoint[] linePoints,
                                                                  ChartSettings settings)
        {
            try
            {
                if (points.Length < 1 && linePoints.Length < 1) return null;
                var chart = PrepareChart(new PointsChart(), settings.Width, settings.Height);
                var scaleX = chart.Plot.ViewX;
                scaleX.BeginInit(null);
                scaleX.Minimum = double.IsNaN(settings.MinX) ? linePoints.Min(p => p.X) : settings.MinX;
                scaleX.Maximum = double.IsNaN(settings.MaxX) ? linePoints.Max(p => p.X) : settings.MaxX;
                scaleX.EndInit(null);

                var scale = chart.Plot.ViewY;
                scale.BeginInit(null);
                scale.Minimum = double.IsNaN(settings.MinY) ? linePoints.Min(p => p.Y) : settings.MinY;
                scale.Maximum = double.IsNaN(settings.MaxY) ? linePoints.Max(p => p.Y) : settings.MaxY;
                scale.EndInit(null);
                if (Math.Abs(scale.Minimum - scale.Maximum) < 0.00001)
                {
                    scale.Minimum -= 0.5;
                    scale.Range = 1;
                }

                chart.AxisX.Label = settings.LabelX;
                chart.AxisY.Label = settings.LabelY;
                var colors = DefColors.Colors.ToArray();
                chart.Plot.AddPoints(points, colors[0], true);
                chart.Plot.AddPolyline(linePoints, colors[1], false);
                chart.Plot.UpdateLayout();
                return GraphHelper.ToBitmap(chart.RenderAsBitmap());
            }
            catch
            {
                return null;
            }
        }

        #endregion

        /// <summary>
        /// Measuring and arranging at the given size computes the layout without a host window,
        /// which RenderAsBitmap needs in order to draw at that size.
        /// </summary>
        private static T PrepareChart<T>(T chart, double width, double height) where T : UserControl
        {
            chart.BorderBrush = System.Windows.Media.Brushes.Black;
            var size = new Size(width, height);
            chart.Measure(size);
            chart.Arrange(new Rect(size));
            return chart;
        }

        /// <summary>
        /// Asks the plugin GetColor action for the channel's color, passing the channel and its
        /// owning Chromatogram, and reads the Color member dynamically. If that binding fails or
        /// the result is null, the exception is caught and the color comes from the channel's
        /// "Color" extra instead.
        /// </summary>
        private static ChannelWrapper CreateChannelWrapper(Channel channel)
        {
            Color color;
            var colorObject = PluginHelper.DoAction(PluginHelper.ActionType.GetColor,
                new object[] { channel, channel.FindOwner<Welnovel.Chromatogram.Model.Chromatogram>() });
            try
            {
                dynamic c = colorObject;
                color = c.Color;
                return new ChannelWrapper(channel) { Color = color };
            }
            catch (Exception)
            {
                return new ChannelWrapper(channel) { Color = GraphHelper.ToColor(GraphHelper.GetValue(channel.Extras, "Color", -16777216)) };
            }
        }

        /// <summary>
        /// Publishes a one-slot array under "ChromatogramPlot" so that a handler can store the
        /// current plot in it; if the slot is left empty, the property returns null.
        /// </summary>
        public static ChromatogramPlot Plot
        {
            get
            {
                ChromatogramPlot[] _chrPlot = new ChromatogramPlot[1];
                MessageAggregator.Publish(_chrPlot, "ChromatogramPlot");
                return _chrPlot[0];
            }
        }

        /// <summary>
        /// Cross-joins both collections by Channel.Id; ToArray finishes the query before any names
        /// are assigned.
        /// </summary>
        private static void MergeChannels(ZOrderedCollection<ChannelWrapper> anlChannels,
                                          ZOrderedCollection<ChannelWrapper> reportChannels)
        {
            foreach (var c in (from anlChannel in anlChannels
                               from reportChannel in reportChannels
                               select new { anlChannel, reportChannel } into c
                               where c.anlChannel.Channel.Id == c.reportChannel.Channel.Id
                               select c).ToArray())
            {
                c.reportChannel.Name = c.anlChannel.Name;
            }
        }

        /// <summary>
        /// Estimates a peak window from its retention time and returns it without assigning it to
        /// the peak.
        /// </summary>
        private static PeakPoints CheckAndSetPeakPoints(Channel channel, Peak peak)
        {
            if (peak.Points != null) return peak.Points;
            if (peak.Retention == null) return null;
            // A positive Percent is read as a percentage, so 10 becomes 0.1. Otherwise the default
            // 5 percent, 0.05, is used. With top 4.0 and factor 0.1, the window is 3.6..4.4 before
            // clamping to the sample range.
            var segmentPercent = peak.Retention.Time.Percent > 0 ? (peak.Retention.Time.Percent * 0.01) : 0.05;
            // A missing retention value counts as time 0.
            var peakTop = peak.Retention.Time.Value ?? 0;
            if (peakTop < 0) return null;
            var peakBegin = peakTop * (1.0 - segmentPercent);
            var peakEnd = peakTop * (1.0 + segmentPercent);
            // The window is clamped to the recorded sample range.
            if (peakBegin < channel.Samples.StartTime) peakBegin = channel.Samples.StartTime;
            if (peakEnd > channel.Samples.EndTime) peakEnd = channel.Samples.EndTime;
            // A top past the end of the data is moved to the middle of the clamped window.
            if (peakTop > channel.Samples.EndTime) peakTop = peakBegin + (peakEnd - peakBegin) / 2;
            var beginY = GetPointOnTop(channel, peakBegin);
            var topY = GetPointOnTop(channel, peakTop);
            var endY = GetPointOnTop(channel, peakEnd);
            // A top response read before the data start is 0, so only a negative sample value
            // rejects the estimate here.
            if (topY < 0) return null;
            return new PeakPoints
            {
                Begin = new TimeResponse { Time = peakBegin, Response = beginY },
                Top = new TimeResponse { Time = peakTop, Response = topY },
                End = new TimeResponse { Time = peakEnd, Response = endY }
            };
        }

        /// <summary>
        /// Turns a time in minutes into a sample index with Frequency * 60, offset by the start.
        /// For example, StartTime 0.5 and Frequency 10 give an offset of 300, so time 1.0 maps to
        /// index 300. Times before the start give 0, and times past the end give the last sample.
        /// </summary>
        private static double GetPointOnTop(Channel channel, double x)
        {
            var dataNum = (int)(channel.Samples.StartTime * channel.Samples.Frequency * 60);
            var point = (int)(x * channel.Samples.Frequency * 60) - dataNum;
            if (point < 0) return 0;
            if (point < channel.Samples.Data.Count) return channel.Samples.Data[point];
            return channel.Samples.Data[channel.Samples.Data.Count - 1];
        }

        /// <summary>
        /// Copies the samples between two times. End indices are clamped to the last sample, and an
        /// end of zero or one before the start means up to the last sample. The end index is
        /// excluded, so Frequency 10 over 1..2 gives 600 values.
        /// </summary>
        private static double[] GetDataRange(Channel channel, double timeBegin, double timeEnd)
        {
            var dataNum = (int)(timeBegin * channel.Samples.Frequency * 60);
            var point = timeEnd.IsZero() || timeEnd < timeBegin ? channel.Samples.Data.Count - 1 : (int)(timeEnd * channel.Samples.Frequency * 60);
            if (point > channel.Samples.Data.Count - 1) point = channel.Samples.Data.Count - 1;
            var length = point - dataNum;
            // A negative length, such as a start past the data, returns the whole series instead.
            if (length < 0) return channel.Samples.Data.ToArray();
            var newData = new double[length];
            Array.Copy(channel.Samples.Data.ToArray(), dataNum, newData, 0, length);
            return newData;
        }

        /// <summary>
        /// Without IsSkipMaxY, returns the raw samples in the Begin..End window. With it, collects
        /// the begin, top and end responses of peaks lying wholly inside the window, leaving out
        /// every peak whose top equals the tallest one so that a dominant peak does not set the Y
        /// scale.
        /// </summary>
        private static double[] GetOnlyPeakPoints(Channel channel, ChartSettings settings)
        {
            var result = new System.Collections.Generic.List<double>();
            var timeBegin = settings.Begin;
            var timeEnd = settings.End;
            if (!settings.IsSkipMaxY) return GetDataRange(channel, timeBegin, timeEnd);
            var peaks = channel.Peaks.Where(p => p.Points != null);
            if (!peaks.Any()) return GetDataRange(channel, timeBegin, timeEnd);
            var maxTop = peaks.Max(p => p.Points.Top.Response);
            foreach (var peak in
                channel.Peaks.Where(p => p.Points != null &&
                                         p.Points.Top.Response < maxTop &&
                                         p.Points.Begin.Time >= timeBegin && p.Points.End.Time <= timeEnd))
            {
                result.Add(peak.Points.Begin.Response);
                result.Add(peak.Points.Top.Response);
                result.Add(peak.Points.End.Response);
            }
            // When no peak qualifies, this falls back to the raw samples so that callers still get
            // values.
            if (result.Count >= 1) return result.ToArray();
            return GetDataRange(channel, timeBegin, timeEnd);
        }
    }
}
