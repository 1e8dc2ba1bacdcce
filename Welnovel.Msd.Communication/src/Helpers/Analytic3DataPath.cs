/*
 * Works out the root data directory and the fixed subfolders under it. Root returns TmpRoot when
 * it is set. Otherwise it returns a cached value, and on the first read it fills that cache from
 * the Data value under the HKLM key. Setting Root writes the choice to the registry and updates
 * the cache, or removes the registry value when the new value is blank. TmpRoot lives only in
 * memory and is never written to the registry.
 */
using Microsoft.Win32;
using System;
using System.IO;

namespace Welnovel.Msd.Communication.Helpers
{
    public static class Analytic3DataPath
    {
        private const string RegKey = @"Software\Welnovel\Analytic30";
        private const string RegVal = "Data";

        private static String _root;

        private static String GetRoot()
        {
            object regVal = null;
            using (var subKey = Registry.LocalMachine.OpenSubKey(RegKey))
            {
                if (subKey != null)
                {
                    regVal = subKey.GetValue(RegVal);
                }
            }

            // When the key or its value is absent, the root falls back to an "Analytic 3" folder
            // at the root of the drive that holds the Windows folder, so C:\Windows gives
            // C:\Analytic 3.
            return regVal?.ToString() ?? Path.Combine(
                    Path.GetPathRoot(Environment.GetFolderPath(Environment.SpecialFolder.Windows)),
                    "Analytic 3");
        }

        public static String TmpRoot { get; set; }

        public static String Root
        {
            // TmpRoot wins even over a Root that was set explicitly, so setting Root while TmpRoot
            // is non-null does not change what this getter returns.
            get { return TmpRoot ?? _root ?? (_root = GetRoot()); }
            set
            {
                if (string.IsNullOrWhiteSpace(value))
                {
                    using (var subKey = Registry.LocalMachine.OpenSubKey(RegKey, true))
                    {
                        subKey?.DeleteValue(RegVal, false);
                    }
                    // Clearing the cache makes the next read work out the root again, from the
                    // registry or from the default folder.
                    _root = null;
                }
                else
                {
                    // The path is stored in absolute form, so a relative value is resolved against
                    // the working directory current at the time it is set.
                    value = Path.GetFullPath(value);
                    using (var subKey = Registry.LocalMachine.CreateSubKey(RegKey))
                    {
                        subKey?.SetValue(RegVal, value);
                    }
                    _root = value;
                }
            }
        }

        public static String Projects
        {
            get { return Path.Combine(Root, "Projects"); }
        }

        public static String References
        {
            get { return Path.Combine(Root, "References"); }
        }

        public static String Reports
        {
            get { return Path.Combine(Root, "Reports"); }
        }

        public static String Templates
        {
            get { return Path.Combine(Root, "Templates"); }
        }

        public static String Instruments
        {
            get { return Path.Combine(Root, "Instruments"); }
        }
    }
}
