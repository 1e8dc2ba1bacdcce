/*
 * Adapts a user-written process, compiled from a source file by CustomProcessInfo, to the plugin
 * interfaces the analysis code calls. Id and Name are copied from the info at construction. Order,
 * Use, Icon, Group and Description come from a cache entry or from the compiled plugin, and are
 * refreshed each time the info raises Compiled. Run, Init, Clear, InitSettings, GetValue and
 * SetValue forward to the compiled plugin and do nothing, or return null, when there is none.
 * Reading the plugin may trigger compilation and can throw a compile error.
 */
using System.Threading.Tasks;
using Welnovel.Analytic31.CommonClasses.Properties;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Analytic31.CommonClasses
{
    public class CustomProcess : IProcessPlugin,
                                 IPluginInfo,
                                 IPluginMetadata,
                                 IPluginInit,
                                 IPluginInitSettings
    {
        private readonly CustomProcessInfo _processInfo;

        public CustomProcess(CustomProcessInfo processInfo)
        {
            _processInfo = processInfo;
            Subscribe(processInfo);
            this.Id = _processInfo.Id;
            this.Name = _processInfo.Name;
        }

        /// <summary>
        /// Always detaches first, so repeated calls leave at most one handler attached; with flg
        /// false it only detaches.
        /// </summary>
        private void Subscribe(CustomProcessInfo info, bool flg = true)
        {
            info.Compiled -= info_Compiled;
            if (flg)
            {
                info.Compiled += info_Compiled;
            }
        }

        private void info_Compiled()
        {
            UpdateInfoFromPlugin();
        }

        /// <summary>
        /// Throws when the cache entry belongs to another process. Name is not taken from the
        /// cache; it stays as set in the constructor.
        /// </summary>
        public void InitFromCache(CustomProcessCache cache)
        {
            if (this.Id != cache.Id)
            {
                throw new Analytic31Exception("Идентификаторы кэшированного процесса и текущего не свопадают");
            }

            Order = cache.Order;
            Use = cache.Use;
            Icon = cache.Icon;
            Group = cache.Group;
            Description = cache.Description;
        }

        public void CopyInfoToCache(CustomProcessCache cache)
        {
            cache.Id = Id;
            cache.Icon = Icon;
            cache.Order = Order;
            cache.Use = Use;
            cache.Group = Group;
            cache.Description = Description;
        }

        public void UpdateInfoFromPlugin()
        {
            // Reading Plugin may compile and raise Compiled, which would call this method again.
            // The handler is detached meanwhile and reattached in finally, even when compilation
            // throws.
            Subscribe(_processInfo, false);
            try
            {
                var plugin = _processInfo.Plugin;
                // When compilation yields no plugin, the previous display values are kept.
                if (plugin != null)
                {
                    Order = plugin.Order;
                    Icon = plugin.Icon;
                    Group = plugin.Group;
                    Use = plugin.Use;
                    Description = plugin.Description;
                }
            }
            finally
            {
                Subscribe(_processInfo);
            }
        }

        public string Id { get; private set; }

        public int Order { get; private set; }

        public PluginUse Use { get; private set; }

        public string Name { get; private set; }

        public string Icon { get; private set; }

        public string Group { get; private set; }

        public string Description { get; private set; }

        public bool HavePlugin
        {
            get { return _processInfo.Plugin != null; }
        }

        public void Run(PluginData data, Extras settings, ILog log, ParallelOptions parallel)
        {
            // In GLP mode user plugins are refused here as well as in compilation, and only an
            // error is logged.
            if (Common.UserRights.IsGLPActive)
            {
                log.Error(Resources.CustomProcess_Run_Использование_самописных_плагинов_при_включенном_режиме_GLP___запрещено_);
                return;
            }
            var plugin = _processInfo.Plugin;
            if (plugin == null)
            {
                log.Error("Плагин процесса \"" + Name + "\" недоступен");
                return;
            }
            plugin.Run(data, settings, log, parallel);
        }

        public void Init(PluginData data, Extras settings)
        {
            // HavePlugin reads Plugin, so the first call after a code change compiles the source.
            if (!HavePlugin)
            {
                return;
            }
            ((IPluginInit)_processInfo.Plugin).Init(data, settings);
        }

        public void Clear(PluginData data)
        {
            if (!HavePlugin)
            {
                return;
            }
            ((IPluginInit)_processInfo.Plugin).Clear(data);
        }

        public void InitSettings(PluginData data, Extras settings)
        {
            if (!HavePlugin)
            {
                return;
            }
            ((IPluginInitSettings)_processInfo.Plugin).InitSettings(data, settings);
        }

        public object GetValue(Extra extra)
        {
            if (!HavePlugin)
            {
                return null;
            }
            return ((IPluginInitSettings)_processInfo.Plugin).GetValue(extra);
        }

        public void SetValue(Extra extra, object value)
        {
            if (!HavePlugin)
            {
                return;
            }
            ((IPluginInitSettings)_processInfo.Plugin).SetValue(extra, value);
        }

        public bool IsFake()
        {
            return false;
        }
    }
}
