namespace Welnovel.Analytic31.Calculation.Classes
{
    using System.Threading.Tasks;
    using Welnovel.Chromatogram.Model;
    using Welnovel.Chromatogram.Model.Helpers;
    using System;

    /// <summary> Кэш-плагин. Кэширует информацию </summary>
    public class CacheProcessPlugin : CacheBase<IProcessPlugin>, IProcessPlugin, IPluginInitSettings
    {
        /// <summary> The cache. </summary>
        protected readonly PluginCache Cache;

        /// <summary> Initializes a new instance of the <see cref="CacheProcessPlugin"/> class. </summary>
        /// <param name="cache"> The cache. </param>
        public CacheProcessPlugin(PluginCache cache)
            : base(cache.FileNameProcess)
        {
            this.Cache = cache;
        }

        /// <summary> Gets Id. </summary>
        public string Id
        {
            get { return this.Cache.Id; }
        }

        /// <summary> The check. </summary>
        /// <param name="type"> The type. </param>
        /// <returns> The <see cref="bool"/>. </returns>
        protected override bool Check(Type type)
        {
            // The real class is found by its full type name as saved, so renaming or moving the
            // class invalidates this entry.
            return type.FullName == this.Cache.ProcessTypeName;
        }

        /// <summary> Gets Order. </summary>
        public int Order
        {
            get { return this.Cache.Order; }
        }

        /// <summary> Gets Use. </summary>
        public PluginUse Use
        {
            get { return this.Cache.Use; }
        }

        /// <summary> Gets Name. </summary>
        public string Name
        {
            get { return this.Cache.Name; }
        }

        /// <summary> Gets Icon. </summary>
        public string Icon
        {
            get { return this.Cache.Icon; }
        }

        /// <summary> Gets Group. </summary>
        public string Group
        {
            get { return this.Cache.Group; }
        }

        /// <summary> Gets Description. </summary>
        public string Description
        {
            get
            {
                return this.Cache.Description;
            }
        }

        /// <summary> The run. </summary>
        /// <param name="data"> The data. </param>
        /// <param name="settings"> The settings. </param>
        /// <param name="log"> The log. </param>
        /// <param name="parallel"> The parallel. </param>
        public void Run(PluginData data, Extras settings, ILog log, ParallelOptions parallel)
        {
            // Using Instance hands the call to the real plugin loaded from the saved library file.
            this.Instance.Run(data, settings, log, parallel);
        }

        /// <summary> The on init. </summary>
        protected override void OnInit()
        {
        }

        /// <summary> The init settings. </summary>
        /// <param name="data"> The data. </param>
        /// <param name="settings"> The settings. </param>
        public void InitSettings(PluginData data, Extras settings)
        {
            var pluginInit = this.Instance as IPluginInitSettings;
            if (pluginInit != null)
            {
                pluginInit.InitSettings(
                    data,
                    settings);
            }
        }

        /// <summary> The get value. </summary>
        /// <param name="extra"> The extra. </param>
        /// <returns> The <see cref="object"/>. </returns>
        public object GetValue(Extra extra)
        {
            var pluginInit = this.Instance as IPluginInitSettings;
            return pluginInit != null ? pluginInit.GetValue(extra) : null;
        }

        /// <summary> The set value. </summary>
        /// <param name="extra"> The extra. </param>
        /// <param name="value"> The value. </param>
        public void SetValue(Extra extra, object value)
        {
            var pluginInit = this.Instance as IPluginInitSettings;
            if (pluginInit != null)
            {
                pluginInit.SetValue(extra, value);
            }
        }

        /// <summary> The is fake. </summary>
        /// <returns> The <see cref="bool"/>. </returns>
        public bool IsFake()
        {
            var pluginInit = this.Instance as IPluginInitSettings;
            return pluginInit == null;
        }
    }
}
