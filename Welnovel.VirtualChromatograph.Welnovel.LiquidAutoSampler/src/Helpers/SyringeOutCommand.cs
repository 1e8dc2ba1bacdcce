using System;
using System.Collections.ObjectModel;

namespace Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers
{
    /// <summary>
    /// Выдавить пробу из полости шприца
    /// </summary>
    [Serializable]
    public class SyringeOutCommand : AsModeCommand
    {
        /// <summary>
        /// Инициализация объекта <seealso cref="SyringeOutCommand"/>
        /// </summary>
        public SyringeOutCommand() : base() { }

        /// <summary>
        /// Инициализация объекта <seealso cref="SyringeOutCommand"/>
        /// </summary>
        /// <param name="name">Имя команды</param>
        /// <param name="id">Id команды</param>
        public SyringeOutCommand(string name, string id) : base(name, id)
        {
            CommandId = AsModeCommandId.SyringeOutCommand;

            // ModeValidator adds this volume to the running total that later SyringeIn and Intake
            // draw down.
            Parameters = new ObservableCollection<AsModeCommandParameter> { new AsModeCommandParameter("Common_Volume", "Unit_uL", 0, 975f, 0) };
        }
    }
}
