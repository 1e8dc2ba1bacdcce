/*
 * Shows a grid of signal parameters and plots the selected signal's history, redrawn once a
 * second. When the chart's context changes, the chart is cleared and, if the new value is a Param
 * with a matching channel in the active profile, that channel's history is plotted. Loading starts
 * a thread-pool timer only while the control is visible and only if none is running. Unloading
 * disposes it, so a later load starts a new one.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Chromatogram.Model;
using Welnovel.Panel.Common;
using Welnovel.Panel.Profile;
using Welnovel.UI.Chart;

namespace Welnovel.Panel.UI.Controls
{
    /// <summary>
    /// Логика для SignalGrid.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class SignalGrid
    {
        /// <summary>
        /// Null means no redraw timer is running. Only ChartLoaded and ChartUnLoaded set it.
        /// </summary>
        private Timer _timer;

        public SignalGrid() { InitializeComponent(); }

        /// <summary>
        /// Runs on a timer thread, so the redraw is marshalled synchronously to the UI thread. The
        /// view state is saved before invalidating and written back after, so the current view
        /// range survives the redraw.
        /// </summary>
        private void InvalidateGraph(object st) 
        {
            Dispatcher.Invoke(new Action(() =>
            {
                var baseRange = Chart.ViewState;
                Chart.InvalidateVisual();
                Chart.ViewState = baseRange; 
            }), new object[0]);
        }

        private bool SignalFilter(object obj)
        {
            var arg = obj as Param;
            // Keeps Params that have a Tag and carry the Signal category flag.
            return arg != null && arg.Tag != null && ((arg.Info.Category & ParamCategory.Signal) == ParamCategory.Signal);
        }

        private void ChartContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var profile = ProfileManager.Instance.ActiveProfile;
            if (profile == null)
                return;

            if (Chart == null || Chart == null || Chart.Channels == null)
                return;

            // The chart is cleared before any checks, so a null or unmatched selection leaves it
            // empty.
            Chart.Channels.Clear();
            
            var signal = e.NewValue as Param;
            if (signal == null)
                return;
        
            // Looks the channel up by the string form of the signal id. A null result leaves the
            // chart empty.
            var historyChannel = profile.Channels[signal.Id.ToString()];
            if(historyChannel == null)
                return;

            // The history is plotted at frequency 1. The name joins device name, device number and
            // signal name, for example Pump-2 Pressure.
            var channel = new Channel
            {
                IsIntegrable = true,
                Samples = { Data = historyChannel.History, Frequency = 1 },
                Name = string.Format("{0}-{1} {2}", signal.Info.Device.Name, signal.Id.DeviceNumber, signal.Info.Name)
            };
            Chart.Channels.Add(new ChannelWrapper(channel) { Color = System.Windows.Media.Colors.DodgerBlue });
            Chart.ViewAll();
        }

        private void ChartLoaded(object sender, RoutedEventArgs e)
        {
            if (!IsVisible)
                return;
            
            if (_timer != null)
                return;

            _timer = new Timer(InvalidateGraph);
            // Fires at once, then every 1000 ms until disposed.
            _timer.Change(0, 1000);
        }

        private void ChartUnLoaded(object sender, RoutedEventArgs e)
        {
            if (_timer != null)
                _timer.Dispose();

            _timer = null;
        }
    }
}
