using System;
using Microsoft.Win32;

namespace Validation.Helpers
{
    /// <summary>Reads values of the local machine's registry; a missing key or value gives an empty string.</summary>
    public static class Registr
    {
        /// <summary>A value under HKLM\SOFTWARE (the 32-bit view on a 64-bit system).</summary>
        public static string GetRegistrSoftValue(string regPath, string regValue)
        {
            return GetRegistrValue(Environment.Is64BitOperatingSystem ? @"SOFTWARE\Wow6432Node\" + regPath : @"SOFTWARE\" + regPath, regValue);
        }

        /// <summary>A value under HKLM.</summary>
        public static string GetRegistrValue(string regPath, string regValue)
        {
            using (var key = Registry.LocalMachine.OpenSubKey(regPath))
            {
                var value = key == null ? null : key.GetValue(regValue);
                return value == null ? "" : value.ToString();
            }
        }
    }
}
