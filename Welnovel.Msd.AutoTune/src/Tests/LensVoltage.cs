/*
 * Holds the result for one lens channel: the channel with its start and end voltages, the measured
 * values, their standard deviation and whether they were in range. Each change is raised as a
 * property notification.
 */
using System.Collections.Generic;
using Welnovel.Msd.AutoTune.Properties;
using Welnovel.Msd.Communication;
using Welnovel.Msd.Communication.Connections;
using Welnovel.Msd.Communication.Frames;
using Welnovel.Msd.Communication.Helpers;
using Welnovel.Msd.Communication.Scanning;
using Welnovel.Msd.Communication.Web;

namespace Welnovel.Msd.AutoTune.Tests
{
    public class LensVoltage : NotifyPropertyChanged
    {
        private readonly LensChannel _channel;
        private double _start, _end;
        private IList<double> _values;
        private double _standardDeviation;
        private bool _isInRange = true;
        public LensChannel Channel { get { return _channel; } }
        public double Start { get { return _start; } internal set { SetProperty(ref _start, value); } }
        public double End { get { return _end; } internal set { SetProperty(ref _end, value); } }
        public IList<double> Values { get { return _values; } internal set { SetProperty(ref _values, value); } }
        public double StandardDeviation { get { return _standardDeviation; } internal set { SetProperty(ref _standardDeviation, value); } }
        public bool IsInRange { get { return _isInRange; } internal set { SetProperty(ref _isInRange, value); } }
        /// <summary>
        /// Resets only the measured part; channel, start and end are kept. The reset runs between
        /// BeginInit and EndInit, grouping the three property changes.
        /// </summary>
        internal void Clear() { BeginInit(); Values = null; StandardDeviation = 0; IsInRange = true; EndInit(); }
        public LensVoltage(LensChannel channel, double start, double end) { _channel = channel; _start = start; _end = end; }
    }
}
