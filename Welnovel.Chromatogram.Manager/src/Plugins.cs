/*
 * Finds plugins by scanning the application base directory and all its subdirectories for
 * assemblies that match a file pattern. In each assembly it creates one instance of every type
 * that implements the requested plugin interface, and it records each load or construction failure
 * as a text error instead of stopping the scan. The scan is deferred until the collection, its
 * Errors or its indexer is first used. A lookup by Id can fall back to a default Id. PluginFactory
 * holds one such collection for process plugins and one for edit plugins, along with a custom
 * process list that can be set once.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using Welnovel.Chromatogram.Model;
using Environment = System.Environment;
using Path = System.IO.Path;

namespace Welnovel.Chromatogram.Manager
{
    public class Plugins<T> : IEnumerable<T> where T : class, IPluginMetadata
    {
        private static Tuple<ReadOnlyCollection<T>, ReadOnlyCollection<string>> GetPlugins(string searchPattern)
        {
            var loaded = new List<T>();
            var errors = new List<string>();
            var type = typeof (T);
            var filter = searchPattern;

            //import all dlls in base directory
            var files = Directory.EnumerateFiles(AppDomain.CurrentDomain.BaseDirectory, filter, SearchOption.AllDirectories);
            foreach (var file in files)
            {
                try
                {
                    var assembly = Assembly.LoadFile(file);
                    foreach (var _type in assembly.GetTypes())
                    {
                        try
                        {
                            // GetInterface returns null when the type does not implement the
                            // interface, and the type is then skipped. Comparing the result with
                            // typeof(T) also rejects an interface that has the same full name but
                            // comes from another loaded assembly.
                            if (_type.GetInterface(type.FullName) != type) //(not IPlugin)
                                continue;


                            // When a second type with the same full name turns up, for example
                            // from a copy of the DLL in a subdirectory, the exception goes to the
                            // inner catch. The first instance is kept and the duplicate is logged
                            // as an error.
                            if (loaded.Select(item => item.GetType().FullName).Contains(_type.FullName))
                                throw new InvalidCastException("Plugin with the same name is already loaded");

                            // This needs a public parameterless constructor. Types that cannot be
                            // constructed, such as abstract ones, throw, and the throw is recorded
                            // as a per-type error.
                            var value = Activator.CreateInstance(_type) as T;
                            if (value == null) //more or less no means (IPlugin == null)
                                continue;

                            loaded.Add(value);
                        }
                        catch (Exception e)
                        {
                            errors.Add("Assembly: " + Path.GetFileNameWithoutExtension(file) + "   Plugin: " + _type.FullName + Environment.NewLine + e);
                        }
                    }
                }
                catch (Exception e)
                {
                    // Catches failures for the whole assembly, such as a file that is not a
                    // loadable assembly or a GetTypes failure. The rest of the files are still
                    // scanned.
                    errors.Add("Assembly: " + Path.GetFileNameWithoutExtension(file) + Environment.NewLine + e);
                }
            }
            return Tuple.Create(loaded.AsReadOnly(), errors.AsReadOnly());
        }

        /// <summary>
        /// Not readonly, because ReInitPlugins swaps in a new Lazy. Lazy built from a factory is
        /// thread-safe by default, so the scan runs at most once per Lazy.
        /// </summary>
        private Lazy<Tuple<ReadOnlyCollection<T>, ReadOnlyCollection<string>>> _plugins;
        private readonly string _defaultId;

        public IEnumerable<string> Errors
        {
            get { return _plugins.Value.Item2; }
        }

        internal Plugins(string searchPattern, string defaultId = null)
        {
            _plugins = new Lazy<Tuple<ReadOnlyCollection<T>, ReadOnlyCollection<string>>>(() => GetPlugins(searchPattern));
            _defaultId = defaultId;
        }

        /// <summary>
        /// Replaces the contents with the given lists without any directory scan. The next access
        /// returns exactly these collections.
        /// </summary>
        public void ReInitPlugins(ReadOnlyCollection<T> processes, ReadOnlyCollection<string> errors )
        {
            _plugins = new Lazy<Tuple<ReadOnlyCollection<T>, ReadOnlyCollection<string>>>(() => Tuple.Create(processes, errors));
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _plugins.Value.Item1.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private T GetItem(string id)
        {
            return this.Where(plugin => plugin.Id == id).FirstOrDefault();
        }

        /// <summary>
        /// Returns the first plugin whose Id matches. If none matches, it returns the plugin with
        /// the default Id, and if that is also missing it returns null. For example, Edits["X"]
        /// with no "X" loaded returns the plugin with DefaultId. Processes has no default Id, so a
        /// miss returns null unless some plugin has a null Id.
        /// </summary>
        public T this[string id]
        {
            get
            {
                var result = GetItem(id);
                if (result == null)
                    result = GetItem(_defaultId);
                return result;
            }
        }

        public T this[IPluginMetadata metadata]
        {
            get { return this[metadata.Id]; }
        }
    }

    static public class PluginFactory
    {
        public const string DefaultId = "Rennodex.Chromatogram.Default.Process.UI";

        /// <summary>
        /// The collections are built when the type is initialised, but no assembly is loaded until
        /// they are first used.
        /// </summary>
        static readonly Plugins<IProcessPlugin> ProcessPlugins = new Plugins<IProcessPlugin>("*.Process.dll");
        static readonly Plugins<IEditPlugin> EditPlugins = new Plugins<IEditPlugin>("*.UI.dll", DefaultId);

        public static Plugins<IProcessPlugin> Processes
        {
            get { return ProcessPlugins; }
        }

        static private IEnumerable<IProcessPlugin> _customProcesses;
        public static IEnumerable<IProcessPlugin> CustomProcesses
        {
            get { return _customProcesses; }
            // Once a non-null list has been set, every later assignment throws. Assigning null
            // while the list is still unset leaves it open to be set.
            set
            {
                // exclude double setting
                if (_customProcesses != null)
                    throw new Exception("Нельзя присваивать список пользовательских процессов дважды");

                _customProcesses = value;
            }
        }


        public static Plugins<IEditPlugin> Edits
        {
            get { return EditPlugins; }
        }
    }
}
