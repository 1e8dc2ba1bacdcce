using System;
using System.Collections.ObjectModel;

namespace Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers
{
    /// <summary>
    /// Алиготировать пробу из вилки в полость шприца
    /// </summary>
    [Serializable]
    public class SyringeInCommand : AsModeCommand
    {
        /// <summary>
        /// Инициализация объекта <seealso cref="SyringeInCommand"/>
        /// </summary>
        public SyringeInCommand() : base() { }

        /// <summary>
        /// Инициализация объекта <seealso cref="SyringeInCommand"/>
        /// </summary>
        /// <param name="name">Имя команды</param>
        /// <param name="id">Id команды</param>
        public SyringeInCommand(string name, string id) : base(name, id)
        {
            CommandId = AsModeCommandId.SyringeInCommand;

            // ModeValidator subtracts this volume and fails if it exceeds what was put in earlier.
            Parameters = new ObservableCollection<AsModeCommandParameter> { new AsModeCommandParameter("Common_Volume", "Unit_uL", 0, 975f, 0) };
        }
    }
}
