/*
 * Defines the injection-port washing step. Its named constructor tags it with its command id and
 * gives it one washing-volume parameter in percent.
 */
using System;
using System.Collections.ObjectModel;

namespace Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers
{
    /// <summary>
    /// Command
    /// </summary>
    [Serializable]
    public class InjectionPortWashingCommand : AsModeCommand
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public InjectionPortWashingCommand() : base() { }

        /// <summary>
        /// Inherit base constructor
        /// </summary>
        /// <param name="name">Name</param>
        /// <param name="id">Id</param>
        public InjectionPortWashingCommand(string name, string id) : base(name, id)
        {
            // ModeValidator dispatches on this id, so it must stay paired with this class.
            CommandId = AsModeCommandId.InjectionPortWashingCommand;

            // The parameter starts at 0 with range 0 to 100. Because Max is positive, the setter
            // clamps, so 150 becomes 100 and -5 becomes 0. ModeValidator does not count this
            // volume.
            Parameters = new ObservableCollection<AsModeCommandParameter> { new AsModeCommandParameter("Mode_WashingVolume", "Unit_Percents", 0, 100, 0) };
        }
    }
}
