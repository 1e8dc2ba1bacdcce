/*
 * Parses the process's command-line arguments once, on first use, into a lowercase-keyed
 * dictionary and exposes them as static properties whose keys come from their own getter names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Welnovel.Panel.LogConverter.Helpers
{
    /// <summary>
    /// Обработка ключей в командной строке
    /// </summary>
    public static class CommandLine
    {
        private static readonly Dictionary<string, string> Params;
        static CommandLine()
        {
            Params = new Dictionary<string, string>();
            FillParams();
        }

        private static void FillParams()
        {
            // Arguments starting with "/" become flags with the value "Exists"; "key=value"
            // arguments keep the value with every double quote removed; anything else, including a
            // leading "=", is ignored. Later duplicates overwrite earlier ones.
            foreach (var prm in Environment.GetCommandLineArgs().Skip(1))
            {
                if (prm.IndexOf("/", StringComparison.Ordinal) == 0)
                    Params[prm.Substring(1).ToLower()] = "Exists";
                else
                {
                    var index = prm.IndexOf("=", StringComparison.Ordinal);
                    if (index > 0)
                        Params[prm.Substring(0, index).ToLower()] = prm.Substring(index + 1).Replace("\"", "");
                }
            }
        }

        private static string GetParam(string key)
        {
            string value;
            return !Params.TryGetValue(key.ToLower(), out value) ? null : value;
        }
        /// <summary>
        /// Drops the first four characters of the getter name, so get_Path looks up "path"; an
        /// argument such as "path=C:\data" or "/log" supplies it.
        /// </summary>
        private static string GetParam(MethodBase method)
        {
            return GetParam(method.Name.Substring(4));
        }
        /// <summary>
        /// Путь к файлу или папке содержащей файлы
        /// </summary>
        public static string Path { get { return (GetParam(MethodInfo.GetCurrentMethod())); } }
        /// <summary>
        /// Идентификатор модуля
        /// </summary>
        public static string PluginId { get { return (GetParam(MethodInfo.GetCurrentMethod())); } }
        /// <summary>
        /// Логгировать ли работу конвертора
        /// </summary>
        public static bool Log { get { return GetParam(MethodInfo.GetCurrentMethod()) != null; } }
        public static bool MultilineOut { get { return GetParam(MethodInfo.GetCurrentMethod()) != null; } }
    }
}
