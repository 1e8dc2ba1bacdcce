using System;
using System.ComponentModel;
using System.Threading;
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
            // -1 stands for an unset port.
            Assert.Equal(-1, CommandLine.Port);
        }

        [Fact]
        public void StageIsShownFromResourcesOrByItsName()
        {
            var converter = TypeDescriptor.GetConverter(typeof(InstrumentStage));

            // This text comes from resources, so the expected string follows the culture they
            // resolve to.
            Assert.Equal("Проведение анализа", converter.ConvertToString(InstrumentStage.Analysis));
            // Stages without a resource entry fall back to the member name.
            Assert.Equal("SystemReady", converter.ConvertToString(InstrumentStage.SystemReady));
            // Periphery waits for stage 9 as the analysis.
            Assert.Equal(InstrumentStage.Analysis, (InstrumentStage)9);
        }

        [Fact]
        public void TimersStoppedRightAfterTheirStartEndWithoutATick()
        {
            var ticks = 0;
            // Counts down once per timer, when its info text shows that its thread ended.
            var ended = new CountdownEvent(10);
            for (var i = 0; i < 10; i++)
            {
                var timer = new AccurateTimer(() => Interlocked.Increment(ref ticks), "test" + i) { Interval = TimeSpan.FromMilliseconds(20) };
                timer.OnInfo = (o, text, name) => { if (text.EndsWith("остановлен.")) ended.Signal(); };
                timer.Start();
                // Stopped before the 20 ms interval passes: each thread must end without running
                // the action even once.
                timer.Stop();
            }

            Assert.True(ended.Wait(2000), "every timer's thread ended");
            Assert.Equal(0, ticks);
        }
    }
}
