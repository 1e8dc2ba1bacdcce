/*
 * Defines the solvent-washing step in a vial. Its named constructor tags it with its command id
 * and gives it a washing volume in percent and a selectable solvent vial.
 */
using System;
using System.Collections.ObjectModel;

namespace Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers
{
    /// <summary>
    /// Команда солвента во флеконе
    /// </summary>
    [Serializable]
    public class SolventWashingInVialCommand : AsModeCommand
    {
        /// <summary>
        /// Инициализация объекта <seealso cref="SolventWashingInVialCommand"/>
        /// </summary>
        public SolventWashingInVialCommand() : base() { }

        /// <summary>
        /// Инициализация объекта <seealso cref="SolventWashingInVialCommand"/>
        /// </summary>
        /// <param name="name">Имя</param>
        /// <param name="id">Id</param>
        public SolventWashingInVialCommand(string name, string id) : base(name, id)
        {
            CommandId = AsModeCommandId.SolventWashingInVialCommand;

            // The vial number has range 1 to 4 but an initial value of 0, which the setter clamps
            // to 1. The four choices A to D correspond to the indexes 1 to 4 that
            // SolventVialPositionConverter maps to vial positions.
            Parameters = new ObservableCollection<AsModeCommandParameter> { new AsModeCommandParameter("Mode_WashingVolume", "Unit_Percents", 0, 100, 0), new AsModeCommandParameter("Mode_SolventVialNumber", "", 1, 4, 0) { Selectable = true, Selectables = new ObservableCollection<Selectable> { new Selectable("A"), new Selectable("B"), new Selectable("C"), new Selectable("D") } } };
        }
    }
}
