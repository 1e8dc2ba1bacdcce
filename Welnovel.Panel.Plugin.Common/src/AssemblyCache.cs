/*
 * Holds process-wide state that every plugin manager shares: the assemblies already loaded, keyed
 * by lowercased file name, and the file names that scanning skips.
 */
using System.Collections.Concurrent;

namespace Welnovel.Panel.Plugin.Common
{
    public static class AssemblyCache
    {
        public static readonly ConcurrentDictionary<string, AssemblyBundle> Assemblies = new ConcurrentDictionary<string, AssemblyBundle>();

        /// <summary>
        /// Each scanned file name is compared with these ignoring case, so listed files are never
        /// loaded as plugin candidates.
        /// </summary>
        public static readonly string[] Excludes = new[] { 
                "ctNT66.dll",
                "drawstr.dll",
                "EPPlus.dll",
                "msvcr100.dll",
                "NECI.dll",
                "nistdl32.dll",
                "nistmsclp.dll",
                "Renci.SshNet.dll",
                "ri.dll",
                "zlib.net.dll",
                "System.Threading.Tasks.dll",
                "Welnovel.Common.CadrWrapper.dll",
            };
    }
}
