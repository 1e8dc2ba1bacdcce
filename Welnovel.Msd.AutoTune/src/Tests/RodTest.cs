/*
 * Checks the rod voltage readbacks. It averages RodARb and RodBRb over a fixed wait and compares
 * each with a magnitude of 50. It then flips the rod polarity flag in the configuration, measures
 * again into temporary rows, and records whether both pairs changed sign. The configuration change
 * is undone in finally.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Welnovel.Msd.AutoTune.Properties;
using Welnovel.Msd.Communication;
using Welnovel.Msd.Communication.Connections;
using Welnovel.Msd.Communication.Frames;
using Welnovel.Msd.Communication.Scanning;
using Welnovel.Msd.Communication.Web;
using System.Linq;

using Math = System.Math;

namespace Welnovel.Msd.AutoTune.Tests
{
    public class RodTest : QueueItem
    {
        public override string Name { get { return Resources.RodTest; } }
        private readonly ReadOnlyCollection<TestTableRow> _result;
        public IList<TestTableRow> Result { get { return _result; } }
        public RodTest() { _result = Array.AsReadOnly(new[] { new TestTableRow(Resources.RodTest_PairA, 1), new TestTableRow(Resources.RodTest_PairB, 1), new TestTableRow(Resources.RodTest_Average, 1), new TestTableRow(Resources.RodTest_PolarityChange, 1), }); }
        /// <summary>
        /// Accumulates readbacks through a handler on DiagnosticReaded and writes pair A, pair B
        /// and their mean magnitude into result[0..2]. The first frame after subscribing is
        /// ignored. With no later frame the counts stay 0, the averages become NaN, and the
        /// expected value defaults to +50.
        /// </summary>
        private static void Run1(TypedConnection msd, Action checkCancellation, IList<TestTableRow> result)
        {
            var skip = true;
            double rodA = 0, rodB = 0;
            int countRodA = 0, countRodB = 0;
            Action<DiagnosticReadable> action = diagnostic =>
            {
                if (skip) { skip = false; return; }
                rodA += diagnostic.Voltages.RodARb;
                rodB += diagnostic.Voltages.RodBRb;
                ++countRodA;
                ++countRodB;
            };
            try
            {
                msd.DiagnosticReaded += action;
                MsdExtension.Wait(checkCancellation, 4 * 1000);
            }
            finally { msd.DiagnosticReaded -= action; }

            rodA /= countRodA;
            rodB /= countRodB;
            // The mean of the magnitudes is never negative: readings of 49 and -51 give 50.
            var average = (Math.Abs(rodA) + Math.Abs(rodB)) / 2.0;
            // The expected value takes the sign of the average, so +50 and -50 both pass within
            // 2.5: rodA = -48.7 gives an expected -50.
            result[0].Cell.SetDeltaValue(rodA, (double.IsNaN(rodA) ? 1 : Math.Sign(rodA)) * 50.0, 2.5);
            result[1].Cell.SetDeltaValue(rodB, (double.IsNaN(rodB) ? 1 : Math.Sign(rodB)) * 50.0, 2.5);
            result[2].Cell.SetDeltaValue(average, (double.IsNaN(average) ? 1 : Math.Sign(average)) * 50.0, 2.5);
        }

        /// <summary>
        /// Rod readbacks as they are, then with the rod polarity reversed in the configuration: both
        /// pairs must change sign. The configuration is restored afterwards.
        /// </summary>
        protected override bool Run(QueueState state, Action checkCancellation)
        {
            foreach (var row in Result) row.Clear();
            var connection = state.Msd.Connection;
            Run1(connection, checkCancellation, Result);
            var configuration = connection.Configuration;
            if (configuration == null) return false;
            // Only the copy is changed, not the connection's configuration; the original Params
            // are kept for the restore.
            var reversed = new ConfigurationWritable().CopyFrom(configuration);
            var original = reversed.Params;
            // XOR toggles the RodInv bit whatever its current state and leaves the other flags as
            // they were.
            reversed.Params ^= ConfigurationParams.RodInv;
            if (!connection.SendConfiguration(reversed)) return false;
            // The reversed measurement goes into separate rows, so the table keeps the
            // normal-polarity values.
            var rows = new[] { new TestTableRow(Result[0].Name), new TestTableRow(Result[1].Name), new TestTableRow(Result[2].Name) };
            try
            {
                Run1(connection, checkCancellation, rows);
            }
            finally
            {
                // Runs even if the second measurement throws. The result of this send is not
                // checked.
                reversed.Params = original;
                connection.SendConfiguration(reversed);
            }
            // Reads a cell's value as a double, treating anything else as NaN.
            Func<TestTableRow, double> value = row => row.Cell.Value is double ? (double)row.Cell.Value : Double.NaN;
            // A pair with no readback (NaN) has no sign, so the check fails before Math.Sign.
            Result[3].Cell.SetBoolValue(new[] { Result[0], Result[1], rows[0], rows[1] }.All(row => !double.IsNaN(value(row))) && Math.Sign(value(Result[0])) == -Math.Sign(value(rows[0])) && Math.Sign(value(Result[1])) == -Math.Sign(value(rows[1])) && Math.Sign(value(rows[0])) != 0);
            return Result.All(row => row.IsValid);
        }
    }
}
