namespace Welnovel.Analytic31.Calculation.Classes
{
    using Welnovel.Chromatogram.Model;

    /// <summary> Кэш-плагин. Кэширует информацию о типе редактора и отображении окна графика. </summary>
    public class CacheSingleEditPlugin : CacheEditPlugin, IEditPluginSingle
    {
        /// <summary> Initializes a new instance of the <see cref="CacheSingleEditPlugin"/> class. </summary>
        /// <param name="cache"> The cache. </param>
        public CacheSingleEditPlugin(PluginCache cache)
            : base(cache)
        {
        }

        /// <summary> The get single user control. </summary>
        /// <param name="data"> The data. </param>
        /// <param name="settings"> The settings. </param>
        /// <returns> The <see cref="ISingleEdit"/>. </returns>
        public ISingleEdit GetSingleUserControl(PluginData data, Extras settings)
        {
            // The cast relies on Save marking an entry Single only when the editor implements
            // IEditPluginSingle.
            return ((IEditPluginSingle)Instance).GetSingleUserControl(data, settings);
        }
    }
}
