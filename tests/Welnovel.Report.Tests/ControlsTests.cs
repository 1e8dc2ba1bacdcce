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
