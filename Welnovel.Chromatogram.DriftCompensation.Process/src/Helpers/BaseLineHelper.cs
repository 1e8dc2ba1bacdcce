using System.ComponentModel;
using System.IO;
using System.Linq;
using Welnovel.Chromatogram.Checkup.Process;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Project;

namespace Welnovel.Chromatogram.DriftCompensation.Process.Helpers
{
    /// <summary>
    /// 基线获取帮助器
    /// </summary>
    [Localizable(false)]
    static public class BaseLineHelper
    {
        /// <summary>
        /// Picks the newest Baseline run analysed strictly before this chromatogram, in the project
        /// that holds its FileName extra; returns null only when FileName is empty.
        /// </summary>
        static public string GetLatestBaseLine(this ChromatogramPackage package)
        {
            var value = (string)package.Chromatogram.Extras.Item(new Extra {Key = "FileName"}).Value;
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }

            var projectPath = ProjectManager.GetProjectPath(value);
            var project = ProjectManager.CreateProject(projectPath);
            // Runs whose properties read as null are skipped; ascending order plus LastOrDefault
            // yields the latest date.
            var result = (from chromatogram in project.EnumerableChromatograms
                          select new
                                     {
                                         chromatogram,
                                         prop = ChromatogramPackageSerializer.Properties(Path.Combine(project.PathChromatograms, chromatogram))
                                     } 
                          into parm
                          where parm.prop != null &&
                                parm.prop.Purpose == ChromatogramPurpose.Baseline &&
                                parm.prop.AnalyseDate < package.Chromatogram.AnalyseDate
                          orderby parm.prop.AnalyseDate
                          select parm.chromatogram).LastOrDefault();
            // With no earlier baseline run this still returns the chromatogram folder path itself,
            // not null, so callers must check that a file exists.
            return Path.Combine(project.PathChromatograms, result ?? string.Empty);
        }
    }
}
