using System.Windows.Input;

namespace Welnovel.Chromatogram.Model
{
    /// <summary>Команды окон проверки прибора</summary>
    public static class CheckupCommands
    {
        /// <summary>Открыть редактор справочника</summary>
        public static readonly RoutedUICommand EditReferenceCommand = new RoutedUICommand("Редактировать справочник", "EditReference", typeof(CheckupCommands));
    }
}
