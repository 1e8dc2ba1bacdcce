namespace Welnovel.Periphery.Pal.PalInjectionMethods
{
    /// <summary>
    /// Перечень сигналов инжекции.
    /// </summary>
    public enum InjectionSignalMode
    {
        /// <summary>
        /// Сигнал об инжекции подаётся до воздействия образца.
        /// </summary>
        BeforeExpose,
        /// <summary>
        /// Сигнал об инжекции подаётся в момент подъёма плунжера инжектора.
        /// </summary>
        AfterExpose,
    }
}
