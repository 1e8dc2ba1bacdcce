using System.Collections.ObjectModel;

namespace Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers
{
    /// <summary>
    /// Данные из структуры программы/режима
    /// </summary>
    public class AsModeCommands : ObservableCollection<AsModeCommand>
    {
        /// <summary>
        /// Инициализация объекта <seealso cref="AsModeCommands"/>
        /// </summary>
        public AsModeCommands()
        {
        }
    }
}
