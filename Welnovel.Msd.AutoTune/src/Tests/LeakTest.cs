/*
 * Measures how much calibration gas remains after the gas is switched off. It scans the same small
 * mass window with gas on and then off, and expresses the second peak as a percentage of the
 * first. Each row is pushed to the supplied web event table as soon as it has a value. Run passes
 * the instrument's own web event to Run1, which does the work.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Welnovel.Msd.AutoTune.Properties;
using Welnovel.Msd.Communication;
using Welnovel.Msd.Communication.Connections;
using Welnovel.Msd.Communication.Frames;
using Welnovel.Msd.Communication.Helpers;
using Welnovel.Msd.Communication.Scanning;
using Welnovel.Msd.Communication.Web;

using Math = System.Math;

namespace Welnovel.Msd.AutoTune.Tests
{
    public class LeakTest : QueueItem
    {
        public override string Name { get { return Resources.LeakTest; } }
        private readonly ReadOnlyCollection<TestTableRow> _result;
        public IList<TestTableRow> Result { get { return _result; } }
        public LeakTest() { _result = Array.AsReadOnly(new[] { new TestTableRow(Resources.LeakTest_GasIsOn, 1), new TestTableRow(Resources.LeakTest_GasIsOff, 1), new TestTableRow(Resources.LeakTest_Leakage, 1), }); }
        /// <summary>
        /// Sends the method with ten repeats per segment and returns the maximum of the Values of
        /// the last scan delivered, since each callback overwrites value. Returns NaN when sending
        /// or scanning fails.
        /// </summary>
        private static double Scan(QueueState state, Method method)
        {
            var value = 0.0;
            var count = 10u;
            if (!state.Msd.SendMethodAndScan(method, state.Tune, state.Noise, writableMethod => { foreach (var segment in writableMethod.Segments) segment.NumRepeats = count; }, scanBuilded => { value = scanBuilded.Values.Max(); }, 5000, false)) { return Double.NaN; }
            return value;
        }
        internal bool Run1(QueueState state, Action checkCancellation, IEvent web)
        {
            foreach (var item in Result) item.Clear();

            web.InitLayout(1u, 0u);
            web.InitTable(0u, "Name", "Measured");

            // For ionization type 'C' the test is skipped: it returns true with the rows cleared
            // and the table initialised but empty.
            if ('C' == state.Tune.IonizationType)
                return true;

            var method = Method.Create(new[] { new MethodScan { MinMass = 31.0, MaxMass = 33.0, Duration = 0.2 } });
            { Log.Instance.Info(String.Concat("METHOD:", Environment.NewLine, method)); }

            // Cathode, multiplier, dynode and RF power are switched on before gas is applied; a
            // failure here aborts the test with false.
            if (!state.Msd.Connection.SetDigital(DigitalState.FilOn | DigitalState.MultEn | DigitalState.DynOn | DigitalState.RfPwrEn, DigitalState.None)) return false;
            // The scan follows the gas change whatever SetCalibrationGas returns.
            state.Msd.SetCalibrationGas(CalibrationGas.LowFlow, checkCancellation, 15000);
            var valueOn = Scan(state, method);
            Result[0].Cell.SetValue(valueOn);
            web.UpdateTable(0, true, TestTableRowExtension.WebTableCells(Result[0]));

            // The off period before the residual scan is three times the on period: 45000 against
            // 15000.
            state.Msd.SetCalibrationGas(CalibrationGas.None, checkCancellation, 45000);
            var valueOff = Scan(state, method);
            Result[1].Cell.SetValue(valueOff);
            web.UpdateTable(0, true, TestTableRowExtension.WebTableCells(Result[1]));

            // Leakage is the off peak as a percentage of the on peak and must fall between 0 and
            // 5. An on peak of 20000 and an off peak of 600 give 3 %.
            Result[2].Cell.SetRangeValue(valueOff / valueOn * 100.0, 0.0, 5.0);
            web.UpdateTable(0, true, TestTableRowExtension.WebTableCells(Result[2]));

            return Result.All(item => item.IsValid);
        }

        protected override bool Run(QueueState state, Action checkCancellation)
        {
            return Run1(state, checkCancellation, state.Msd.WebEvent);
        }
    }
}
