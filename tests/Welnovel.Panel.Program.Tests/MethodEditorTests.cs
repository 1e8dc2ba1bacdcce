using System.Collections.Generic;
using System.Linq;
using Welnovel.Panel.Common;
using Welnovel.Panel.SimplePM3.UI.ExternalEdits.LC;
using Welnovel.Panel.UI.Controls;
using Xunit;

namespace Welnovel.Panel.Program.Tests
{
    /// <summary>
    /// The logic under the method editors: the Panel's oven program editor (Welnovel.Panel.UI) and the PM3
    /// device editors (Welnovel.Panel.SimplePM3.UI) turn a program param's flat value list into rows and back.
    /// </summary>
    public class MethodEditorTests
    {
        /// <summary>
        /// Builds a Programming-category param; ProgInfo Names gives the columns of one step, and
        /// the flat Assigned list is read against them.
        /// </summary>
        private static Param ProgramParam(string device, string id, IList<string> names, params double[] assigned)
        {
            var info = new ProgInfo(new ParamInfo(device, id, new DeviceInfo(device, DeviceCategory.Programming))) { Names = names };
            return new Param(device, 1, id, info) { Assigned = assigned.ToList() };
        }

        [Fact]
        public void OvenProgramIsReadIntoRowsAndSavedBackToTheMethodParam()
        {
            // Temperature, hold time and the ramp speed leading to the next step.
            var param = ProgramParam("O", "Prog", new List<string> { "T", "t", "v" }, 50, 2, 10, 200, 5);
            var rows = new ProgrammableParameters(param);

            // Five values hold two steps because the first step has no speed before it: T, t for
            // the first, then v, T, t for each later one. (5 + 1) / 3 = 2 rows.
            Assert.Equal(2, rows.Count);
            // SaveToParam writes no value for this NaN speed, so five values come back, not six.
            Assert.True(double.IsNaN(rows[0].Speed));
            Assert.Equal(10, rows[1].Speed);
            Assert.Equal(200, rows[1].Value);

            rows[1].Value = 250;
            rows.SaveToParam();
            Assert.Equal(new[] { 50d, 2, 10, 250, 5 }, (IEnumerable<double>)param.Assigned);
        }

        [Fact]
        public void IsothermDesorberProgramKeepsEachStepsOwnSpeedAfterItsTime()
        {
            // DES IsoTherm is the one program whose speed belongs to its own step, not to the next.
            var param = ProgramParam("DES", "IsoTherm", new List<string> { "T", "t", "v" }, 100, 5, 20, 200, 10, 30);
            // Every step here carries its own speed, so six values make 2 × 3 and no step has a
            // NaN speed.
            var rows = new ProgrammableParameters(param);

            Assert.Equal(20, rows[0].Speed);
            Assert.Equal(30, rows[1].Speed);

            rows.SaveToParam();
            Assert.Equal(new[] { 100d, 5, 20, 200, 10, 30 }, (IEnumerable<double>)param.Assigned);
        }

        [Fact]
        public void ProgramReloadedWithOneStepFewerDropsTheOldLastStep()
        {
            var names = new List<string> { "T", "t", "v" };
            var rows = new ProgrammableParameters(ProgramParam("DES", "IsoTherm", names, 100, 5, 20, 200, 10, 30));
            var param = ProgramParam("DES", "IsoTherm", names, 150, 8, 25);

            // Update is given a different Param object than the one the rows were built from.
            // SaveToParam then writes into this newer one.
            rows.Update(param);
            Assert.Single(rows);

            rows.SaveToParam();
            Assert.Equal(new[] { 150d, 8, 25 }, (IEnumerable<double>)param.Assigned);
        }

        [Fact]
        public void LcTemperatureProgramWritesEachEditBackToTheParam()
        {
            // Names t, T give time then temperature pairs, so four values make two steps.
            var param = ProgramParam("T", "Program", new List<string> { "t", "T" }, 0, 40, 5, 60);
            var steps = new TemperatureParams(param);

            Assert.Equal(2, steps.Count);
            Assert.Equal(60, steps[1].Temperature);

            // There is no SaveToParam call: setting a property writes through to Assigned at once.
            steps[1].Temperature = 65;
            Assert.Equal(new[] { 0d, 40, 5, 65 }, (IEnumerable<double>)param.Assigned);
        }

        [Fact]
        public void LcValveProgramReadsPositiveValuesAsInjectAndStoresPositionsAsNumbers()
        {
            var param = ProgramParam("V", "Program", new List<string> { "t", "P" }, 1, 2, 3, 0);
            var steps = new ValveParams(param);

            // Any positive value reads as PositionB (here 2), and zero reads as PositionA.
            Assert.Equal(ValvePosition.PositionB, steps[0].Position);
            Assert.Equal(ValvePosition.PositionA, steps[1].Position);

            // The first step's 2 also comes back as 1. Each step's position is written from the
            // enum, not kept as read.
            steps[1].Position = ValvePosition.PositionB;
            Assert.Equal(new[] { 1d, 1, 3, 1 }, (IEnumerable<double>)param.Assigned);
        }

        [Fact]
        public void QuaternaryGradientStepKeepsTheSolventsAtOneHundredPercent()
        {
            var step = new GradientStep { B = 30, C = 20 };
            // With B at 30 and C at 20, 50 remains. Asking D for 60 is cut to 50, which leaves A
            // at 0.
            step.D = 60;

            Assert.Equal(50, step.D);
            Assert.Equal(0, step.A);
        }
    }
}
