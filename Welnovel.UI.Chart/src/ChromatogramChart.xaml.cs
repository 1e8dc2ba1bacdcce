/*
 * A chromatogram view that turns its DataContext into coloured channel wrappers on the plot. It
 * exposes the plot, both axes and the channel selector.
 */
namespace Welnovel.UI.Chart
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using Welnovel.Chromatogram.Model;

    /// <summary>
    ///   ChromatogramChart.xaml 的交互逻辑
    /// </summary>
    public partial class ChromatogramChart : UserControl
    {
        public ChromatogramChart()
        {
            // The default palette. Channels take colours in this order and start again from the
            // first after the seventh.
            ChannelColors = new[]
                            {
                                Colors.Black,
                                Colors.Red,
                                Colors.Blue,
                                Colors.Green,
                                Colors.Orange,
                                Colors.Lime,
                                Colors.Fuchsia
                            };

            InitializeComponent();
        }

        public ChromatogramPlot Plot
        {
            get { return _plot; }
        }

        public Axis AxisX
        {
            get { return _axisX; }
        }

        public Axis AxisY
        {
            get { return _axisY; }
        }

        public ChannelSelector ChannelSelector
        {
            get { return _channelSelector; }
        }

        public Color[] ChannelColors { get; set; }

        /// <summary>
        /// A Channel takes precedence over a Chromatogram, which takes precedence over a plain
        /// sequence of channels; any other non-null value leaves the plot unchanged. Colours cycle
        /// through the palette and fall back to black when it is null or empty. With the default
        /// seven colours, the eighth channel is black again and the ninth is red. The first channel
        /// becomes active, and the plot then fits its view to all the data.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null)
            {
                Plot.Channels.Clear();
                return;
            }

            var channels = e.NewValue as IEnumerable<Channel>;
            var chrom = e.NewValue as Chromatogram;
            if (chrom != null)
                channels = chrom.Channels;
            var channel = e.NewValue as Channel;

            if (channel != null)
                channels = new[] {channel};
            if (channels == null) return;
            var colors = ChannelColors != null && ChannelColors.Length > 0 ? ChannelColors : new[] {Colors.Black}; 
            Plot.Channels.Clear();
            var count = 0;
            foreach (var c in channels)
                Plot.Channels.Add(new ChannelWrapper(c) {Color = colors[count++%colors.Length]});

            if (count > 0)
                Plot.Channels.Active = Plot.Channels[0];

            Plot.ViewAll();
        }
    }
}
