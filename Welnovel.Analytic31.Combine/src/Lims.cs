/*
 * Hands a finished report over to LIMS. SendToLims first runs an optional external command, with
 * the <XML> and <JSON> placeholders replaced by the quoted report path. It then copies every
 * configured report format except PDF into the LIMS folder. When a plain copy fails, it retries
 * under impersonation. The settings are looked up by id in calcs, while the impersonation password
 * comes from settings.PasswordLims.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.IO;

using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Chromatogram.Manager.Helpers;
using Welnovel.ReportHelper;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public class Lims
    {
        public const string Id = "Lims";
        public const string LimsPassword = "LimsPassword";
        public const string LimsExternalApp = "LimsExternalApp";
        private const string LimsLogin = "LimsLogin";
        private const string LimsFolder = "LimsFolder";
        /// <summary>
        /// Placeholders inside the external command that are replaced with the report file path.
        /// </summary>
        private const string ArgXml = "<XML>";
        private const string ArgJson = "<JSON>";

        private static string _calcName;

        /// <summary>
        /// The defaults are inactive, with an empty login, password, folder and command.
        /// </summary>
        public static CalculationSettings DefaultSettings()
        {
            var s = new CalculationSettings()
            {
                Id = Lims.Id, Name = Lims.Id, Version = 1, IsActive = false, IsEnabled = true,
                Parameters = new ObservableCollection<Parameter>()
                {
                    new Parameter(){Name = LimsLogin, Value = ""},
                    new Parameter(){Name = LimsPassword, IsLock = true, Value = "", Action = ActionId.ShowPassword},
                    new Parameter(){Name = LimsFolder, Value = "", Action = ActionId.Browse},
                    new Parameter(){Name = LimsExternalApp, IsLock = true, Value = "" , Action = ActionId.ShowPassword},
                }
            };

            return s;
        }
       
        public static void SendToLims(CombineSettings settings, IEnumerable<CalculationSettings> calcs, string reportFile)
        {
            // Only an entry that is present and inactive stops the export; when calcs has no Lims
            // entry, the method carries on.
            var me = calcs.FirstOrDefault(s => s.Id == Lims.Id);
            if (me != null && !me.IsActive)
            {
                return;
            }
            
            var cmd = CombineBase.GetValue<string>(calcs, Lims.Id, Lims.LimsExternalApp, "");
            if (!string.IsNullOrEmpty(cmd))
            {
                // Example: with reportFile "out/rep", the command "app <XML>" becomes app
                // "out/rep.xml"; reportFile is expected to have no extension.
                if (cmd.Contains(ArgXml))
                {
                    cmd = cmd.Replace(ArgXml, "\"" + reportFile + ".xml\"");
                }
                if (cmd.Contains(ArgJson))
                {
                    cmd = cmd.Replace(ArgJson, "\"" + reportFile + ".json\"");
                }
                ReportSectionProcessor.RunExternalApp(cmd);
            }
            var folder = CombineBase.GetValue<string>(calcs, Lims.Id, Lims.LimsFolder, "");
            // With no folder, or a folder that does not exist, only the command step takes effect.
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
            {
                return;
            }
            var from = Path.GetDirectoryName(reportFile);
            var file = Path.GetFileName(reportFile);
            // ReportFormats is split on spaces, for example "PDF XML JSON" copies rep.xml and
            // rep.json; each extension is lowercased for the file name.
            var rf = CombineBase.GetValue<string>(calcs, "ReportEngine", "ReportFormats", "").Split(' ');
            var login = CombineBase.GetValue<string>(calcs, Lims.Id, LimsLogin, "");
            var password = settings.PasswordLims;
            foreach (var ext in rf)
            {
                // The match is case-sensitive, so only the exact "PDF" is skipped.
                if (ext == "PDF")
                {
                    continue;
                }
                var fromName = Path.Combine(from, file + '.' + ext.ToLower());
                if (!File.Exists(fromName))
                {
                    continue;
                }
                var toName = Path.Combine(folder, file + '.' + ext.ToLower());
                try
                {
                    // Overwrites any existing file with the same name in the target folder.
                    File.Copy(fromName, toName, true);
                }
                catch (Exception ex)
                {
                    // Retries the same copy with the LIMS login and password. If the retry also
                    // fails, the exception thrown carries the first failure's message and stops
                    // the loop, so the remaining formats are not copied.
                    try
                    {
                        using (new Impersonation(login, password))
                        {
                            File.Copy(fromName, toName, true);
                        }
                    }
                    catch
                    {
                        throw new Exception(ex.Message);
                    }
                }
            }
        }
    }
}
