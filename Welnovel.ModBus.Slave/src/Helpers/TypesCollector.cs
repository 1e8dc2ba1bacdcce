/*
 * Finds concrete subclasses of a base type by loading assemblies from the folder of the executing
 * assembly and all its subfolders. Candidate files are ordered newest first, limited to names
 * containing "ModBus", and loaded once per file name. When the same file sits in several folders,
 * the most recently written copy is used, and files that fail to load are skipped silently.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Welnovel.ModBus.Slave.Helpers
{
    public static class TypesCollector
    {
        /// <summary>
        /// Получение типов, потомков базового класса
        /// </summary>
        /// <typeparam name="T">Базовый класс</typeparam>
        public static Type[] GetTypes<T>()
        {
            var files = GetAssemblyFiles(GetWorkdir())
                .ToArray();
            var assemblies = new Dictionary<string, Assembly>();
            foreach (var file in files.Where(f => f.Name.Contains("ModBus")))
            {
                try
                {
                    var key = file.Name.ToLower();
                    // The key is the file name in lower case, so duplicates are caught regardless
                    // of case. Because of the newest-first order, the first copy seen is kept.
                    if (assemblies.ContainsKey(key)) continue;
                    assemblies.Add(key, Assembly.LoadFrom(file.FullName));
                }
                catch
                {
                }
            }
            // Keeps only classes that can be instantiated: interfaces and abstract types are
            // dropped, and T itself is included when it is concrete.
            return assemblies.Values
                .SelectMany(assm => assm.GetTypes(), (assm, type) => type)
                .Where(t => !t.IsInterface && !t.IsAbstract && typeof (T).IsAssignableFrom(t))
                .ToArray();
        }

        /// <summary>
        /// Получение рабочей папки
        /// </summary>
        private static string GetWorkdir()
        {
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }

        /// <summary>
        /// Получение всех файлов-сборок из папки
        /// </summary>
        private static IEnumerable<FileInfo> GetAssemblyFiles(string path)
        {
            // The extension is lowered before comparing, so ".DLL" and ".Exe" also match.
            var files = Directory.EnumerateFiles(path, "*.*", SearchOption.AllDirectories)
                .Where(f => (Path.GetExtension(f) ?? "")
                    .ToLower().EndsWith(".dll") ||
                            (Path.GetExtension(f) ?? "")
                                .ToLower().EndsWith(".exe"))
                .Select(f => new FileInfo(f));
            // Newest first, so that the deduplication in GetTypes prefers the latest build of a
            // file.
            return files.OrderByDescending(fi => fi.LastWriteTime);
        }
    }
}
