using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Reflection;
using Welnovel.Converter.Logger;

namespace Welnovel.Converter.CommonTypes.CommonPlugins
{
    /// <summary>
    /// Catalog of the converter plugins: every [Export(typeof(IConverterPlugin))] in the
    /// assemblies of the program folder, composed once through MEF.
    /// </summary>
    public class PluginsManager
    {
        private static readonly Lazy<PluginsManager> _instance = new Lazy<PluginsManager>(() => new PluginsManager());

        public static PluginsManager Instance { get { return _instance.Value; } }

        [ImportMany(typeof(IConverterPlugin))]
        private Lazy<IConverterPlugin>[] _exports = new Lazy<IConverterPlugin>[0];

        private IConverterPlugin[] _plugins = new IConverterPlugin[0];

        private PluginsManager()
        {
            try
            {
                var catalog = new AggregateCatalog();
                foreach (var file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
                {
                    // An assembly that cannot be loaded, or types of it that cannot, hold no
                    // plugin for this catalog.
                    try
                    {
                        Type[] types;
                        try
                        {
                            types = Assembly.LoadFrom(file).GetTypes();
                        }
                        catch (ReflectionTypeLoadException e)
                        {
                            types = e.Types.Where(type => type != null).ToArray();
                        }
                        catalog.Catalogs.Add(new TypeCatalog(types.Where(IsExported)));
                    }
                    catch (Exception)
                    {
                    }
                }
                using (var container = new CompositionContainer(catalog))
                {
                    container.SatisfyImportsOnce(this);
                    // A plugin that cannot be made is logged and left out; the others still load.
                    _plugins = _exports.Select(export =>
                    {
                        try
                        {
                            return export.Value;
                        }
                        catch (Exception e)
                        {
                            EventsLogger.Error(this, e, "{8C1F4E2A-6B7D-4A39-9E15-3D2C7B9A0F42}");
                            return null;
                        }
                    }).Where(plugin => plugin != null).ToArray();
                }
            }
            catch (Exception e)
            {
                EventsLogger.Error(this, e, "{5E0A6C1B-3E55-4F5B-9E4C-2B9A8E0C7D11}");
            }
        }

        private static bool IsExported(Type type)
        {
            try
            {
                if (!type.IsDefined(typeof(ExportAttribute), false))
                    return false;
                // Composing asks the part whether it is IDisposable, which loads the type whole; a
                // type that cannot be loaded here throws now instead of failing the whole catalog.
                typeof(IDisposable).IsAssignableFrom(type);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public IConverterPlugin[] Plugins { get { return _plugins; } }

        public IConverterPlugin GetPluginById(string id)
        {
            return Plugins.FirstOrDefault(plugin => plugin.Id == id);
        }

        public IConverterPlugin GetPluginById(int projectTypeId)
        {
            return Plugins.FirstOrDefault(plugin => plugin.ProjectTypeId == projectTypeId);
        }

        /// <summary>
        /// Takes ".anx" as well as "*.anx", ignoring case.
        /// </summary>
        public IConverterPlugin GetPluginByExtension(string extension)
        {
            return Plugins.FirstOrDefault(plugin => plugin.Extension.Any(e =>
                string.Equals(e, extension, StringComparison.InvariantCultureIgnoreCase) ||
                string.Equals(e, "*" + extension, StringComparison.InvariantCultureIgnoreCase)));
        }

        /// <summary>
        /// A file opens through the plugin of its extension; a folder through the first folder
        /// plugin that finds its files there.
        /// </summary>
        public ProjectBase GetProjectByPath(string path)
        {
            if (File.Exists(path))
            {
                var plugin = GetPluginByExtension(Path.GetExtension(path));
                return plugin == null ? null : plugin.GetProjectByPath(path);
            }
            return Plugins.OfType<IFolderPlugin>()
                .Select(plugin => plugin.GetFolderProject(path))
                .FirstOrDefault(project => project != null);
        }
    }
}
