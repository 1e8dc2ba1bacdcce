/*
 * Defines the port-washing step. Its named constructor tags it with its command id and one
 * washing-volume parameter in percent.
 */
using System;
using System.Collections.ObjectModel;

namespace Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers
{
    /// <summary>
    /// Command
    /// </summary>
    [Serializable]
    public class WashingInPortCommand : AsModeCommand
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public WashingInPortCommand() : base() { }

        /// <summary>
        /// Inherit base constructor
        /// </summary>
        /// <param name="name">Name</param>
        /// <param name="id">Id</param>
        public WashingInPortCommand(string name, string id) : base(name, id)
        {
            CommandId = AsModeCommandId.WashingInPortCommand;

            // The setter clamps the value to 0 to 100. ModeValidator leaves the volume balance
            // unchanged for this step.
            Parameters = new ObservableCollection<AsModeCommandParameter> { new AsModeCommandParameter("Mode_WashingVolume", "Unit_Percents", 0, 100, 0) };
        }
    }
}
