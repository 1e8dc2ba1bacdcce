namespace Welnovel.Analytic31.Calculation.Classes
{
    using Welnovel.Chromatogram.Model;

    /// <summary> Кэш-плагин. Кэширует информацию о типе редактора и отображении окна графика. </summary>
    public class CacheInitProcessPlugin : CacheProcessPlugin, IPluginInit
    {
        /// <summary> Initializes a new instance of the <see cref="CacheInitProcessPlugin"/> class. </summary>
        /// <param name="cache"> The cache. </param>
        public CacheInitProcessPlugin(PluginCache cache)
            : base(cache)
        {
        }

        /// <summary> The init. </summary>
        /// <param name="data"> The data. </param>
        /// <param name="settings"> The settings. </param>
        public void Init(PluginData data, Extras settings)
        {
            ((IPluginInit)this.Instance).Init(data, settings);
        }

        /// <summary> The clear. </summary>
        /// <param name="data"> The data. </param>
        public void Clear(PluginData data)
        {
            ((IPluginInit)this.Instance).Clear(data);
        }
    }
}
