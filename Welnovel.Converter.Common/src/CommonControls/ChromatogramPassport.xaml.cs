/*
 * Shows a chromatogram's passport and plots its integrable channels. A null Chromatogram clears
 * the DataContext at once. Any other value goes through a 200 ms debouncer, which touches Channels
 * off the UI thread and then sets the DataContext on the dispatcher if that value is still
 * current. Setting the DataContext in turn rebuilds the chart's channels.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Converter.CommonTypes;
using Welnovel.Converter.Logger;

namespace Welnovel.Converter.Common.CommonControls
{
    /// <summary>
    /// Interaction logic for ChromatogramPassport.xaml
    /// </summary>
    public partial class ChromatogramPassport
    {
        public static readonly DependencyProperty ChromatogramProperty =
            DependencyProperty.Register("Chromatogram", typeof(ChromatogramBase), typeof(ChromatogramPassport),
                new FrameworkPropertyMetadata(null, ChromatogramChanged));
        /// <summary>
        /// One debouncer serves all changes of this control, so a quick run of switches between
        /// chromatograms ends in one load, for the last value.
        /// </summary>
        private readonly ActionHelper _updateHelper = new ActionHelper(200);

        public ChromatogramPassport()
        {
            InitializeComponent();
        }

        private static void ChromatogramChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var passport = d as ChromatogramPassport;
            if (passport == null)
                return;

            if (e.NewValue == null)
            {
                passport.DataContext = null;
                return;
            }

            passport._updateHelper.Do(() =>
            {
                // Force load channels
                {
                    // Reading Channels here, on the timer thread, keeps any loading off the UI
                    // thread; the value itself is thrown away.
                    var temp = ((ChromatogramBase)e.NewValue).Channels;
                }
                passport.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // This skips stale results: if Chromatogram changed, or was set to null, while
                    // loading ran, the older value is not applied.
                    if (ReferenceEquals(passport.Chromatogram, e.NewValue))
                        passport.DataContext = e.NewValue;
                })
                    );
            });
        }

        public ChromatogramBase Chromatogram
        {
            get { return (ChromatogramBase)GetValue(ChromatogramProperty); }
            set { SetValue(ChromatogramProperty, value); }
        }

        private void ChromatogramPassport_OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                var plot = chart.Plot;

                var chromatogram = e.NewValue as ChromatogramBase;
                // The chart is cleared first, so a null or non-chromatogram DataContext leaves it
                // empty.
                plot.Channels.Clear();
                if (chromatogram != null)
                {
                    foreach (var channel in chromatogram.Channels.Cast<ChannelBase>().Where(ch => ch.IsIntegrable))
                    {
                        // A channel without a frequency is plotted with frequency 1.
                        var channelModel = new Welnovel.Chromatogram.Model.Channel
                        {
                            Name = channel.Name,
                            Samples = new Welnovel.Chromatogram.Model.Samples { Data = channel.Samples, Frequency = channel.Frequency ?? 1 }
                        };
                        // Color is a packed ARGB int, opaque black when missing; for example
                        // 0xFF3366CC splits into A 0xFF, R 0x33, G 0x66, B 0xCC.
                        var color = channel.Color ?? unchecked((int)0xff000000);
                        var wrapper = new UI.Chart.ChannelWrapper(channelModel) { Color = System.Windows.Media.Color.FromArgb((byte)((color >> 24) & 0xFF), (byte)((color >> 16) & 0xFF), (byte)((color >> 8) & 0xFF), (byte)(color & 0xFF)) };
                        plot.Channels.Add(wrapper);
                    }
                    plot.ViewAll();
                }
            }
            catch (Exception exception)
            {
                // Failures while building the chart are logged instead of escaping the event
                // handler.
                EventsLogger.Current.ErrorMessage(this, exception, "{D8E90751-655E-4256-870F-E2E70108B397}", false);
            }
        }
    }
}
