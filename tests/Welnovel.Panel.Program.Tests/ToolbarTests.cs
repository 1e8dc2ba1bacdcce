using System.Linq;
using Welnovel.Panel.UI.ToolbarControls;
using Xunit;

namespace Welnovel.Panel.Program.Tests
{
    /// <summary>
    /// The logic under the Panel's toolbar (MainControl): which of the GlobalCommands' controls
    /// each bar shows, from the LeftToolbar and UpToolbar settings lines.
    /// </summary>
    public class ToolbarTests
    {
        [Fact]
        public void FirstStartShowsEveryPageAndInstrumentCommandOnTheLeftBarAndSavesThatLine()
        {
            var manager = new ToolbarSettingsManager();
            // A null line means no saved setting, as on first start.
            manager.Deserialize(null, manager.LeftBar);
            manager.Deserialize(null, manager.UpBar);

            var left = manager.Arrange(ToolbarCommand.Controls, manager.LeftBar);

            Assert.Equal(
                new[] { "State", "Mode", "SaveMode", "LoadMode", "Config", "SaveConfig", "LoadConfig", "Scheduler", "Periphery", "Diagnostics", "ModBus", "Power", "Profiles", "Find", "About",
                        "Ignition", "StandBy", "Purge", "StopPurge", "Cooling", "Stop" },
                left.Select(c => c.ControlName));
            // None of the arranged controls equals an instance in ToolbarCommand.Controls.
            Assert.DoesNotContain(left, c => ToolbarCommand.Controls.Contains(c));
            // With no saved line the up bar stays empty, and every command goes to the left bar.
            Assert.Empty(manager.Arrange(ToolbarCommand.Controls, manager.UpBar));
            // Serialize joins the names with ';' in the arranged order.
            Assert.StartsWith("State;Mode;SaveMode;", manager.Serialize(manager.LeftBar));
        }

        [Fact]
        public void SavedLinesKeepTheirOrderAndDropNamesOfNoControl()
        {
            var manager = new ToolbarSettingsManager();
            manager.Deserialize("About", manager.LeftBar);
            // "Gone" names no control and is dropped. MsdStop stays before Mode, as saved.
            manager.Deserialize("MsdStop;Gone;Mode", manager.UpBar);

            Assert.Equal(new[] { "MsdStop", "Mode" }, manager.Arrange(ToolbarCommand.Controls, manager.UpBar).Select(c => c.ControlName));
            Assert.Equal(new[] { "About" }, manager.Arrange(ToolbarCommand.Controls, manager.LeftBar).Select(c => c.Id));
        }
    }
}
