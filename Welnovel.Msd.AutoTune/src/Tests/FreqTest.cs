/*
 * Reuses the frequency tune as a pass/fail test: the tune's own sweep finds the resonance, and its
 * result must lie between the tune's minimum and maximum sweep frequency.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Welnovel.Msd.AutoTune.Properties;
using Welnovel.Msd.AutoTune.Tunes;
using Welnovel.Msd.Communication;
using Welnovel.Msd.Communication.Connections;
using Welnovel.Msd.Communication.Frames;
using Welnovel.Msd.Communication.Scanning;
using Welnovel.Msd.Communication.Web;

using Math = System.Math;

namespace Welnovel.Msd.AutoTune.Tests
{
    public class FreqTest : QueueItem
    {
        public override string Name { get { return Resources.FreqTest; } }
        private readonly ReadOnlyCollection<TestTableRow> _result;
        private readonly FreqTune _freqTune = new FreqTune();
        public IList<TestTableRow> Result { get { return _result; } }
        public FreqTest() { _result = Array.AsReadOnly(new[] { new TestTableRow(Resources.FreqTest_Frequency, 1), }); }

        /// <summary>
        /// The RF resonance, found by the frequency tune's own sweep, must lie inside the sweep.
        /// </summary>
        protected override bool Run(QueueState state, Action checkCancellation)
        {
            Result[0].Clear();
            // When the tune itself fails, the row stays cleared and the test fails without a
            // value.
            if (!_freqTune.Run1(state, checkCancellation)) return false;
            // A tune that finished without a result is recorded as NaN, which goes to the range
            // check like any other value.
            Result[0].Cell.SetRangeValue(_freqTune.Result ?? Double.NaN, _freqTune.Settings.MinFrequency, _freqTune.Settings.MaxFrequency);
            return Result[0].IsValid;
        }
    }
}
