/*
 * Turns a chromatogram's provider string into a file name by removing a leading "file:" prefix,
 * matched without regard to case, so "FILE:run1.chr" becomes "run1.chr"; null, empty or unprefixed
 * values come back unchanged.
 */
using System;

namespace Welnovel.Chromatogram.Checkup.Process.Helpers
{
    public static class ChromatogramFileNameHelper
    {
        private const string FilePrefix = "file:";

        public static string GetChromatogramFileName(this Model.Chromatogram chromatogram)
        {
            return UnPrefix(chromatogram.Provider);
        }


        public static string UnPrefix(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            if (!value.StartsWith(FilePrefix, StringComparison.InvariantCultureIgnoreCase))
            {
                return value;
            }
            return value.Substring(FilePrefix.Length);
        }
    }
}
