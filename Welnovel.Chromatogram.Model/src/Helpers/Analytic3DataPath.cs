/*
 * Resolves the data folder and its fixed subfolders. Root is looked up in this order: TmpRoot when
 * set, then the cached value, then the Data value under the LocalMachine key, then an "Analytic 3"
 * folder at the root of the drive that holds Windows. Setting Root writes or deletes the registry
 * value and refreshes the cache, but leaves TmpRoot as it is.
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace Welnovel.Chromatogram.Model.Helpers
{
    public static class Analytic3DataPath
    {
        #region Work with registry
        private const string RegKey = @"Software\Welnovel\Analytic30";
        private const string RegVal = @"Data";

        public static string TmpRoot { get; set; }

        private static string _root;
        private static string GetRoot()
        {
            object value = null;
            using (var regKey = Registry.LocalMachine.OpenSubKey(RegKey))
                if (regKey != null)
                    value = regKey.GetValue(RegVal);

            // When no value is stored and Windows is at C:\Windows, GetPathRoot gives C:\ and the
            // result is C:\Analytic 3.
            return value == null
                ? Path.Combine(Path.GetPathRoot(Environment.GetFolderPath(Environment.SpecialFolder.Windows)), "Analytic 3")
                : value.ToString();
        }

        public static string Root
        {
            get { return TmpRoot ?? (_root ?? (_root = GetRoot())); }
            set
            {
                if (string.IsNullOrWhiteSpace(value))
                {
                    using (var regKey = Registry.LocalMachine.OpenSubKey(RegKey, true))
                        if (regKey != null)
                            regKey.DeleteValue(RegVal, false);
                    // Clearing the cache makes the next read of Root go back to the registry or to
                    // the drive-root fallback.
                    _root = null;
                }
                else
                {
                    // Relative input is resolved against the current directory, so the stored and
                    // cached path is always absolute.
                    value = Path.GetFullPath(value);

                    using (var regKey = Registry.LocalMachine.CreateSubKey(RegKey))
                        if (regKey != null)
                            regKey.SetValue(RegVal, value);
                    _root = value;
                }
            }
        }
        #endregion

        #region Extended properties
        /// <summary>
        /// These paths are combined on every read, so they follow any later change to Root or
        /// TmpRoot.
        /// </summary>
        public static string Projects { get { return Path.Combine(Root, "Projects"); } }
        public static string References { get { return Path.Combine(Root, "References"); } }
        public static string Reports { get { return Path.Combine(Root, "Reports"); } }
        public static string Templates { get { return Path.Combine(Root, "Templates"); } }
        #endregion
    }
}
