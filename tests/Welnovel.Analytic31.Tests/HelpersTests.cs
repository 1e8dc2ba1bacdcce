using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.Connection;
using Xunit;

namespace Welnovel.Analytic31.Tests
{
    public class HelpersTests
    {
        [Fact]
        public void FormulaTextIsCalculatedWithItsVariables()
        {
            // Arguments bind to x, y, z in turn: 2*3+1 = 7, and (2+3)/2 = 2.5.
            Assert.Equal(7.0, "2*x+1".ToDoubleEx(3));
            Assert.Equal(2.5, "(x+y)/z".ToDoubleEx(2, 3, 2));
            // A malformed formula gives NaN, not an exception.
            Assert.True(double.IsNaN("2*+".ToDouble()));
        }

        [Fact]
        public void PanelCommandIsReadFromTheTextThePanelSends()
        {
            // The command name ends at the first '@'. The rest, including any further '@', is kept
            // whole as CommandArgs.
            var reject = new PanelCommandArgs("SetReject@a@b");
            Assert.Equal(PanelCommands.SetReject, reject.Command);
            Assert.Equal("a@b", reject.CommandArgs);
            Assert.Equal(PanelCommands.Show, new PanelCommandArgs("show").Command);
            // Show with arguments is not recognised.
            Assert.Equal(PanelCommands.Unknown, new PanelCommandArgs("show@x").Command);
        }
    }
}
