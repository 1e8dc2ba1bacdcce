/*
 * Locates the Nistms installation folder once and caches it in Root. The Path value of the
 * registry App Paths entry is tried first. Failing that, each fixed drive is probed for the
 * candidate folders in the listed order, and the first existing folder with at least one
 * subdirectory wins. When both fail, Root caches an empty string, so later reads return it without
 * searching again.
 */
using System.IO;
using System.Linq;
using Microsoft.Win32;

namespace Welnovel.Analytic31.NIST.Classes
{
    public static class NISTPaths
    {
        /// <summary>
        /// Order matters because the first hit wins: on each drive, nist14 paths are tried before
        /// nist11, nist08 and nist05.
        /// </summary>
        static readonly string[] PathParts = new[]
	    {
            @"nist14\mssearch",
		    @"Program Files\nist14\mssearch",
            @"Program Files (x86)\nist14\mssearch",
            @"nist11\mssearch",
		    @"Program Files\nist11\mssearch",
            @"Program Files (x86)\nist11\mssearch",
            @"nist08\mssearch",
		    @"Program Files\nist08\mssearch",
            @"Program Files (x86)\nist08\mssearch",
		    @"nist05\mssearch",
		    @"Program Files\nist05\mssearch",
            @"Program Files (x86)\nist05\mssearch"
	    };

        public const string NistRegistryPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\Nistms.exe";
        static string _root;

        public static string Root
        {
            get { return _root ?? (_root = GetNistPathFromRegistry() ?? FindNistPathFromHDD() ?? string.Empty); }
        }

        static string GetNistPathFromRegistry()
        {
            string path = null;
            using (var key = Registry.LocalMachine.OpenSubKey(NistRegistryPath))
            {
                if (key != null)
                    path = key.GetValue("Path") as string;
            }
            return path;
        }

        static string FindNistPathFromHDD()
        {
            foreach (var drive in DriveInfo.GetDrives().Where(a => a.DriveType == DriveType.Fixed))
            {
                foreach (var pathPart in PathParts)
                {
                    var path = Path.Combine(drive.Name, pathPart);
                    // An empty folder is skipped, so a leftover directory does not hide a later
                    // candidate.
                    if (Directory.Exists(path) && Directory.EnumerateDirectories(path).Any())
                        return path;
                }
            }
            return null;
        }
    }
}
