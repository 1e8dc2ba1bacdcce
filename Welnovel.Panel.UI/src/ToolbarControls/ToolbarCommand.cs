using System;
using System.Windows.Input;
using Welnovel.Panel.UI.Helpers;

namespace Welnovel.Panel.UI.ToolbarControls
{
    /// <summary>
    /// A toolbar control that runs one of the GlobalCommands. The command is read only when its
    /// button is built, so the list of controls touches no window type.
    /// </summary>
    public class ToolbarCommand : IToolbarControl
    {
        /// <summary>
        /// Kept as a delegate, so each read of Command looks up the current GlobalCommands value
        /// and nothing is cached.
        /// </summary>
        private readonly Func<ICommand> _command;

        /// <summary>
        /// Only the three Msd entries pass false for defaultVisibility; every other entry takes the
        /// default of true. Indexes run 0 to 23 in array order.
        /// </summary>
        public ToolbarCommand(string controlName, int index, Func<ICommand> command, bool defaultVisibility = true)
        {
            ControlName = controlName;
            Index = index;
            _command = command;
            DefaultVisibility = defaultVisibility;
        }

        /// <summary>
        /// Id is the control name, so two entries with the same name would share one id.
        /// </summary>
        public string Id => ControlName;

        public string ControlName { get; }

        public int Index { get; }

        public bool DefaultVisibility { get; }

        public ICommand Command => _command();

        /// <summary>
        /// Returns a fresh control that shares the same delegate. Each caller gets its own object,
        /// and the command is still looked up only when it is read.
        /// </summary>
        public IToolbarControl GetControl()
        {
            return new ToolbarCommand(ControlName, Index, _command, DefaultVisibility);
        }

        /// <summary>
        /// The Panel's toolbar: its pages, then the instrument commands. The MSD commands are
        /// not shown by default: the gateway pumping can always be pressed, MSD or not.
        /// </summary>
        public static IToolbarControl[] Controls { get; } =
        {
            new ToolbarCommand("State", 0, () => GlobalCommands.NavigateToState),
            new ToolbarCommand("Mode", 1, () => GlobalCommands.NavigateToMode),
            new ToolbarCommand("SaveMode", 2, () => GlobalCommands.NavigateToSaveMode),
            new ToolbarCommand("LoadMode", 3, () => GlobalCommands.NavigateToLoadMode),
            new ToolbarCommand("Config", 4, () => GlobalCommands.NavigateToConfig),
            new ToolbarCommand("SaveConfig", 5, () => GlobalCommands.NavigateToSaveConfig),
            new ToolbarCommand("LoadConfig", 6, () => GlobalCommands.NavigateToLoadConfig),
            new ToolbarCommand("Scheduler", 7, () => GlobalCommands.NavigateToSchedulerPage),
            new ToolbarCommand("Periphery", 8, () => GlobalCommands.NavigateToPeripheryPage),
            new ToolbarCommand("Diagnostics", 9, () => GlobalCommands.NavigateToDiagnosticsCommand),
            new ToolbarCommand("ModBus", 10, () => GlobalCommands.NavigateToModBus),
            new ToolbarCommand("Power", 11, () => GlobalCommands.NavigateToStopPage),
            new ToolbarCommand("Profiles", 12, () => GlobalCommands.NavigateToProfiles),
            new ToolbarCommand("Find", 13, () => GlobalCommands.NavigateToFind),
            new ToolbarCommand("About", 14, () => GlobalCommands.NavigateToAbout),
            new ToolbarCommand("Ignition", 15, () => GlobalCommands.Ignition),
            new ToolbarCommand("StandBy", 16, () => GlobalCommands.StandBy),
            new ToolbarCommand("Purge", 17, () => GlobalCommands.Purge),
            new ToolbarCommand("StopPurge", 18, () => GlobalCommands.StopPurge),
            new ToolbarCommand("Cooling", 19, () => GlobalCommands.Cooling),
            new ToolbarCommand("Stop", 20, () => GlobalCommands.Stop),
            new ToolbarCommand("MsdStartTuner", 21, () => GlobalCommands.MsdStartTuner, false),
            new ToolbarCommand("MsdGatewayPumping", 22, () => GlobalCommands.MsdGatewayPumping, false),
            new ToolbarCommand("MsdStop", 23, () => GlobalCommands.MsdStop, false),
        };
    }
}
