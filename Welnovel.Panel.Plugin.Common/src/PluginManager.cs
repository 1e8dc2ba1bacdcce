/*
 * Finds plugin types of T in assemblies under a subfolder, creates one instance of each at
 * construction and serves lookups by identifier. The constructor runs the whole scan: matching
 * files go into the shared static cache, and every cached assembly, including those loaded by
 * other managers, is searched for concrete types assignable to T. Each of these is created and
 * indexed by its Id. The indexer marshals lookups to the synchronization context captured at
 * construction. It then returns the cached instance, optionally matched by a '*' mask, or creates
 * a fresh one.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace Welnovel.Panel.Plugin.Common
{
    public abstract class PluginManager<T> where T : IPluginMetadata
    {
        /// <summary>
        /// Maps Id to the instance created while scanning; a later type with the same Id replaces
        /// the earlier one.
        /// </summary>
        private Dictionary<string, T> _plugins;
        /// <summary>
        /// Maps Id to its type, used to create new instances when IsSingleInstancePlugin is false.
        /// </summary>
        private Dictionary<string, Type> _types;
        private readonly SynchronizationContext _syncContext;

        protected PluginManager()
        {
            IsSingleInstancePlugin = true;
            // With no current context, a base SynchronizationContext is used, whose Send runs the
            // callback inline on the caller's thread.
            _syncContext = SynchronizationContext.Current ?? new SynchronizationContext();
            // Runs from the base constructor, so the abstract and virtual overrides execute before
            // the derived constructor body and must not rely on state it sets.
            Initialize();
        }

        protected abstract string SubFolder { get; }

        protected abstract bool FileFilter(string fileName);

        protected abstract void OnError(Exception e, string message);
        protected abstract void OnDebug(string message);

        private bool _maskSearch = true;
        public bool MaskSearch { get { return _maskSearch; } protected set { _maskSearch = value; } }

        private void Initialize()
        {
            OnDebug("Init+");
            try
            {
                // Created before scanning, so lookups still find empty dictionaries if the outer
                // catch reports a failure.
                _plugins = new Dictionary<string, T>();
                _types = new Dictionary<string, Type>();

                if (UseOnlyAssebly == null)
                {
                    foreach (var fi in GetAssemblyFiles(Path.Combine(GetWorkdir(), SubFolder)).ToArray())
                    {
                        if (File.Exists(fi.FullName))
                        {
                            try
                            {
                                // The key is the lowercased file name alone, so of two same-named
                                // files in different subfolders only the newest by write time
                                // loads; files cached by an earlier manager are skipped.
                                if(AssemblyCache.Assemblies.ContainsKey(fi.Name.ToLower()))
                                    continue;

                                // Missing files and non-managed images such as native DLLs are
                                // skipped silently; other load failures are reported.
                                var assembly = Assembly.LoadFrom(fi.FullName);
                                AssemblyCache.Assemblies.TryAdd(fi.Name.ToLower(), new AssemblyBundle(assembly));
                            }
                            catch (FileNotFoundException)
                            { }
                            catch (BadImageFormatException)
                            { }
                            catch (Exception ex)
                            {
                                OnError(ex, "{3093b3f1-7a04-4b12-adc3-c38e17a3dc68}");

                            }
                        }
                    }
                }
                else
                {
                    // A fresh random key is used on every construction, so the supplied assembly
                    // is never deduplicated against earlier entries.
                    AssemblyCache.Assemblies.TryAdd(System.Guid.NewGuid().ToString("N"), new AssemblyBundle(UseOnlyAssebly));
                }
                

                var types = new List<Type>();

                foreach (var assemblyData in AssemblyCache.Assemblies.Values)
                {
                    try
                    {
                        foreach (var type in assemblyData.Types )
                        {

                            try
                            {
                                if (type.IsInterface)
                                    continue;

                                if (type.IsAbstract)
                                    continue;

                                if (!typeof(T).IsAssignableFrom(type))
                                    continue;

                                types.Add(type);
                            }
                            catch (Exception ex)
                            {
                                OnError(ex, "{B9E07C90-1AC1-4D0D-920D-31C9977BA1D5}");
                            }
                            
                        }
                    }
                    catch (ReflectionTypeLoadException)
                    {
                        try
                        {
                            OnDebug(string.Format("Ошибка загрузки сборки >> \"{0}\"", assemblyData.Assembly.GetName().Name));
                        }
                        catch { }                        
                    }
                    catch (Exception ex)
                    {
                        OnError(ex, "{25D50810-99AE-4663-AB98-B6A430F2E3CA}");
                    }
                        
                    
                }

                foreach (var type in types)
                {
                    try
                    {
                        // Needs a public parameterless constructor; a type that fails to construct
                        // is reported and skipped.
                        var instance = (T)Activator.CreateInstance(type);

                        _plugins[instance.Id] = instance;
                        _types[instance.Id] = type;
                    }
                    catch (Exception ex)
                    {
                        OnError(ex, "{912EF465-F564-41DC-9576-8F41B34CEDD1}");
                    }
                }
            }
            catch (Exception ex)
            {
                OnError(ex, "{A91D7A0B-C39D-43A3-B005-B5E498C3E46B}");
            }
            finally
            {
                OnDebug("Init-");
            }
        }

        private bool LocalFileFilter(string file)
        {
            string fn = Path.GetFileName(file);

            // Excluded names match ignoring case, but the Analytic check below is case-sensitive,
            // so "analytic.dll" passes it.
            if (AssemblyCache.Excludes.Any(e => e.ToLower() == fn.ToLower()))
                return false;

            if (fn.IndexOf("Analytic", System.StringComparison.Ordinal) > -1)
                return false;

            return true;
        }

        private static string GetWorkdir()
        {
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }

        /// <summary>
        /// Searches recursively and keeps .dll and .exe files that pass both filters, newest first;
        /// a missing folder throws into Initialize's outer catch, leaving no plugins.
        /// </summary>
        private IEnumerable<FileInfo> GetAssemblyFiles(string path)
        {
            return (from f in Directory.EnumerateFiles(path, "*.*", SearchOption.AllDirectories)
                    where (Path.GetExtension(f) ?? "").ToLower().EndsWith(".dll") || (Path.GetExtension(f) ?? "").ToLower().EndsWith(".exe")
                    where FileFilter(Path.GetFileName(f)) && LocalFileFilter(f)
                    let file = new FileInfo(f)
                    select file).OrderByDescending(fi=>fi.LastWriteTime);

        }

        public T this[string key]
        {
            get
            {
                var result = default(T);

                // On a thread whose current context differs, the lookup runs synchronously through
                // Send on the captured context.
                if (_syncContext != null && !_syncContext.Equals(SynchronizationContext.Current))
                {
                    _syncContext.Send((state) =>
                    {
                        result = GetPlugin(key);
                    }, null);

                    return result;
                }

                result = GetPlugin(key);

                return result;
            }
        }

        private T GetPlugin(string key)
        {
            var result = default(T);

            if (string.IsNullOrEmpty(key))
            {
                return result;
            }

            if (IsSingleInstancePlugin)
            {
                _plugins.TryGetValue(key, out result);

                // An exact Id hit still wins; only when it misses is the first mask match, in
                // dictionary order, returned.
                if (!_maskSearch)
                    return result;

                var searchedResult = _plugins.Where(p => CheckMask(key, p.Key)).Select(p => p.Value).FirstOrDefault();

                if (result != null)
                    return result;

                return searchedResult;
            }

            Type type;
            if (_types.TryGetValue(key, out type))
            {
                // Each call creates a new object here; masks are not consulted.
                result = (T)Activator.CreateInstance(type);
            }
            return result;
        }

        public IEnumerable<T> Plugins
        {
            // Sorts by Name for IPluginInfo plugins, otherwise by Id, and returns a snapshot
            // array.
            get { return _plugins.Values.OrderBy(metadata => { var info = metadata as IPluginInfo; return info == null ? metadata.Id : info.Name; }).ToArray(); }
        }

        /// <summary>
        /// Read on every lookup, so changing it later switches modes, but all instances are still
        /// created at construction.
        /// </summary>
        public bool IsSingleInstancePlugin { get; set; }

        /// <summary>
        /// Splits pluginId at its first '*' and requires id to start with the part before it and
        /// end with the part after it, so "report*pdf" matches "report-sales.pdf". With no '*', the
        /// end part is empty, so "abc" matches "abcdef".
        /// </summary>
        private static bool CheckMask(string id, string pluginId)
        {
            if (id == pluginId)
                return true;

            if (id == null || pluginId == null)
                return false;

            var start = new string(pluginId.TakeWhile(c => c != MaskSymbol).ToArray());
            var end = new string(pluginId.SkipWhile(c => c != MaskSymbol).Skip(1).ToArray());

            var result = id.StartsWith(start) && id.EndsWith(end);

            return result;
        }

        const char MaskSymbol = '*';

        /// <summary>
        /// Returning an assembly skips the folder scan and adds that assembly to the shared cache
        /// instead.
        /// </summary>
        protected virtual Assembly UseOnlyAssebly => null;
    }
}
