/*
 * Pulls the last four-part build number out of a version string and returns it as an integer, with
 * 0 for empty input or no match.
 */
using System;
using System.Text.RegularExpressions;

namespace Welnovel.Panel.SimplePM3.UI
{
    internal static class VersionHelper
    {
        public static Int32 GetVersion(string version)
        {
            if (String.IsNullOrEmpty(version))
            {
                return 0;
            }
            
            // The unescaped dot matches any character between the digit groups.
            var regEx = new Regex(@"([0-9]{2}.[0-9]{2}.[0-9]{2}.[0-9]{3})");
            var matches = regEx.Matches(version);
            if (matches.Count == 0)
            {
                return 0;
            }

            return Convert.ToInt32(matches[matches.Count - 1].Value.Replace(".",String.Empty));
        }
    }
}
