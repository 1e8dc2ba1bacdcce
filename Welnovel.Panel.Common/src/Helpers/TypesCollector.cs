/*
 * Finds every concrete class assignable to T in the Welnovel assemblies under this assembly's
 * directory, subfolders included. The assemblies are discovered and loaded once, on the first
 * call, and cached for every later call. Any exception during the type scan is logged and turns
 * the whole result into an empty array.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Welnovel.Converter.Logger;

namespace Welnovel.Panel.Common.Helpers
{
    public static class TypesCollector
    {
        private static Dictionary<string, Assembly> _assemblies;

        public static Type[] GetTypes<T>()
        {
            try
            {
                // Files added after the first call are never seen.
                if (_assemblies == null)
                {
                    _assemblies = GetAssemblies();
                }

                // Получает классы указанного типа наследники
                return _assemblies.Values.SelectMany(assm => assm.GetTypes(), (assm, type) => type)
                    .Where(t => !t.IsInterface && !t.IsAbstract && typeof(T).IsAssignableFrom(t)).ToArray();
            }
            catch (Exception ex)
            {
                EventsLogger.Error("TypeCollector", ex, "{5e74fba1-2227-42a4-9ad5-e94dd765903e}");
                return new Type[0];
            }
        }

        private static Dictionary<string, Assembly> GetAssemblies()
        {
            var files = GetAssemblyFiles(GetWorkdir()).ToArray();

            Dictionary<string, Assembly> assemblies = new Dictionary<string, Assembly>();
            foreach (FileInfo file in files)
            {
                try
                {
                    if (!File.Exists(file.FullName))
                        continue;
                    // Only files whose name contains "Welnovel" are considered.
                    if (file.Name.IndexOf("Welnovel", StringComparison.InvariantCultureIgnoreCase) < 0)
                        continue;
                    // Names are compared case-insensitively. Files arrive newest first, so when
                    // the same file name exists in several folders, the most recently written copy
                    // is kept.
                    if (assemblies.Any(a => a.Key.ToLower() == file.Name.ToLower()))
                        continue;
                    // Calling GetTypes here forces type loading. An assembly whose types fail to
                    // load throws into the empty catch and is left out.
                    Assembly.LoadFrom(file.FullName).GetTypes().FirstOrDefault();
                    assemblies.Add(file.Name.ToLower(), Assembly.LoadFrom(file.FullName));
                }
                catch (Exception)
                {
                }
            }
            return assemblies;
        }

        private static string GetWorkdir()
        {
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }


        private static IEnumerable<FileInfo> GetAssemblyFiles(string path)
        {
            // Extension matching is case-insensitive, so .DLL and .Exe files are included.
            return Directory.EnumerateFiles(
                path,
                "*.*",
                SearchOption.AllDirectories)
                .Where(f => (Path.GetExtension(f) ?? "").ToLower().EndsWith(".dll")
                            || (Path.GetExtension(f) ?? "").ToLower().EndsWith(".exe"))
                .Select(f => new FileInfo(f)).OrderByDescending(fi => fi.LastWriteTime);
        }

    }
}
