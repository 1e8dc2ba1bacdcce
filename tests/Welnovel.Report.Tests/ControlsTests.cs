using System;
using Welnovel.Controls.Common;
using Welnovel.Controls.Common.UserControls;
using Welnovel.DataGridHelper;
using Welnovel.UI.Chart;
using Xunit;

namespace Welnovel.Report.Tests
{
    public class ControlsTests
    {
        [Fact]
        public void NumericBoxTextIsEvaluatedAsFormula()
        {
            Assert.True(OpnStatic.Calc("2*(3+4)-1.5", out var value));
            Assert.Equal(12.5, value);

            Assert.False(OpnStatic.Calc("2*(3+", out value));
            Assert.False(string.IsNullOrEmpty(OpnStatic.LastError));
        }

        [Fact]
        public void FormulaReadsItsCoefficientsAndReplaysItsLastCalculation()
        {
            var opn = new OPN();
            // Symbol 201 stands for coeff[1]; lower-casing made it 233, past the array.
            Assert.True(opn.Calc("2*\u00C9", out var value, coeff: new[] { 1.0, 5.0 }));
            Assert.Equal(10, value);

            // A bracketed number is that number, not its negative.
            Assert.True(opn.Calc("(5)", out value));
            Assert.Equal(5, value);

            // The replay gives the last formula's value, the plain number 7, and reports success.
            Assert.True(opn.Calc("x+1", out value, 2));
            Assert.True(opn.Calc("7", out value));
            Assert.True(opn.CalcMachine(out value, 2));
            Assert.Equal(7, value);
        }

        [Fact]
        public void ResultRowMenuNamesResultTypesFromResources()
        {
            Assert.Equal("Сумма", ResultTypeEnumConvert.ToString(DataGridResultType.Sum));
            Assert.True(DataGridResultType.Count.IsSimpleResultType());
            Assert.False(DataGridResultType.Avg.IsSimpleResultType());
        }

        [Fact]
        public void ChartAxisMapsPixelsToValuesAndBack()
        {
            // A Y axis runs upwards: pixel 0 is the top, so it shows the maximum.
            var axis = new ViewHelper(() => 200, true) { View = new View { Minimum = 0, Range = 100 } };
            Assert.Equal(75, axis.PointToValue(50));
            Assert.Equal(50, axis.ValueToPoint(75));

            var view = new View { Minimum = 30, Range = 0 };
            view.Fix();
            Assert.Equal(0, view.Minimum);
            Assert.Equal(30, view.Maximum);
        }

        [Fact]
        public void ReplaceExReplacesBackToBackOccurrences()
        {
            Assert.Equal("12", Utils.ReplaceEx("1  2", " ", string.Empty));
        }

        public class EditedSettings
        {
            public DateTime Created { get; set; }
        }

        [Fact]
        public void PropertyEditorParsesAnObjectWithAnUnmarkedDate()
        {
            // The date's own Date property is a date again: the parse must end there.
            var parsed = AttributesUtils.ParseClass(new EditedSettings { Created = new DateTime(2024, 3, 5) });

            Assert.Empty(parsed.Groups);
        }
    }
}
