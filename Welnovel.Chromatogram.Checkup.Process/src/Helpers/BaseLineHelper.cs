/*
 * Finds the newest baseline chromatogram in the folder of a package's source file, which it takes
 * from the package's FileName extra; without that name it returns null.
 */
using System.ComponentModel;
using System.IO;
using System.Linq;
using Welnovel.Chromatogram.Checkup.Process.Properties;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Project;

namespace Welnovel.Chromatogram.Checkup.Process.Helpers
{
    [Localizable(false)]
    public static class BaseLineHelper
    {
        public static string GetLatestBaseLine(this Model.ChromatogramPackage package)
        {
            var fileName = (string) package.Chromatogram.Extras.Item(new Model.Extra
                                                                          {
                                                                              Key = "FileName"
                                                                          }).Value;
            if (string.IsNullOrEmpty(fileName))
            {
                return null;
            }

            var directory = Path.GetDirectoryName(fileName);
            var project = ProjectManager.CreateProject(directory);

            // Entries whose properties can't be read are skipped; sorting by AnalyseDate and
            // taking the last entry yields the latest baseline.
            var latest =
                project.EnumerableChromatograms.Select(
                    chromatogram => new { chromatogram, prop = ChromatogramPackageSerializer.Properties(Path.Combine(project.Path, chromatogram))}).Where(
                        b => b.prop != null && b.prop.Purpose == Model.ChromatogramPurpose.Baseline).OrderBy(b => b.prop.AnalyseDate).Select(b => b.chromatogram).LastOrDefault();

            // When no baseline exists, combining with an empty string returns the project path
            // itself, not null.
            return Path.Combine(project.Path, latest ?? string.Empty); 
        }
    }
}
