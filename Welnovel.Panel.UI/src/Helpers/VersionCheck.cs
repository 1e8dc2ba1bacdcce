/*
 * Offers an upgrade when a shared folder holds a newer panel installer. CheckNewVersion takes the
 * highest version parsed from the Panel-2*.exe file names, compares it with the running program's
 * version and, if it is newer, asks the user; on consent Update starts that file and closes the
 * application. It returns true only when the prompt was raised, and false when the folder is
 * absent, nothing is newer, or any step throws.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Welnovel.Panel.Analysing.Helpers;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives.Helpers;

namespace Welnovel.Panel.UI.Helpers
{
    internal static class VersionCheck
    {
        private const string NetworkFolder = @"\\builds.example\V1\g08123\Тестовые версии ПО";
        private const string PanelSignature = "Panel-2";
        private const string VersionPattern = @"^Panel-(2)\.(0)\.([0-9]{4})\.([0-9]{3,4})";

        public static bool CheckNewVersion()
        {
            try
            {
                if (!Directory.Exists(NetworkFolder)) return false;

                var currentVersion = Assembly.GetEntryAssembly().GetName().Version;
                var path = string.Empty;
                var newestVersion = currentVersion;

                foreach (var file in Directory.EnumerateFiles(NetworkFolder, PanelSignature + "*.exe", SearchOption.TopDirectoryOnly))
                {
                    var fileVersion = GetFileVersion(file);
                    // Strict comparison: a file equal to the running version is not offered, and
                    // among several newer files the highest wins.
                    if (fileVersion > newestVersion)
                    {
                        newestVersion = fileVersion;
                        path = file;
                    }
                }

                if (string.IsNullOrEmpty(path)) return false;

                MessageHelper.Confirm("Текущая версия панели {0}.\r\n Обновить до {1}?", Ph.P(currentVersion, newestVersion),
                    () => Update(path), () => { }, null, 0);
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        private static Version GetFileVersion(string path)
        {
            try
            {
                // E.g. "Panel-2.0.1234.567-setup" matches and yields version 2.0.1234.567; names
                // that do not match give 0.0, which is never newer.
                var match = Regex.Match(Path.GetFileNameWithoutExtension(path) ?? "", VersionPattern);
                if (!match.Success || match.Groups.Count < 5)
                {
                    return new Version();
                }

                // Group 0 is the whole match, so it is skipped and the four captured parts are
                // joined with dots.
                return new Version(string.Join(".", match.Groups.OfType<Group>().Skip(1).Select(g => g.Value)));
            }
            catch (Exception)
            {
            }

            return new Version();
        }

        private static void Update(string path)
        {
            try
            {
                Process.Start(path);
            }
            catch
            {
            }

            // The application closes even if the start failed.
            AppHelper.App.Close();
        }
    }
}
