/*
 * Resolves the base data folder and its four fixed subfolders. The folder comes from a value under
 * the local machine registry. If that value is missing, it falls back to an "Analytic 3" folder at
 * the root of the Windows system drive. The first lookup is cached in a static field, and TmpRoot
 * overrides both the cache and the registry whenever it is non-null. Assigning Root writes or
 * removes the registry value and keeps the cache in step.
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace Welnovel.Chromatogram.Project.Helpers
{
    public static class Analytic3DataPath
    {
        private const string RegKey = @"Software\Welnovel\Analytic30";
        private const string RegVal = "Data";
        static string _root;
        private static string GetRoot()
        {
            object root = null;
            using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey(RegKey))
            {
                if (regKey != null)
                    root = regKey.GetValue(RegVal);
            }
            // Example of the fallback: with Windows installed in C:\Windows, the root becomes
            // C:\Analytic 3.
            return root == null
                ? Path.Combine(Path.GetPathRoot(Environment.GetFolderPath(Environment.SpecialFolder.Windows)), "Analytic 3")
                : root.ToString();
        }
        /// <summary>
        /// Exists to ease the testing
        /// </summary>
        public static string TmpRoot { get; set; }
        public static string Root
        {
            get { return TmpRoot ?? _root ?? (_root = GetRoot()); }
            set
            {
                // A null or whitespace value deletes the registry value, with no error if it is
                // absent, and clears the cache so the next read falls back to the default.
                if (string.IsNullOrWhiteSpace(value))
                {
                    using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey(RegKey, true))
                    {
                        if (regKey != null)
                            regKey.DeleteValue(RegVal, false);
                    }
                    _root = null;
                }
                else
                {
                    // Relative input is made absolute against the current directory before it is
                    // stored, so later reads from any directory resolve the same folder.
                    value = Path.GetFullPath(value);
                    using (RegistryKey regKey = Registry.LocalMachine.CreateSubKey(RegKey))
                    {
                        if (regKey != null)
                            regKey.SetValue(RegVal, value);
                    }
                    _root = value;
                }
            }
        }
        public static string Projects { get { return Path.Combine(Root, "Projects"); } }
        public static string References { get { return Path.Combine(Root, "References"); } }
        public static string Reports { get { return Path.Combine(Root, "Reports"); } }
        public static string Templates { get { return Path.Combine(Root, "Templates"); } }
    }
}
