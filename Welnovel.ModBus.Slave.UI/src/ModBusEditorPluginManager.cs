/*
 * Finds editor plugins once and hands them out by parameter type. The static constructor creates
 * the single instance, whose Initialize scans the folder holding this assembly and all its
 * subfolders for .dll and .exe files. It loads those whose file name contains "ModBus", creates
 * every concrete IModBusParamControl type found in them, and stores each one under its ParamType.
 * The indexer resolves a parameter type to a plugin, and the grid column classes use it to build
 * their cells.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Welnovel.Converter.Logger;
using Welnovel.ModBus.Slave.UI.Interfaces;

namespace Welnovel.ModBus.Slave.UI
{
    public class ModBusEditorPluginManager
    {
        /// <summary>
        /// Keyed by each plugin's ParamType; a later plugin that reports the same ParamType
        /// replaces the earlier one.
        /// </summary>
        private Dictionary<Type, IModBusParamControl> _plugins;

        static ModBusEditorPluginManager()
        {
            Instance = new ModBusEditorPluginManager();
        }

        private ModBusEditorPluginManager()
        {
            Initialize();
        }

        public static ModBusEditorPluginManager Instance { get; private set; }

        #region Methods

        private void Initialize()
        {
            try
            {
                // Created before anything can throw, so lookups still work on an empty dictionary
                // when the scan fails.
                _plugins = new Dictionary<Type, IModBusParamControl>();

                var files = GetAssemblyFiles(GetWorkdir()).ToArray();

                var dict = new Dictionary<string, Assembly>();
                foreach (var fi in files.Where(f => f.Name.Contains("ModBus")))
                {
                    try
                    {
                        // Files arrive newest first, so when several folders hold a file with the
                        // same name (compared case-insensitively), only the most recently written
                        // copy is loaded; files that fail to load are skipped silently.
                        if (dict.ContainsKey(fi.Name.ToLower()))
                            continue;
                        dict.Add(fi.Name.ToLower(), Assembly.LoadFrom(fi.FullName));
                    }
                    catch
                    {
                    }
                }

                // ToArray lists every type of every loaded assembly before any instance is made,
                // so an exception from GetTypes reaches the outer handler and no plugin gets
                // registered.
                foreach (var t in dict.Values.SelectMany(assm => assm.GetTypes(), (assm, type) => type).Where(t => !t.IsInterface && !t.IsAbstract && typeof(IModBusParamControl).IsAssignableFrom(t)).ToArray())
                {
                    try
                    {
                        // Needs a parameterless constructor; a type that fails to construct is
                        // logged and skipped, and the remaining types still load.
                        var m = (IModBusParamControl)Activator.CreateInstance(t);
                        _plugins[m.ParamType] = m;
                    }
                    catch (Exception e)
                    {
                        EventsLogger.Error(this, e, "{DBBB288E-8EA5-4BA7-977D-5B4E56712C46}");
                    }
                }
            }
            catch (Exception e)
            {
                EventsLogger.Error(this, e, "{6A8352B5-4177-4363-9BA5-BE117BC226C7}");
            }
        }

        private static string GetWorkdir()
        {
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }

        private static IEnumerable<FileInfo> GetAssemblyFiles(string path)
        {
            return Directory.EnumerateFiles(path, "*.*", SearchOption.AllDirectories).
                Where(f => (Path.GetExtension(f) ?? "").ToLower().EndsWith(".dll") ||
                           (Path.GetExtension(f) ?? "").ToLower().EndsWith(".exe")).Select(f => new FileInfo(f)).OrderByDescending(fi => fi.LastWriteTime);
        }

        #endregion Methods

        #region Properties

        public IModBusParamControl this[Type key]
        {
            get { return GetPlugin(key); }
        }

        private IModBusParamControl GetPlugin(Type key)
        {
            IModBusParamControl plg;
            _plugins.TryGetValue(key, out plg);
            // An exact match wins; otherwise the first entry whose key is a base class or
            // interface of the requested type is used, so a plugin for a base parameter class also
            // serves its subclasses. Returns null when nothing matches.
            return plg ?? _plugins.FirstOrDefault(k => k.Key.IsAssignableFrom(key)).Value;
        }

        public IEnumerable<IModBusParamControl> Plugins
        {
            get { return _plugins.Values; }
        }

        #endregion Properties
    }
}
