/*
 * Reports which of two known analytic programs are installed by reading each one's Path value
 * under the local-machine registry key for that program; Session takes the first result as its
 * default analytic.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;

namespace Welnovel.Panel.Session.Helpers
{
    public static class AnalyticsManager
    {
        public static Analytic[] Analytics
        {
            get
            {
                var analytics = new List<Analytic>();
                analytics.Add(new Analytic("Analytic31", GetAnlPath("Analytic31")));
                analytics.Add(new Analytic("Analytic31Console", GetAnlPath("Analytic31Console")));

                // A program whose key is missing or whose Path value is not a non-empty string
                // drops out, so the array may be empty; Analytic31 comes before Analytic31Console.
                return analytics.Where(s => !string.IsNullOrEmpty(s.Path)).ToArray();
            }
        }

        static string GetAnlPath(string subkey)
        {
            using (var key = Registry.LocalMachine)
            {
                using (var anlKey = key.OpenSubKey(string.Format(@"Software\Welnovel\{0}", subkey)))
                {
                    return anlKey == null ? null : anlKey.GetValue("Path") as string;
                }
            }
        }
    }
}
