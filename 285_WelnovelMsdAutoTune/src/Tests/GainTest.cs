using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Welnovel.Msd.AutoTune.Properties;
using Welnovel.Msd.AutoTune.Tunes;
using Welnovel.Msd.Communication;
using Welnovel.Msd.Communication.Connections;
using Welnovel.Msd.Communication.Frames;
using Welnovel.Msd.Communication.Helpers;
using Welnovel.Msd.Communication.Scanning;
using Welnovel.Msd.Communication.Web;

namespace Welnovel.Msd.AutoTune.Tests
{
    /// <summary>
    /// Self-test of detector and modulator gain; results are one GainVoltage per channel, fixed at
    /// construction.
    /// </summary>
    public class GainTest : QueueItem
    {
        public override string Name { get { return Resources.GainTest; } }
        private readonly ReadOnlyCollection<GainVoltage> _result;
        public IList<GainVoltage> Result { get { return _result; } }
        public GainTest() { _result = Array.AsReadOnly(new[] { new GainVoltage("Detector"), new GainVoltage("Modulator") }); }
        private Line _index2Mass, _index2Voltage;
        /// <summary>
        /// Maps a scan index to mass through the fitted line; NaN until that line has been set.
        /// </summary>
        public double Index2Mass(int index)
        {
            if (null == _index2Mass) return Double.NaN;
            return _index2Mass.X2Y(index);
        }
        /// <summary>
        /// Maps a scan index to voltage the same way; NaN until the line exists.
        /// </summary>
        public double Index2Voltage(int index)
        {
            if (null == _index2Voltage) return Double.NaN;
            return _index2Voltage.X2Y(index);
        }
    }
}
