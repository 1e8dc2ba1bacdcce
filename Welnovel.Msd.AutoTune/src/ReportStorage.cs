/*
 * Finds report templates and report file paths for one MSD serial id. Templates are read from a
 * ReportTemplates folder next to the assembly, and the embedded defaults are written there when
 * the file is missing. Generated reports go under Analytic3DataPath.Reports/MSD/<serial>/<name>s.
 * Saved YAML reports are listed and loaded from the serial folder itself.
 */
namespace Welnovel.Msd.AutoTune
{
    using Welnovel.Msd.Communication.Helpers;
    using Welnovel.Msd.Communication;
    using System.IO;
    using System.Collections.Generic;
    using System;
    using System.Linq;

    public static class ReportStorage
    {
        public const string Test = "Test";
        public const string Tune = "Tune";
        public const string YamlFileExtension = ".yml";

        /// <summary>
        /// An existing file on disk wins over the built-in contents, so edited templates persist.
        /// Otherwise the built-in contents are written out and returned; any failure while writing
        /// is swallowed and the contents are still returned.
        /// </summary>
        private static string ReadTemplate(string name, string contents)
        {
            var directoryPath = Path.Combine(
                Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location),
                "ReportTemplates");
            var path = Path.Combine(directoryPath, name + ".xaml");
            if (File.Exists(path))
            {
                return File.ReadAllText(path);
            }
            try
            {
                if (!Directory.Exists(directoryPath))
                {
                    Directory.CreateDirectory(directoryPath);
                }
                File.WriteAllText(path, contents);
            }
            catch
            {
            }
            return contents;
        }

        public static string TestTemplateContents
        {
            get
            {
                return ReadTemplate(Test, Properties.Resources.TestReportTemplate);
            }
        }

        public static string TuneTemplateContents
        {
            get
            {
                return ReadTemplate(Tune, Properties.Resources.TuneReportTemplate);
            }
        }

        /// <summary>
        /// For serial X and name "Test" this gives Reports/MSD/X/Tests. A null, empty or whitespace
        /// name gives Reports/MSD/X.
        /// </summary>
        public static string GetReportsPath(string serialId, string name = "")
        {
            if (!string.IsNullOrWhiteSpace(name))
            {
                return Path.Combine(Analytic3DataPath.Reports, "MSD", serialId, name + "s");
            }
            return Path.Combine(Analytic3DataPath.Reports, "MSD", serialId);
        }

        /// <summary>
        /// When a file with the current timestamp already exists, the time moves forward one second
        /// until a free name is found. The directory is not created here.
        /// </summary>
        public static string GenerateReportPath(string serialId, string name)
        {
            var path = GetReportsPath(serialId, name);
            var now = DateTime.Now;
            while (true)
            {
                var fileName = string.Concat(
                    name, " ", serialId, " ", Timestamp.Create(now), ".xps");
                var reportPath = Path.Combine(path, fileName);
                if (!File.Exists(reportPath))
                {
                    return reportPath;
                }
                now = now.AddSeconds(1.0);
            }
        }

        /// <summary>
        /// Only .yml files directly in the serial folder are listed, not those in the Tests or
        /// Tunes subfolders. Names come back without extension and are ordered by the Timestamp
        /// comparer.
        /// </summary>
        public static IEnumerable<string> GetNames(string serialId)
        {
            if (!Directory.Exists(GetReportsPath(serialId)))
            {
                return Enumerable.Empty<string>();
            }
            return Directory.EnumerateFiles(GetReportsPath(serialId), "*" + YamlFileExtension)
                .Select(path => Path.GetFileNameWithoutExtension(path))
                .OrderBy(v => v, new Timestamp());
        }

        /// <summary>
        /// Expects a name as returned by GetNames, without extension. File.ReadAllText throws if
        /// the file does not exist.
        /// </summary>
        public static string Load(string serialId, string name)
        {
            return File.ReadAllText(Path.Combine(GetReportsPath(serialId), name + YamlFileExtension));
        }
    }
}
