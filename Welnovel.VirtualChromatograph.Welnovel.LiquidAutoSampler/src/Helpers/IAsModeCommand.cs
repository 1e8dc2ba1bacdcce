#region

using System.Collections.ObjectModel;

#endregion

namespace Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers
{
    /// <summary>
    ///     Класс комманд
    /// </summary>
    public interface IAsModeCommand
    {
        /// <summary>
        ///     Идентификатор команды
        /// </summary>
        AsModeCommandId CommandId { get; set; }


        /// <summary>
        ///     Идентификатор команды
        /// </summary>
        string Id { get; set; }

        /// <summary>
        ///     Название команды
        /// </summary>
        string Name { get; set; }

        /// <summary>
        ///     Количество циклов повторений
        /// </summary>
        byte Cycles { get; set; }

        /// <summary>
        ///     Коллекция параметров команд
        /// </summary>
        ObservableCollection<AsModeCommandParameter> Parameters { get; set; }

        /// <summary>
        ///     Коллекция элементов режима (команд)
        /// </summary>
        AsModeCommands ModeElements { get; set; }
    }
}
