/*
 * Checks the detector electronics as one queued test. It drives digital outputs and DAC channels
 * through a fixed sequence, reads the diagnostic readbacks after each setting, and runs short
 * scans to record noise with different parts switched on. Results go into eleven rows of a
 * read-only table built in the constructor. Run addresses those rows by position, so the
 * constructor order and the indexes in Run must agree. Each step relies on the output state left
 * by the one before, and Run reports success only when every row is valid.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Welnovel.Msd.AutoTune.Properties;
using Welnovel.Msd.Communication;
using Welnovel.Msd.Communication.Connections;
using Welnovel.Msd.Communication.Frames;
using Welnovel.Msd.Communication.Scanning;
using Welnovel.Msd.Communication.Web;

using Math = System.Math;

namespace Welnovel.Msd.AutoTune.Tests
{
    public class DetectorTest : QueueItem
    {
        public override string Name { get { return Resources.DetectorTest; } }
        private readonly ReadOnlyCollection<TestTableRow> _result;
        public IList<TestTableRow> Result { get { return _result; } }
        /// <summary>
        /// Runs the method with every segment repeated count times and returns a scan's profile
        /// sum, or NaN when sending or scanning fails. Both lambdas share the captured count. Each
        /// scan with index 0 decrements it, and the value is taken from scans arriving once it has
        /// reached zero. With the default 3, the first two index-0 scans are discarded.
        /// </summary>
        private static double ScanTic(QueueState state, Method method, uint count = 3)
        {
            var value = 0.0;
            if (!state.Msd.SendMethodAndScan(method, state.Tune, state.Noise, writableMethod => { foreach (var segment in writableMethod.Segments) segment.NumRepeats = count; },
                scanBuilded =>
                {
                    if (0 == scanBuilded.ScanIndex) --count;
                    if (0 != count) return;
                    value = scanBuilded.Profile.Sum();
                }, 10 * 1000, false)) { return Double.NaN; }
            return value;
        }
        /// <summary>
        /// Sets the multiplier DAC, waits, then compares the MultVFb readback with the target.
        /// Nothing is written to the cell when the DAC write or the diagnostic query fails. The
        /// expected value takes the readback's sign, so either polarity passes: a target of 1000
        /// and a readback of -990 give an expected -1000, checked with a tolerance of 20.
        /// </summary>
        private static void TestMultiplier(TypedConnection msd, double target, TestTableCell result, Action checkCancellation)
        {
            if (!msd.SetDac(DacChannel.Multiplier, target)) return;
            MsdExtension.Wait(checkCancellation, 1000);
            var diagnostic = msd.QueryDiagnostic();
            if (null == diagnostic) return;
            var value = diagnostic.Voltages.MultVFb;
            result.SetDeltaValue(value, Math.Sign(value) * target, 20);
        }
        /// <summary>
        /// Unlike the other two helpers this writes no DAC. The target only sets the expected
        /// magnitude for the DynodeVRb readback taken after the wait, signed like the readback,
        /// with a tolerance of 150.
        /// </summary>
        private static void TestDynode(TypedConnection msd, double target, TestTableCell result, Action checkCancellation)
        {
            MsdExtension.Wait(checkCancellation, 1000);
            var diagnostic = msd.QueryDiagnostic();
            if (null == diagnostic) return;
            var value = diagnostic.Voltages.DynodeVRb;
            result.SetDeltaValue(value, Math.Sign(value) * target, 150);
        }
        /// <summary>
        /// The bender readback is compared with the target exactly as given, sign included, so +400
        /// and -400 are checked as distinct values with a tolerance of 15.
        /// </summary>
        private static void TestBender(TypedConnection msd, double target, TestTableCell result, Action checkCancellation)
        {
            if (!msd.SetDac(DacChannel.Bender, target)) return;
            MsdExtension.Wait(checkCancellation, 1000);
            var diagnostic = msd.QueryDiagnostic();
            if (null == diagnostic) return;
            result.SetDeltaValue(diagnostic.Voltages.BenderRb, target, 15);
        }
        public DetectorTest() { _result = Array.AsReadOnly(new[] { new TestTableRow(Resources.DetectorTest_Multiplier, 1), new TestTableRow(Resources.DetectorTest_Multiplier0, 1), new TestTableRow(Resources.DetectorTest_DynodeP, 1), new TestTableRow(Resources.DetectorTest_DynodeN, 1), new TestTableRow(Resources.DetectorTest_Dynode0, 1), new TestTableRow(Resources.DetectorTest_ElectrometerNoise, 1), new TestTableRow(Resources.DetectorTest_MultiplierNoise, 1), new TestTableRow(Resources.DetectorTest_DynodeNoise, 1), new TestTableRow(Resources.DetectorTest_AcceleratingVoltageP, 1), new TestTableRow(Resources.DetectorTest_AcceleratingVoltageN, 1), new TestTableRow(Resources.DetectorTest_AcceleratingVoltage0, 1), }); }
        /// <summary>
        /// Picks the row for the polarity being measured: the negative dynode row at index 3,
        /// otherwise the positive one at index 2.
        /// </summary>
        private TestTableRow DynodeRow(bool negative) { return negative ? Result[3] : Result[2]; }

        /// <summary>
        /// Multiplier at 1000 V and 0, the dynode at ±5000 V (both polarities) and off, the noise of
        /// the electrometer alone, with the multiplier and with the dynode (summed over a scan without
        /// cathode), and the accelerating (bender) voltage at ±400 V and 0.
        /// </summary>
        protected override bool Run(QueueState state, Action checkCancellation)
        {
            // Rows are cleared first, so a run that returns early shows no values from an earlier
            // run.
            foreach (var row in Result) row.Clear();
            var connection = state.Msd.Connection;
            // One short scan from mass 500 to 510 serves all three noise measurements.
            var method = Method.Create(new MethodScan { MinMass = 500, MaxMass = 510, Duration = 0.1 });
            Log.Instance.Info(String.Concat("METHOD:", Environment.NewLine, method));
            // The two-argument form sets the first flags and clears the second, as LeakTest uses
            // it to switch outputs on. Here cathode, multiplier and dynode are all cleared, so the
            // first noise value is the electrometer alone.
            if (!connection.SetDigital(DigitalState.None, DigitalState.FilOn | DigitalState.MultEn | DigitalState.DynOn)) return false;
            Result[5].Cell.SetValue(ScanTic(state, method));

            // The multiplier is enabled for its voltage check and the multiplier noise scan, and
            // its DAC is returned to 0 afterwards.
            if (!connection.SetDigital(DigitalState.MultEn)) return false;
            TestMultiplier(connection, 1000, Result[0].Cell, checkCancellation);
            Result[6].Cell.SetValue(ScanTic(state, method));
            TestMultiplier(connection, 0, Result[1].Cell, checkCancellation);

            // The current dynode polarity bit decides which row receives the first dynode
            // measurement; the second measurement goes to the other row.
            var diagnostic = connection.QueryDiagnostic();
            if (diagnostic == null) return false;
            var negative = diagnostic.DigitalInOuts.HasFlag(DigitalState.DynPol);
            if (!connection.SetDigital(DigitalState.DynOn)) return false;
            TestDynode(connection, 5000, DynodeRow(negative).Cell, checkCancellation);
            Result[7].Cell.SetValue(ScanTic(state, method));
            // the other polarity, then back
            if (!connection.SetDigital(negative ? DigitalState.None : DigitalState.DynPol, negative ? DigitalState.DynPol : DigitalState.None)) return false;
            TestDynode(connection, 5000, DynodeRow(!negative).Cell, checkCancellation);
            // Restores the starting polarity and clears DynOn in the same call, so the 0 V check
            // reads the dynode switched off.
            if (!connection.SetDigital(negative ? DigitalState.DynPol : DigitalState.None, (negative ? DigitalState.None : DigitalState.DynPol) | DigitalState.DynOn)) return false;
            TestDynode(connection, 0, Result[4].Cell, checkCancellation);
            // Clears the multiplier enable. The result of this call is not checked, so the bender
            // checks run either way.
            connection.SetDigital(DigitalState.None, DigitalState.MultEn);

            TestBender(connection, 400, Result[8].Cell, checkCancellation);
            TestBender(connection, -400, Result[9].Cell, checkCancellation);
            TestBender(connection, 0, Result[10].Cell, checkCancellation);
            return Result.All(row => row.IsValid);
        }
    }
}
