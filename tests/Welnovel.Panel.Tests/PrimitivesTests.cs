using System.ComponentModel;
using Welnovel.Panel.Common.Primitives;
using Welnovel.Panel.Common.Primitives.Helpers;
using Xunit;

namespace Welnovel.Panel.Tests
{
    public class PrimitivesTests
    {
        [Fact]
        public void HelpListsEverySwitchAndAbsentSwitchesReadAsUnset()
        {
            var help = CommandLine.GetHelp();

            Assert.Contains("Profile", help);
            Assert.Contains("NoLogin", help);
            // The test host passes none of the Panel's switches.
            Assert.Null(CommandLine.Profile);
            Assert.False(CommandLine.GodMode);
            Assert.Equal(-1, CommandLine.Port);
        }

        [Fact]
        public void StageIsShownFromResourcesOrByItsName()
        {
            var converter = TypeDescriptor.GetConverter(typeof(InstrumentStage));

            Assert.Equal("Проведение анализа", converter.ConvertToString(InstrumentStage.Analysis));
            // Stages without a resource entry fall back to the member name.
            Assert.Equal("SystemReady", converter.ConvertToString(InstrumentStage.SystemReady));
            // Periphery waits for stage 9 as the analysis.
            Assert.Equal(InstrumentStage.Analysis, (InstrumentStage)9);
        }
    }
}
