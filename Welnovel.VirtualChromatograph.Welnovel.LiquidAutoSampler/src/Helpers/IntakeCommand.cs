using System;
using System.Collections.ObjectModel;

namespace Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers
{
    /// <summary>
    /// Набор
    /// </summary>
    [Serializable]
    public class IntakeCommand : AsModeCommand
    {
        /// <summary>
        /// Инициализация объекта <seealso cref="IntakeCommand"/>
        /// </summary>
        public IntakeCommand() : base() { }

        /// <summary>
        /// Инициализация объекта <seealso cref="IntakeCommand"/>
        /// </summary>
        /// <param name="name">Имя команды</param>
        /// <param name="id">Id команды</param>
        public IntakeCommand(string name, string id)
            : base(name, id)
        {
            CommandId = AsModeCommandId.IntakeCommand;

            // Intake volume 0..975 uL; the initial 0.1 is within range and kept, and ModeValidator
            // subtracts it from the running syringe volume.
            Parameters = new ObservableCollection<AsModeCommandParameter> { new AsModeCommandParameter("Mode_SampleVolume", "Unit_uL", 0, 975f, 0.1f) };
        }
    }
}
