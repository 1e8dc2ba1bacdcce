/*
 * Resolves the root folder for application data and four subfolders under it. Reads of Root try
 * the TmpRoot override first, then the cached value, then the machine-wide registry value, and
 * finally fall back to an "Analytic 3" folder at the root of the Windows drive; whatever GetRoot
 * returns is cached. Setting Root writes or deletes the registry value and updates the cache, but
 * a non-null TmpRoot still wins on every read.
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace Welnovel.Reference.Helpers
{
    public static class Analytic3DataPath
    {
        #region Default data path in registry
        
        private const string RegKey = @"Software\Welnovel\Analytic30";
        private const string RegVal = "Data";

        #endregion

        #region Private member variables

        private static string _root;

        #endregion

        #region Private function

        private static string GetRoot()
        {
            object root = null;
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(RegKey))
            {
                if (key != null )
                {
                    root = key.GetValue(RegVal);
                }
            }

            // With no key or no value the default sits on the Windows drive, e.g. Windows at
            // C:\Windows gives C:\Analytic 3.
            return root == null ? Path.Combine(Path.GetPathRoot(Environment.GetFolderPath(Environment.SpecialFolder.Windows)), "Analytic 3")
                               : root.ToString();
        }

        #endregion

        #region Public property

        public static string TmpRoot { get; set; }

        public static string Root
        {
            // TmpRoot is never cached, so setting it back to null makes reads return the stored
            // root again.
            get { return TmpRoot ?? _root ?? (_root = GetRoot()); }
            set
            {
                // Blank input deletes the registry value, with no error if it is absent because
                // throwOnMissing is false, and clears the cache so the next read goes back to the
                // registry or the default.
                if (string.IsNullOrWhiteSpace(value))
                {
                    using (RegistryKey key = Registry.LocalMachine.OpenSubKey(RegKey, true))
                    {
                        if (key != null)
                        {
                            key.DeleteValue(RegVal, false);
                        }
                    }
                    _root = null;
                }
                else
                {
                    // A relative path is resolved against the current working directory before it
                    // is stored, so the registry always holds a full path.
                    value = Path.GetFullPath(value);
                    using (RegistryKey key = Registry.LocalMachine.CreateSubKey(RegKey))
                    {
                        if (key != null)
                        {
                            key.SetValue(RegVal, value);
                        }
                    }
                    _root = value;
                }
            }
        }

        public static string Projects
        {
            get { return Path.Combine(Root, "Projects"); }
        }

        public static string References
        {
            get { return Path.Combine(Root, "References"); }
        }

        public static string Reports
        {
            get { return Path.Combine(Root, "Reports"); }
        }

        public static string Templates
        {
            get { return Path.Combine(Root, "Templates"); }
        }

        #endregion
    }
}
