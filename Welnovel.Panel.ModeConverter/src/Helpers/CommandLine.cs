/*
 * Parses the process arguments once, in the static constructor, into a map with lowercase keys,
 * and exposes the Project and Methods values as properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Welnovel.Panel.ModeConverter.Helpers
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
            // The executable path is skipped. "/name" is stored as a flag with value Exists, and
            // "name=value" stores the value with its quotes removed. A token with neither, or one
            // that starts with =, is ignored, and a repeated key keeps its last value.
            foreach (var i in Environment.GetCommandLineArgs().Skip(1))
            {
                if (i.IndexOf("/", StringComparison.Ordinal) == 0)
                {
                    Params[i.Substring(1).ToLower()] = "Exists";
                }
                else
                {
                    var pos = i.IndexOf("=", StringComparison.Ordinal);
                    if (pos > 0)
                        Params[i.Substring(0, pos).ToLower()] = i.Substring(pos + 1).Replace("\"", "");
                }
            }
        }

        private static string GetParam(string key)
        {
            string value;
            return Params.TryGetValue(key.ToLower(), out value) ? value : null;
        }

        private static string GetParam(MethodBase method)
        {
            // Strips the get_ prefix from the calling property getter, so Project looks up the key
            // project.
            return GetParam(method.Name.Substring(4));
        }

        public static string Project
        {
            get { return GetParam(MethodBase.GetCurrentMethod()); }
        }

        public static string Methods
        {
            get { return GetParam(MethodBase.GetCurrentMethod()); }
        }
    }
}
