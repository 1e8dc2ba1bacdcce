using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Welnovel.Panel.SimplePM3.Helpers
{
    /// <summary>
    /// Представляет операции обработки описателей параметров
    /// </summary>
    internal static class ParamInfoVersionsHelper
    {
        /// <summary>
        /// Определить номер версии в версии модуля
        /// </summary>
        /// <param name="version">Версия модуля</param>
        /// <returns>Номер версии для сравнения</returns>
        public static int GetVersionNumber(string version)
        {
            if (string.IsNullOrEmpty(version))
                return 0;
            // The dots are unescaped and match any character. The last match in the string wins,
            // so a path's file-name version beats one earlier in the directory.
            var regEx = new Regex(@"([0-9]{2}.[0-9]{2}.[0-9]{2}.[0-9]{3})");
            MatchCollection matches = regEx.Matches(version);
            if (matches.Count == 0)
                return 0;
            return Convert.ToInt32(matches[matches.Count - 1].Value.Replace(".", string.Empty));
        }

        /// <summary>
        /// Получить все связанные описатели параметров
        /// </summary>
        /// <param name="originalParamInfoFileName">Файл стандартного описателя параметров</param>
        /// <returns>Связанные описатели параметров</returns>
        public static IEnumerable<string> GetParamInfos(string originalParamInfoFileName)
        {
            // Candidates are the XML files in the same folder whose names contain the original
            // file's base name, excluding the original itself.
            string path = Path.GetDirectoryName(originalParamInfoFileName);
            string filter = Path.GetFileNameWithoutExtension(originalParamInfoFileName);
            return Directory.Exists(path) ?
                    Directory
                    .EnumerateFiles(path, string.Format("*{0}*.xml", filter))
                    .Where(f => !string.Equals(f, originalParamInfoFileName))
                    .ToArray() : new string[0];
        }

        /// <summary>
        /// Определить описатель параметров для заданной версии
        /// </summary>
        /// <param name="version">Версия модуля</param>
        /// <param name="originalParamInfoFileName">Файл стандартного описателя параметров</param>
        /// <returns>Файл описателя параметров</returns>
        public static string GetVersionParamInfoFileName(string version, string originalParamInfoFileName)
        {
            int versionNumber = GetVersionNumber(version);
            // A version without a recognisable number always falls back to the standard
            // descriptor.
            if (versionNumber == 0)
                return originalParamInfoFileName;
            var paramInfos = GetParamInfos(originalParamInfoFileName)
                .Select(f => new { Number = GetVersionNumber(f), File = f })
                .Where(o => o.Number > 0)
                .OrderBy(o => o.Number)
                .ToArray();
            if (paramInfos.Length == 0)
                return originalParamInfoFileName;
            // A device older than every versioned file takes the oldest versioned file.
            if (versionNumber < paramInfos[0].Number)
                return paramInfos[0].File;
            for (int i = 0; i < paramInfos.Length; i++)
            {
                // Picks the newest file whose number does not exceed the version. For example,
                // files 10203004 and 10300000 with version 10250000 give the first.
                if (versionNumber < paramInfos[i].Number && i != 0)
                    return paramInfos[i - 1].File;
            }
            // A version at or above the newest versioned file gets the standard descriptor, not
            // the newest versioned file.
            return originalParamInfoFileName;
        }
    }
}
