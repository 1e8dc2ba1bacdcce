/*
 * Represents a folder of NetCDF files as a project. On first initialization it adds one
 * chromatogram for each .cdf file in the folder. When ChromatogramPath is set, only the file with
 * that exact path is added. Deleting a chromatogram removes its file and logs any failure instead
 * of throwing.
 */
using Welnovel.Converter.CommonTypes;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;

namespace Welnovel.Converter.NetCDFPlugin
{
    public class NetCDFProject : ProjectBase
    {
        public NetCDFProject(string path)
            : base(path)
        {
        }

        public override int ProjectTypeId { get { return -1; } }
        public override string ProjectId { get; set; }

        protected override void FirstInit(object sender, ref bool isCancelled)
        {
            if (!Directory.Exists(Path))
                return;

            // On Windows, a three-letter extension pattern also matches longer extensions such as
            // ".cdfx".
            var files = Directory.GetFiles(Path, "*.cdf");
            // The match is exact and case-sensitive against the full paths GetFiles returns, so a
            // differently written path loads nothing.
            foreach (var file in files.Where(f => string.IsNullOrEmpty(ChromatogramPath) || f == ChromatogramPath))
            {
                var chr = new DataClasses.NetCDFChromatogram() {Path = file, ProjectPath = Path};
                chr.FromNativeWithDelay(file);
                Chromatograms.Add(chr);
            }
        }

        protected override void DeleteChromatogram(string path)
        {
            try
            {
                // A missing file is skipped without error; delete failures are logged under a
                // fixed id and not rethrown.
                if (File.Exists(path))
                    File.Delete(path);
            }
            catch (Exception e)
            {
                Logger.EventsLogger.Current.ErrorMessage(this, e, "{FBF38368-0CDF-4DEE-938F-5E384B2595FB}");
            }
        }

        protected override string GetProjectId()
        {
            return "NetCDF";
        }

        public override ChromatogramBase GetNewChromatogram()
        {
            return new DataClasses.NetCDFChromatogram();
        }

        public override ExternalMenu ExternalMenu { get { return null; } }

        public override IEnumerable<string> GetChannelsNames(string chrmatogram)
        {
            // A new empty list on every call, whatever chromatogram is named.
            return new List<string>();
        }
    }
}
