/*
 * Links a two-dimensional plot to two line charts. Moving the plot's X marker copies the row at
 * that time into the fixed-time chart, and moving its Y marker copies the column at that scan into
 * the fixed-wave chart. Each line chart keeps one channel tagged with this control, which is
 * refilled in place, and its X view is aligned with the matching plot axis.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Welnovel.Chromatogram.Model;
using Welnovel.UI.Chart.Helpers;

namespace Welnovel.UI.Chart {
    public partial class IsoChart4 : UserControl {
        public IsoChart IsoChart { get { return _isoChart; } }

        public ChromatogramChart FixedWaveChart { get { return _fixedWaveChart; } }

        public ChromatogramChart FixedTimeChart { get { return _fixedTimeChart; } }

        public IsoChart4() {
            InitializeComponent();
            // OnUnloaded removes the descriptor handlers, which would otherwise stay registered on
            // the inner plot after this control leaves the tree.
            Unloaded += OnUnloaded;
        }

        /// <summary>
        /// Handlers are attached on Loaded and detached on Unloaded, so each marker change runs once
        /// per load.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e) {
            var markerXDescriptor = DependencyPropertyDescriptor.FromProperty(IsoPlot.MarkerXProperty, typeof(IsoPlot));
            if (markerXDescriptor != null) {
                markerXDescriptor.RemoveValueChanged(IsoChart.Plot, OnMarkerX);
                markerXDescriptor.AddValueChanged(IsoChart.Plot, OnMarkerX);
            }
            var markerYDescriptor = DependencyPropertyDescriptor.FromProperty(IsoPlot.MarkerYProperty, typeof(IsoPlot));
            if (markerYDescriptor != null) {
                markerYDescriptor.RemoveValueChanged(IsoChart.Plot, OnMarkerY);
                markerYDescriptor.AddValueChanged(IsoChart.Plot, OnMarkerY);
            }
        }

        private void OnUnloaded(object sender, RoutedEventArgs e) {
            var markerXDescriptor = DependencyPropertyDescriptor.FromProperty(IsoPlot.MarkerXProperty, typeof(IsoPlot));
            if (markerXDescriptor != null) {
                markerXDescriptor.RemoveValueChanged(IsoChart.Plot, OnMarkerX);
            }
            var markerYDescriptor = DependencyPropertyDescriptor.FromProperty(IsoPlot.MarkerYProperty, typeof(IsoPlot));
            if (markerYDescriptor != null) {
                markerYDescriptor.RemoveValueChanged(IsoChart.Plot, OnMarkerY);
            }
        }

        /// <summary>
        /// Finds the channel whose Tag is this control by reference, or adds one. Repeated marker
        /// moves then refill a single channel per chart and leave other channels in the collection
        /// alone.
        /// </summary>
        private IChannelWrapper FindChannelWrapper(ICollection<ChannelWrapper> channelWrappers) {
            var channelWrapper = channelWrappers.FirstOrDefault(wrapper => wrapper.Channel.Tag == this);
            if (channelWrapper == null) {
                channelWrappers.Add(channelWrapper = new ChannelWrapper(new Channel { Tag = this }));
            }
            return channelWrapper;
        }

        private void OnMarkerX(object sender, EventArgs e)
        {
            var timePlot = FixedTimeChart.Plot;
            var plot = IsoChart.Plot;
            var channelWrapper = FindChannelWrapper(timePlot.Channels);
            plot.Scans.TimeToChannel(plot.MarkerX, channelWrapper.Channel);
            ((ChannelWrapper) channelWrapper).Name = String.Concat(channelWrapper.Channel.Name, " ", IsoChart.AxisX.Label);
            // A time slice runs along the plot's scan axis, so the fixed-time chart takes its X
            // label and visible X span from the plot's Y axis.
            FixedTimeChart.AxisX.Label = IsoChart.AxisY.Label;
            // Minimum and Range are set between BeginInit and EndInit so the view takes them as
            // one update.
            timePlot.ViewX.BeginInit();
            timePlot.ViewX.Minimum = plot.ViewY.Minimum;
            timePlot.ViewX.Range = plot.ViewY.Range;
            timePlot.ViewX.EndInit();
            timePlot.ViewAllY();
        }

        private void OnMarkerY(object sender, EventArgs e)
        {
            var wavePlot = FixedWaveChart.Plot;
            var plot = IsoChart.Plot;
            var channelWrapper = FindChannelWrapper(wavePlot.Channels);
            plot.Scans.ScanToChannel(plot.MarkerY, channelWrapper.Channel);
            ((ChannelWrapper) channelWrapper).Name = String.Concat(channelWrapper.Channel.Name, " ", IsoChart.AxisY.Label);
            // A scan slice runs over time, so the wave chart's X span is copied from the plot's X
            // view.
            wavePlot.ViewX.BeginInit();
            wavePlot.ViewX.Minimum = plot.ViewX.Minimum;
            wavePlot.ViewX.Range = plot.ViewX.Range;
            wavePlot.ViewX.EndInit();
            wavePlot.ViewAllY();
        }

        /// <summary>
        /// Refills the wave chart at the current Y marker without waiting for a marker change, and
        /// shows the latest part through ViewLast instead of copying the plot's X view.
        /// </summary>
        public void RegenerateFixedWaveChart() {
            var wavePlot = FixedWaveChart.Plot;
            var plot = IsoChart.Plot;
            var channelWrapper = FindChannelWrapper(wavePlot.Channels);
            plot.Scans.ScanToChannel(plot.MarkerY, channelWrapper.Channel);
            ((ChannelWrapper) channelWrapper).Name = String.Concat(channelWrapper.Channel.Name, " ", IsoChart.AxisY.Label);
            wavePlot.ViewLast();
        }
    }
}
