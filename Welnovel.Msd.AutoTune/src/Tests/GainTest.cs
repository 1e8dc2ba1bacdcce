/*
 * Reads the instrument's gain table in one query and judges each of its two columns, voltage and
 * amplitude, for linearity. The values and maximum deviation for each column are stored in a
 * GainVoltage. Run also keeps two index-to-value lines so callers can label a point by its mass or
 * sweep voltage. Until Run has passed the size check, both mappings return NaN.
 */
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
using System.Linq;

namespace Welnovel.Msd.AutoTune.Tests
{
    public class GainTest : QueueItem
    {
        public override string Name { get { return Resources.GainTest; } }
        private readonly ReadOnlyCollection<GainVoltage> _result;
        public IList<GainVoltage> Result { get { return _result; } }
        public GainTest() { _result = Array.AsReadOnly(new[] { new GainVoltage("Detector"), new GainVoltage("Modulator") }); }
        private Line _index2Mass, _index2Voltage;
        public double Index2Mass(int index)
        {
            if (null == _index2Mass) return Double.NaN;
            return _index2Mass.X2Y(index);
        }
        public double Index2Voltage(int index)
        {
            if (null == _index2Voltage) return Double.NaN;
            return _index2Voltage.X2Y(index);
        }

        /// <summary>
        /// The instrument's gain sweep (256 points) must be linear for both channels: the largest
        /// deviation from the line through the end points at most 5 % of the span. The index is
        /// mapped to mass (1 to the tune's top mass) and to the detector voltage of the sweep.
        /// </summary>
        protected override bool Run(QueueState state, Action checkCancellation)
        {
            foreach (var voltage in Result) voltage.Clear();
            checkCancellation();
            var items = state.Msd.Connection.QueryGain(0x8000, 256);
            // At least two points are needed to draw a line through the end points.
            if (items == null || items.Count < 2) return false;
            var last = items.Count - 1;
            // Index 0 maps to mass 1 and the last index to the tune's top mass. With 256 points
            // and a top mass of 1000, index 128 gives 1 + 128 × 999 / 255 ≈ 502.5.
            _index2Mass = new Line(0, 1, last, state.Tune.MaxMass);
            _index2Voltage = new Line(0, items[0].Voltage, last, items[last].Voltage);
            Evaluate(Result[0], items.Select(item => (double)item.Voltage).ToList());
            Evaluate(Result[1], items.Select(item => (double)item.Amplitude).ToList());
            return Result.All(voltage => voltage.IsValid);
        }

        /// <summary>
        /// The deviation is the largest distance from the straight line through the first and last
        /// value, as a percentage of the span between them. Values from 0 to 1000 whose worst point
        /// lies 30 off give 3 % and pass. A flat series has span 0, which gives NaN; NaN &lt;= 5 is
        /// false, so it fails.
        /// </summary>
        private static void Evaluate(GainVoltage voltage, IList<double> values)
        {
            var last = values.Count - 1;
            var line = new Line(0, values[0], last, values[last]);
            var span = Math.Abs(values[last] - values[0]);
            voltage.Values = values;
            voltage.MaxDeviation = span > 0 ? values.Select((value, i) => Math.Abs(value - line.X2Y(i))).Max() / span * 100 : Double.NaN;
            voltage.IsValid = voltage.MaxDeviation <= 5;
        }
    }
}
