namespace Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.LASData
{
    /// <summary>
    ///     Действие над командой режима с пользовательским программированием
    /// </summary>
    public enum LasProgModeCommand
    {
        /// <summary>
        ///     Вставить
        /// </summary>
        Insert = 0,

        /// <summary>
        ///     Позиционирование
        /// </summary>
        Positioning = 1,

        /// <summary>
        ///     Добавить
        /// </summary>
        Add = 2,

        /// <summary>
        ///     Удалить
        /// </summary>
        Remove = 3
    }
}
