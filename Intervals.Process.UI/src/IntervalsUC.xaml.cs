/*
 * Code-behind for a WPF control that edits a list of group intervals, each tied to a detector
 * channel by name and holding Begin and End positions. The code that creates the control assigns
 * GroupIntervals, Settings and Channels before use. The grid selection drives
 * SelectedGroupInterval, which in turn refreshes the peak names offered for that interval's
 * detector. The Add and Delete buttons change the GroupIntervals collection in place, so any
 * listeners on that collection see each change.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;

namespace Intervals.Process.UI
{
    /// <summary>
    /// Interaction logic for IntervalsUC.xaml
    /// </summary>
    public partial class IntervalsUC : INotifyPropertyChanged
    {
        private IntervalsSettings _settings;
        /// <summary>
        /// Topic name passed to MessageAggregator.Publish when asking the plot for its current
        /// visible range.
        /// </summary>
        public const string ChromatogramGraph = "ChromatogramPlot";
        private GroupInterval _selectedGroupInterval;
        /// <summary>
        /// The same list instance is cleared and refilled on each read of PeakList rather than
        /// replaced.
        /// </summary>
        private List<string> _peakList = new List<string>();
        private List<string> _channelList = new List<string>();

        public IntervalsSettings Settings
        {
            get { return _settings; }
            set
            {
                _settings = value;
                OnPropertyChanged("Settings");
            }
        }

        public ObservableCollection<GroupInterval> GroupIntervals { get; set; }

        public Channels Channels { get; set; }

        public GroupInterval SelectedGroupInterval
        {
            get { return _selectedGroupInterval; }
            set
            {
                _selectedGroupInterval = value;
                OnPropertyChanged("SelectedGroupInterval");
                // The peak choices depend on the selected interval's detector, so bindings on
                // PeakList are told to re-read it whenever the selection changes.
                OnPropertyChanged("PeakList");
            }
        }

        public List<string> PeakList
        {
            get
            {
                var channel = Channels[SelectedGroupInterval.Detector];
                // If no channel matches the detector name, the list from the previous read is
                // returned unchanged.
                if (channel == null)
                {
                    return _peakList;
                }
                _peakList.Clear();
                // Only permanent peaks are listed, ordered by retention time.
                foreach (var peak in channel.Peaks.Where(p=>p.IsPermanent).OrderBy(p=>p.Retention.Time.Value))
                {
                    _peakList.Add(peak.Name);
                }
                return _peakList;
            }
            set { _peakList = value; }
        }

        public List<string> ChannelList
        {
            get
            {
                _channelList.Clear();
                // Only integrable channels are listed, rebuilt from Channels on every read.
                foreach (var channel in Channels.Where(c=>c.IsIntegrable))
                {
                    _channelList.Add(channel.Name);
                }
                return _channelList;
            }
            set { _channelList = value; }
        }

        public IntervalsUC()
        {
            InitializeComponent();
        }

        private void ButtonAddClick(object sender, RoutedEventArgs e)
        {
            
            // A new interval is attached to the first integrable channel, and nothing is added
            // when there is none.
            Channel channel = Channels.FirstOrDefault(c=>c.IsIntegrable);
            if (channel == null)
            {
                return;
            }
            double[] plotRange = new double[2];
            // The array is read back after Publish, so this relies on a subscriber writing the
            // visible start and end into it; if none does, both stay 0 and the interval spans 0 to
            // 0.
            MessageAggregator.Publish(plotRange, ChromatogramGraph);
            // One percent of the visible width is trimmed from each side, so a range of 0 to 10
            // gives delta 0.1, Begin 0.1 and End 9.9, each rounded to three decimals.
            var delta = (plotRange[1] - plotRange[0])*0.01;
            var newItem = new GroupInterval
                              {
                                  Detector = channel.Name,
                                  Begin = Math.Round(plotRange[0] + delta,3),
                                  End = Math.Round(plotRange[1] - delta,3)
                              };
            GroupIntervals.Add(newItem);
            // Selecting the new row in the grid lets it become the SelectedGroupInterval for
            // editing.
            GroupIntervalsGrid.SelectedItem = newItem;
        }

        private void ButtonDeleteClick(object sender, RoutedEventArgs e)
        {
            if (SelectedGroupInterval == null)
            {
                return;
            }
            GroupIntervals.Remove(SelectedGroupInterval);
            // Clearing the selection after removal raises the change events, so the peak list
            // bindings are refreshed.
            SelectedGroupInterval = null;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local first, so it cannot become null between the check
            // and the call.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
