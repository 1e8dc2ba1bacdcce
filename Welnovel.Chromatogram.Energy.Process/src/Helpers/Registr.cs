using System;
using Microsoft.Win32;

namespace Welnovel.Chromatogram.Energy.Process.Helpers
{
    /// <summary>
    /// Values the diagnostics program (Energetic3) writes at setup under HKLM\SOFTWARE (Wow6432Node on a
    /// 64-bit system): its exe path ("Path") and its database file ("DataBase").
    /// </summary>
    public static class Registr
    {
        /// <summary>An empty string when the key or the value is missing.</summary>
        public static string GetRegistrValue(string regPath, string regValue)
        {
            using (var register = Registry.LocalMachine.OpenSubKey((Environment.Is64BitOperatingSystem ? @"SOFTWARE\Wow6432Node\" : @"SOFTWARE\") + regPath.TrimStart('\\')))
            {
                return register == null || register.GetValue(regValue) == null ? "" : register.GetValue(regValue).ToString();
            }
        }
    }
}
