/*
 * Builds folders under the machine-wide application data folder, keyed by the entry assembly name:
 * Welnovel\Logs\<name> for logs, and Welnovel\<name> plus any extra parts for application data.
 * GetApplicationFolder instead returns the folder holding the entry assembly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Welnovel.Panel.Common.Helpers
{
    public static class PathHelper
    {
        /// <summary>
        /// Both values are read once, when the class is first used.
        /// </summary>
        private static string _appData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        private static string _assembly = Assembly.GetEntryAssembly().GetName().Name;
        private const string WelnovelFolderName = "Welnovel";
        private const string LogsFolderName = "Logs";

        public static string GetAppLogFolder()
        {
            return Path.Combine(_appData, WelnovelFolderName, LogsFolderName, _assembly);
        }

        public static string GetAppFolder(params string[] folders)
        {
            var local = new List<string>{_appData, WelnovelFolderName, _assembly};
            local.AddRange(folders);
            return Path.Combine(local.ToArray());
        }

        public static string GetApplicationFolder()
        {
            return Path.GetDirectoryName(Assembly.GetEntryAssembly()?.Location ?? "");
        }
    }
}
