namespace Welnovel.Analytic31.Calculation.Classes
{
    using Welnovel.Chromatogram.Model;
    using System;

    /// <summary> Кэш-плагин. Кэширует информацию о типе редактора и отображении окна графика. </summary>
    public class CacheEditPlugin : CacheBase<IEditPlugin>, IEditPlugin
    {
        /// <summary> The cache. </summary>
        protected readonly PluginCache Cache;

        /// <summary> Initializes a new instance of the <see cref="CacheEditPlugin"/> class. </summary>
        /// <param name="cache"> The cache. </param>
        public CacheEditPlugin(PluginCache cache)
            : base(cache.FileNameEdit)
        {
            this.Cache = cache;
        }

        /// <summary> The check. </summary>
        /// <param name="type"> The type. </param>
        /// <returns> The <see cref="bool"/>. </returns>
        protected override bool Check(Type type)
        {
            // Matches the saved full type name of the editor class within the edit library.
            return type.FullName == this.Cache.EditTypeName;
        }

        /// <summary> Gets a value indicating whether NeedChromatogramChart. </summary>
        public bool NeedChromatogramChart
        {
            get { return this.Cache.NeedChromatogramChart; }
        }

        /// <summary> The on init. </summary>
        protected override void OnInit()
        {
        }
        /// <summary> Gets Id. </summary>
        public string Id
        {
            get { return this.Cache.Id; }
        }

        /// <summary> The get user control. </summary>
        /// <param name="data"> The data. </param>
        /// <param name="settings"> The settings. </param>
        /// <returns> The <see cref="object"/>. </returns>
        public object GetUserControl(PluginData data, Extras settings)
        {
            return Instance.GetUserControl(data, settings);
        }
    }
}
