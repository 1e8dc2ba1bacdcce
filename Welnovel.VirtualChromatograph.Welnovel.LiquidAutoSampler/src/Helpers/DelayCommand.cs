using System;
using System.Collections.ObjectModel;

namespace Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers
{
    /// <summary>
    /// Задержка
    /// </summary>
    [Serializable]
    public class DelayCommand : AsModeCommand
    {
        /// <summary>
        /// Инициализация объекта <seealso cref="DelayCommand"/>
        /// </summary>
        public DelayCommand() : base() { }

        /// <summary>
        /// Инициализация объекта <seealso cref="DelayCommand"/>
        /// </summary>
        /// <param name="name">Имя команды</param>
        /// <param name="id">Id команды</param>
        public DelayCommand(string name, string id) : base(name, id)
        {
            CommandId = AsModeCommandId.DelayCommand;

            // Delay clamped to 0..60 in the unit named by Unit_Time.
            Parameters = new ObservableCollection<AsModeCommandParameter> { new AsModeCommandParameter("Common_Delay", "Unit_Time", 0, 60, 0) };
        }
    }
}
