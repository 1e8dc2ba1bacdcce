/*
 * Parses the process arguments once, in the static constructor, into a lookup with lower-cased
 * keys, which the three properties read by their own names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Welnovel.Panel.Updater
{
    internal static class CommandLine
    {
        private static readonly Dictionary<string, string> Params;

        static CommandLine()
        {
            Params = new Dictionary<string, string>();
            FillParams();
        }

        private static void FillParams()
        {
            foreach (var s in Environment.GetCommandLineArgs().Skip(1))
            {
                // A leading slash marks a flag: "/Install" stores key "install" with a non-null
                // marker. Otherwise only "key=value" with a non-empty key is kept, with its quotes
                // stripped, and a repeated key keeps its last value.
                if (s.IndexOf("/", StringComparison.Ordinal) == 0)
                    Params[s.Substring(1).ToLower()] = "Exists";
                else
                {
                    var index = s.IndexOf("=", StringComparison.Ordinal);
                    if (index > 0)
                        Params[s.Substring(0, index).ToLower()] = s.Substring(index + 1).Replace("\"", "");
                }
            }
        }

        private static string? GetParam(string key)
        {
            return Params.TryGetValue(key.ToLower(), out var result) ? result : null;
        }

        private static string? GetParam(MethodBase method)
        {
            // Drops the four-character "get_" prefix of a property getter's name, so
            // DistributivePath looks up "distributivepath".
            return GetParam(method.Name.Substring(4));
        }

        public static string? DistributivePath => GetParam(MethodBase.GetCurrentMethod());
        public static string? TargetPath => GetParam(MethodBase.GetCurrentMethod());
        public static bool Install => GetParam(MethodBase.GetCurrentMethod()) != null;
    }
}
