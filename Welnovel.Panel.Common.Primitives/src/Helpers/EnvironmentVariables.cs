/*
 * Exposes process environment variables as static properties whose names are the variable names,
 * resolved through the accessor method's own name by reflection.
 */
using System;
using System.Reflection;

namespace Welnovel.Panel.Common.Primitives.Helpers
{
    public static class EnvironmentVariables
    {
        private static string GetParam(string key)
        {
            return Environment.GetEnvironmentVariable(key);
        }

        private static void SetParam(string key, string value)
        {
            Environment.SetEnvironmentVariable(key, value);
        }

        private static string GetParam(MethodBase method)
        {
            // "get_" and "set_" both have four characters, so both accessors of PANEL_SESSION_ID
            // address the variable PANEL_SESSION_ID.
            return GetParam(method.Name.Substring(4));
        }

        private static void SetParam(MethodBase method, string value)
        {
            SetParam(method.Name.Substring(4), value);
        }
        public static bool SCHEDULER_FREE
        {
            // True whenever the variable is defined, whatever its value.
            get { return GetParam(MethodInfo.GetCurrentMethod()) != null; }
        }

        public static string PANEL_SESSION_ID
        {
            get { return GetParam(MethodInfo.GetCurrentMethod()); }
            // Changes only the current process's environment. Assigning null removes the variable.
            set { SetParam(MethodInfo.GetCurrentMethod(), value); }
        }
    }
}
