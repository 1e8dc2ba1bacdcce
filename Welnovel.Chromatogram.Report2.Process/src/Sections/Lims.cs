/*
 * Copies the report files that have already been written into a folder configured for LIMS pickup.
 * Default defines the login, password and folder settings. SendToLims runs after the reports exist
 * and needs both the Lims section and the ReportEngine section, whose format list picks which
 * files to copy. A copy that fails is retried under Impersonation with the configured login.
 */
using Welnovel.ReportHelper;
using Welnovel.Chromatogram.Report2.Process;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.ViewModel.Classes;
using Welnovel.Chromatogram.Manager.Helpers;
using Welnovel.Chromatogram.Model;
using System;
using System.Linq;
using System.IO;
using System.Collections.Generic;
using System.Collections.ObjectModel;
 
namespace Welnovel.Chromatogram.Report2.Sections
{
    public class Lims
    {
        public const string Id = "Lims";
        /// <summary>
        /// This constant is public, unlike the login and folder names, and is also used as the key
        /// for reading the password from Extras in SendToLims.
        /// </summary>
        public const string LimsPassword = "LimsPassword";
        const string LimsLogin = "LimsLogin";
        const string LimsFolder = "LimsFolder";
        
        public static int Version { get; set; }

        // Default parameters
        public static SettingsSection Default()
        {
            Version = 1;

            var section = new SettingsSection
            {
                Version = Version,
                Id = Id,
                Name = Id,
                IsActive = false,
                Parameters = new ObservableCollection<Parameter>
                {
                    new Parameter { Name = LimsLogin, IsMovable = false, Value = "" },
                    new Parameter { Name = LimsPassword, IsMovable = false, IsLock = true, Value = "", Action = ActionId.AdvancedEditor },
                    new Parameter { Name = LimsFolder, IsMovable = false, Value = "", Action = ActionId.SelectDir },
                }
            };

            foreach (var p in section.Parameters)
                p.Id = p.Name;

            return section;
        }

        
        /// <summary>
        /// reportFile is the path of a report already written. Its directory and base name are used
        /// to find sibling files in the other formats.
        /// </summary>
        public static void SendToLims(Extras settings, IEnumerable<SettingsSection> settingsSections, string reportFile)
        {
            var sectionLims = settingsSections.FirstOrDefault(s => s.Id == Id);
            var sectionReportEngine = settingsSections.FirstOrDefault(s => s.Id == "ReportEngine");
            // Nothing is copied when either section is missing, when the Lims section is inactive,
            // or when the folder is empty or does not exist.
            if (sectionLims == null || sectionReportEngine == null)
                return;


            if (!sectionLims.IsActive)
                return;

            var limsFolder = Process.ReportHelper.GetValue<string>(sectionLims, LimsFolder, "");
            if (string.IsNullOrEmpty(limsFolder) || !Directory.Exists(limsFolder))
                return;

            var reportDir = Path.GetDirectoryName(reportFile);
            var reportFilenameWithoutExt = Path.GetFileNameWithoutExtension(reportFile);
            // The formats are separated by single spaces. For example, "PDF XLSX CSV" gives three
            // entries, and a double space gives an empty entry whose file name ends in a bare dot.
            var formats = Process.ReportHelper.GetValue<string>(sectionReportEngine, "ReportEngineFormats", "").Split(' ');
            var login = Process.ReportHelper.GetValue<string>(sectionLims, LimsLogin, "");
            var password = settings.GetExtraValue<string>(LimsPassword, "");

            foreach (var format in formats)
            {
                // The comparison is case-sensitive, so only the exact string "PDF" is skipped.
                if (format == "PDF")
                    continue;
                // The extension is the lower-cased format name. For a report named report.pdf and
                // the format XLSX, the file looked for is report.xlsx in the same directory, and a
                // format whose file is absent is skipped.
                var sourceFile = Path.Combine(reportDir, reportFilenameWithoutExt + "." + format.ToLower());
                if (!File.Exists(sourceFile))
                    continue;
             
                var destFile = Path.Combine(limsFolder, reportFilenameWithoutExt + "." + format.ToLower());

                try
                {
                	// An existing file of the same name in the LIMS folder is overwritten.
                	File.Copy(sourceFile, destFile, true);
                }
                catch(Exception ex)
                {
                    // The retry uses the same source and destination and runs only after the first
                    // copy has thrown.
                    try
                	{
                		// The server folder may be accessible for limited users so we set the permission to the server specified
                		using(var new_user = new Impersonation(login, password, null))
                		{
                			//Copy the files just like normal
                			File.Copy(sourceFile, destFile, true);
                		}
                	}
                	catch
                	{
                        // When the retry also fails, only the first failure's message is rethrown,
                        // as a plain Exception, which ends the loop for any formats left.
                        throw new Exception(ex.Message);
                	}
                }
            }
        }
    }
}
