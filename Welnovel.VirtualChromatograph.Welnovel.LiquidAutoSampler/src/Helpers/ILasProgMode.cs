#region


#endregion

namespace Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers
{
    /// <summary>
    ///     Класс режима работы автосемплера с пользовательским программированием
    /// </summary>
    public interface ILasProgMode : IMode
    {
        /// <summary>
        ///     Команды режима
        /// </summary>
        AsModeCommands Commands { get; set; }
    }
}
