/*
 * A FastReport component that draws a chromatogram part, a peak's calibration plot or a single
 * channel as an image inside a report. GetData captures identifiers for the current data row's
 * part, peak and channel. Serialize and Deserialize store those identifiers in the report as byte
 * blobs, and Assign copies them between instances. Draw renders the image once through
 * GetGraphImage and caches the bitmap; GetGraphImage resolves the identifiers against the static
 * _package and _parts, which every instance shares, and otherwise falls back to the data row's
 * objects. When nothing resolves or rendering fails, a built-in icon is drawn instead.
 */
using System.Windows.Media;
using System;
using System.Drawing;
using FastReport;
using FastReport.Utils;
using System.Windows.Controls;
using System.Windows;
using FastReport.TypeEditors;
using System.ComponentModel;
using Welnovel.Chromatogram.Model;
using System.IO;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Chromatogram.FReport.Process.Data;
using System.Linq;
using Welnovel.UI.Chart;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.FReport.Process.Helpers;
using Welnovel.UI.Chart.Helpers;

namespace Welnovel.Chromatogram.FReport.Process.Controls
{
    public partial class ChromatogramGraphic : ReportComponentBase
    {
        #region  Fields

        private const string GRAPH_KEY = "Graph";
        /// <summary>
        /// Attribute names for the three serialized identifiers; Serialize and Deserialize must use
        /// the same keys to read back what was written.
        /// </summary>
        private const string ChanelKey = "Channel", PeakKey = "Peak", PartKey = "Part", GraphPartKey = "GraphPart";


        /// <summary>
        /// Shared by every instance: GetPeak searches all of its chromatograms, while GetChannel
        /// searches only its main chromatogram; null disables both lookups.
        /// </summary>
        public static ChromatogramPackage _package;
        /// <summary>
        /// Shared candidate parts for GetPart; when this is null, the part is taken from the
        /// current data row instead.
        /// </summary>
        public static GraphicPart[] _parts;

        /// <summary>
        /// When true, GetGraphImage keeps the chart's own X range and copies channel names and view
        /// state from RenderHelper.Plot, instead of clamping X to the part's time span.
        /// </summary>
        public static bool _isAnlView;
        public static double _anlMinY;
        public static double _anlMaxY;
        /// <summary>
        /// Y range of the last rendered chromatogram part. GetData and the peak and channel
        /// branches reset both values to NaN, so they hold numbers only right after a part image is
        /// drawn.
        /// </summary>
        private static double _lastYMinimum;
        private static double _lastYMaximum;
        public ChromatogramGraphic()
        {
            InitializeComponent();
        }

        public ChromatogramGraphic(IContainer container)
        {
            container.Add(this);
            InitializeComponent();
        }

        private ChannelId Channel { get; set; }

        private PeakId Peak { get; set; }
        private PartId Part { get; set; }
        /// <summary>
        /// Image cached by Draw; it stays null while rendering fails, so the next draw tries again.
        /// </summary>
        private Bitmap Graphic { get; set; }


        #endregion

        #region Private functions

        /// <summary>
        /// Turns an identifier into raw bytes; a null identifier becomes an empty array, which
        /// DeserializeItem maps back to null.
        /// </summary>
        private byte[] SerializeItem<T>(T item)
        {
            if (item == null)
                return new byte[0];

            using (var stream = new MemoryStream())
            {
                Serializer.SerializeToRaw(item, stream);
                var result = new byte[stream.Length];
                // Rewind after writing; otherwise Read starts at the end of the stream and copies
                // nothing.
                stream.Position = 0;
                stream.Read(result, 0, result.Length);
                return result;
            }
        }

        private T DeserializeItem<T>(byte[] source)
        {
            if (source == null || source.Length == 0)
                return default(T);
            // A corrupt or incompatible blob is swallowed and yields null, and the component then
            // falls back to the current data row's objects.
            try
            {
                using (var stream = new MemoryStream(source))
                    return Serializer.DeserializeFromRaw<T>(stream);
            }
            catch
            {
                return default(T);
            }
        }

        #endregion

        #region Public functions

        public override void Serialize(FRWriter writer)
        {
            base.Serialize(writer);
            // Only the identifiers are written here; Draw rebuilds the bitmap from them.
            writer.WriteValue(ChanelKey, (SerializeItem(Channel)));
            writer.WriteValue(PeakKey, (SerializeItem(Peak)));
            writer.WriteValue(PartKey, (SerializeItem(Part)));

        }

        public override void Assign(Base source)
        {
            // Copies the identifier references from the source. The cached Graphic is not copied,
            // so the target renders its own image.
            base.Assign(source);
            var graph = source as ChromatogramGraphic;
            this.Part = graph.Part;
            this.Peak = graph.Peak;
            this.Channel = graph.Channel;
        }
        public override void Deserialize(FRReader reader)
        {
            base.Deserialize(reader);

            Channel = DeserializeItem<ChannelId>((byte[])reader.ReadValue(ChanelKey, typeof(byte[])));
            Peak = DeserializeItem<PeakId>((byte[])reader.ReadValue(PeakKey, typeof(byte[])));
            Part = DeserializeItem<PartId>((byte[])reader.ReadValue(PartKey, typeof(byte[])));
        }

        public override void Draw(FRPaintEventArgs e)
        {
            // Component bounds are converted to device pixels with the paint scale; e.g. AbsLeft
            // 100 at ScaleX 1.5 starts drawing at x = 150.
            var left = (int)(e.ScaleX * AbsLeft);
            var top = (int)(AbsTop * e.ScaleY);
            var width = (int)(e.ScaleX * Width);
            var height = (int)(e.ScaleY * Height);
            // Renders only on the first draw and then reuses Graphic; a null result falls back to
            // the GraphIcon resource.
            e.Graphics.DrawImage(Graphic ?? (Graphic = GetGraphImage())
                ?? Properties.Resources.GraphIcon, left, top, width, height);

            base.Draw(e);
        }

        public override void SaveState()
        {
            base.SaveState();
        }

        public override void RestoreState()
        {
            base.RestoreState();
        }


        #endregion Public functions

        #region Properties

        [Editor(typeof(ExpressionEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [Category("Data")]
        public string PartName { get; set; }

        #endregion

        public override void GetData()
        {
            // Cleared before each row, so a range from a previous row does not carry over.
            _lastYMaximum = double.NaN;
            _lastYMinimum = double.NaN;

            Channel channel = this.GetItem<Channel>();
            Channel = channel == null
                ? ((ChannelId)null)
                : new ChannelId { Name = channel.Name };
            Peak peak = this.GetItem<Peak>();
            // A peak is identified by name, owning channel name and apex time. A peak without
            // points gets NaN, which GetPeak treats as any time.
            Peak = peak == null
                ? ((PeakId)null)
                : new PeakId { Name = peak.Name, Channel = peak.FindOwner<Channel>().Name, Time = peak.Points == null ? double.NaN : peak.Points.Top.Time };
            GraphicPart part = this.GetItem<GraphicPart>();
            // A part is identified by its name plus its exact start and end times.
            Part = part == null
                ? ((PartId)null)
                : new PartId { Name = part.Name, Start = part.StartTime, End = part.EndTime };
            base.GetData();
        }

        #region Private functions

        /// <summary>
        /// 获取图谱Image图像.
        /// </summary>
        private Bitmap GetGraphImage()
        {
            try
            {

                // Precedence is part, then peak, then channel. Each is first resolved from the
                // shared static data by its stored identifier, then from the current data row.
                GraphicPart part = GetPart(Part) ?? this.GetItem<GraphicPart>();

                if (part != null)
                {
                    var chart = PrepareChart(new ChromatogramChart());
                    chart.ChannelSelector.Visibility = Visibility.Collapsed;

                    // Taken from the first channel and passed to the plugin for every peak label.
                    object chromatogram = null;
                    foreach (var channel in part.Channels)
                    {
                        if (chromatogram == null)
                        {
                            chromatogram = channel.FindOwner<Model.Chromatogram>();
                        }
                        ChannelWrapper chWrapper = CreateChannelWrapper(channel);

                        // In each channel, peaks with points are numbered from 1 in order of apex
                        // time; e.g. apexes at 3.2, 1.5 and 2.0 get 3, 1 and 2.
                        var peakOrder = 1;
                        foreach (var peak in channel.Peaks.Where(p => p.Points != null).OrderBy(p => p.Points.Top.Time))
                        {
                            // A string from the plugin wins; any other result, including null,
                            // falls back to the peak's PeakCaption extra or an empty string.
                            var peakCaption = PluginHelper.DoAction(PluginHelper.ActionType.GetPeakDescription, new object[] { peak, chromatogram, peakOrder++ }) as string ??
                                GraphHelper.GetValue(peak.Extras, "PeakCaption", string.Empty);

                            chWrapper.SetPeakLabel(peak, peakCaption, peak.Calculation.Area);
                        }

                        chart.Plot.Channels.Add(chWrapper);
                    }

                    // The first channel whose IsActive extra is true becomes active; if none is
                    // marked, the plot keeps its default.
                    var activeChannel = chart.Plot.Channels.OfType<IChannelWrapper>().FirstOrDefault(ch =>
                        GraphHelper.GetValue(ch.Channel.Extras, "IsActive", false)) as ChannelWrapper;

                    if (activeChannel != null)
                    {
                        chart.Plot.Channels.Active = activeChannel;
                    }
                    chart.Plot.ViewAll();

                    if (_isAnlView)
                    {
                        // Without RenderHelper.Plot, the chart keeps the range set by ViewAll.
                        if (RenderHelper.Plot != null)
                        {
                            MergeChannels(RenderHelper.Plot, chart.Plot);
                            chart.Plot.ViewState = RenderHelper.Plot.ViewState;
                        }
                    }
                    else
                    {
                        chart.Plot.ViewX.BeginInit(null);
                        // X is pinned to the part's time span, e.g. 2.0 to 5.0.
                        chart.Plot.ViewX.Minimum = part.StartTime;
                        chart.Plot.ViewX.Maximum = part.EndTime;
                        chart.Plot.ViewX.EndInit(null);
                    }

                    if (!_isAnlView)
                    {
                        // Y is rescaled only when some peak apex lies strictly inside the span;
                        // for a 2.0 to 5.0 part, an apex at exactly 5.0 does not count.
                        if (part.Channels.SelectMany(ch => ch.Peaks).Any(p => p.Points != null && p.Points.Top.Time > part.StartTime && p.Points.Top.Time < part.EndTime))
                        {
                            chart.Plot.ViewAllY();
                        }
                    }

                    chart.Plot.UpdateLayout();
                    // Recorded only for part images.
                    _lastYMinimum = chart.Plot.ViewY.Minimum;
                    _lastYMaximum = chart.Plot.ViewY.Maximum;
                    return chart.RenderAsBitmap().ToBitmap();
                }

                {
                    var peak = GetPeak(Peak) ?? this.GetItem<Peak>();
                    if (peak != null)
                    {
                        _lastYMaximum = double.NaN;
                        _lastYMinimum = double.NaN;
                        // A peak is drawn as a calibration chart built from the peak, its package
                        // and its channel.
                        var chart = PrepareChart(new CalibrationChart());
                        chart.Plot.Peak = new PeakWrapper(peak, peak.FindOwner<ChromatogramPackage>(), peak.FindOwner<Channel>());
                        chart.Plot.ViewAll();
                        chart.Plot.UpdateLayout();
                        return chart.RenderAsBitmap().ToBitmap();
                    }
                }

                {
                    var channel = GetChannel(Channel) ?? this.GetItem<Channel>();
                    if (channel != null)
                    {
                        _lastYMaximum = double.NaN;
                        _lastYMinimum = double.NaN;
                        var chart = PrepareChart(new ChromatogramChart());
                        chart.ChannelSelector.Visibility = Visibility.Collapsed;
                        var channelWrapper = CreateChannelWrapper(channel);
                        // Only permanent peaks with points are labelled, and the plugin always
                        // receives 1 as the order.
                        foreach (var peak in channel.Peaks.Where(p => p.IsPermanent && p.Points != null))
                        {
                            channelWrapper.SetPeakLabel(peak,
                               PluginHelper.DoAction(PluginHelper.ActionType.GetPeakDescription, new object[] { peak, peak.FindOwner<Model.Chromatogram>(), 1 }) as string ??
                                GraphHelper.GetValue(peak.Extras, "PeakCaption", string.Empty), peak.Calculation.Area);
                        }

                        chart.Plot.Channels.Add(channelWrapper);
                        chart.Plot.ViewAll();
                        chart.Plot.UpdateLayout();
                        return chart.RenderAsBitmap().ToBitmap();
                    }
                }
                // Nothing resolved, so Draw shows the icon.
                return null;
            }
            catch (Exception)
            {
                // Any rendering error also yields null, so a broken chart shows the icon instead
                // of failing the report.
                return null;
            }

        }

        private void MergeChannels(ChromatogramPlot anlPlot, ChromatogramPlot reportPlot)
        {
            // Pairs every analysis channel with every report channel and keeps the pairs whose
            // underlying channels share an Id; each report channel then takes its analysis
            // counterpart's name.
            var diffs = anlPlot.Channels.SelectMany(anlChannel => reportPlot.Channels, (anlChannel, reportChannel) => new { anlChannel, reportChannel }).Where(_ => ((IIdItem)((IChannelWrapper)_.anlChannel).Channel).Id == ((IIdItem)((IChannelWrapper)_.reportChannel).Channel).Id).Select(_ => new { _.anlChannel, _.reportChannel }).ToArray();

            foreach (var diff in diffs)
            {
                diff.reportChannel.Name = diff.anlChannel.Name;
            }
        }

        private ChannelWrapper CreateChannelWrapper(Channel channel)
        {
            // The plugin result is dynamic. If it is null or has no usable Color, reading Color
            // throws, and the catch uses the channel's Color extra.
            dynamic action = PluginHelper.DoAction(PluginHelper.ActionType.FilterChannelNameForGraph, new object[] { channel, channel.FindOwner<Model.Chromatogram>() });

            try
            {
                return new ChannelWrapper(channel) { Color = action.Color };
            }
            catch (Exception)
            {
                // The Color extra is a packed ARGB integer converted by ToColor; the default is
                // used when the extra is missing or is not an int.
                return new ChannelWrapper(channel) { Color = GraphHelper.ToColor(GraphHelper.GetValue(channel.Extras, "Color", -16777216)) };
            }
        }

        /// <summary>
        /// Measures and arranges the control at the component's size, so it has a layout before
        /// being rendered off-screen.
        /// </summary>
        private T PrepareChart<T>(T chart) where T : UserControl
        {
            chart.BorderBrush = System.Windows.Media.Brushes.Black;
            var size = new System.Windows.Size(Width, Height);
            chart.Measure(size);
            chart.Arrange(new Rect(size));
            return chart;
        }

        /// <summary>
        /// 获取当前DataBand指定的CurrentRow.
        /// </summary>
        private T GetItem<T>() where T : class
        {
            // Works only inside a DataBand; any other parent, a missing source, an empty source or
            // no current row gives null.
            var band = Parent as DataBand;
            if (band == null)
                return null;
            if (band.DataSource == null || band.DataSource.RowCount == 0 || band.DataSource.CurrentRow == null)
                return null;

            var currentRow = band.DataSource.CurrentRow as T;
            if (currentRow != null)
                return currentRow;

            // If the row itself is not a T, the first public property whose declared type can hold
            // a T (T or a base type) is read, and its value is returned only if it really is a T;
            // e.g. a row with a Peak property yields that peak for GetItem<Peak>.
            var propertyInfo = ((object)band.DataSource.CurrentRow).GetType().GetProperties().FirstOrDefault(p => p.PropertyType.IsAssignableFrom(typeof(T)));
            if (propertyInfo == null)
                return null;
            return propertyInfo.GetValue(band.DataSource.CurrentRow, null) as T;
        }

        private Peak GetPeak(PeakId peakId)
        {
            if (_package != null && peakId != null)
            {
                // Matches peak name and owning channel name across all chromatograms in the
                // package. The apex time must be exactly equal unless the stored time is NaN, and
                // the first match wins.
                return (from chrom in _package.AllChromatograms
                        from ch in chrom.Channels
                        from p in ch.Peaks
                        where p.Name == peakId.Name && ((p.Points != null && p.Points.Top.Time == peakId.Time) || double.IsNaN(peakId.Time)) && p.FindOwner<Channel>().Name == peakId.Channel
                        select p).FirstOrDefault();
            }
            return null;
        }

        private Channel GetChannel(ChannelId channelId)
        {
            if (_package != null && channelId != null)
            {
                // Only the package's main Chromatogram is searched, by name.
                return _package.Chromatogram.Channels.FirstOrDefault(ch => ch.Name == channelId.Name);
            }
            return null;
        }

        private GraphicPart GetPart(PartId partId)
        {

            if (_parts != null && partId != null)
            {
                // Start and end times must be exactly equal, so a part whose times changed after
                // saving is not found.
                return _parts.FirstOrDefault(p => p.Name == partId.Name && p.StartTime == partId.Start && p.EndTime == partId.End);
            }
            return null;
        }
        #endregion
    }
}
