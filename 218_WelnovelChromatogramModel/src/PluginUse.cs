namespace Welnovel.Chromatogram.Model
{
    public enum PluginUse
    {
        /// <summary>
        /// Можно выполнить и в одиночном и в массовом режимах обработки
        /// </summary>
        SingleOrQueue,

        /// <summary>
        /// Использовать в одиночном режиме обработки
        /// </summary>
        OnlySingle,

        /// <summary>
        /// Использовать в массовом режиме обработки
        /// </summary>
        OnlyQueue,

        /// <summary>
        /// Авто. Служебная инфа не надо AddIn-у
        /// </summary>
        Auto,

        /// <summary>
        /// Type export
        /// </summary>
        Export,
    }
}
