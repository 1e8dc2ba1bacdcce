/*
 * Represents a folder of .anx files as a project whose chromatograms are discovered on first
 * initialisation and loaded with delay. Each chromatogram is an AnxChromatogram bound to the
 * folder path, and deleting one removes its file from disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Welnovel.Converter.AnxPlugin.DataClasses;
using Welnovel.Converter.CommonTypes;
using Welnovel.Converter.Logger;

namespace Welnovel.Converter.AnxPlugin
{
    internal class AnxProject : FolderProjectBase
    {
        public AnxProject(string path)
            : base(path)
        {
        }

        public override int ProjectTypeId
        {
            get { return -1; }
        }

        public override string ProjectId { get; set; }

        /// <summary>
        /// Scans only the top level of the folder. When ChromatogramPath is set, only the file
        /// whose full path string equals it is kept, and that chromatogram becomes selected. Any
        /// exception is logged, and the chromatograms added before it remain in the list.
        /// </summary>
        protected override void FirstInit(object sender, ref bool isCancelled)
        {
            try
            {
                IEnumerable<string> chromatograms = Directory.GetFiles(Path, AnxConsts.Extension).Select(chrom => chrom);
                if (!string.IsNullOrEmpty(ChromatogramPath))
                {
                    chromatograms = chromatograms.Where(chm => chm == ChromatogramPath);
                }
                foreach (var chrom in chromatograms)
                {
                    var chromatogram = new AnxChromatogram {ProjectPath = Path};
                    chromatogram.FromNativeWithDelay(chrom, null);
                    chromatogram.Path = chrom;
                    Chromatograms.Add(chromatogram);
                }

                if (!string.IsNullOrEmpty(ChromatogramPath) && Chromatograms.Count > 0)
                {
                    Chromatograms[0].IsSelected = true;
                }
            }
            catch (Exception ex)
            {
                EventsLogger.Current.ErrorMessage(this, ex, "{5BDF699E-8397-4CA9-B757-7800C8706253}");
            }
        }

        protected override void DeleteChromatogram(string path)
        {
            // A missing file is silently ignored.
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        protected override string GetProjectId()
        {
            return AnxConsts.Id;
        }

        public override ChromatogramBase GetNewChromatogram()
        {
            return new AnxChromatogram();
        }

        public override ExternalMenu ExternalMenu
        {
            get { return null; }
        }

        /// <summary>
        /// No channel names are listed for this format; any argument yields an empty list.
        /// </summary>
        public override IEnumerable<string> GetChannelsNames(string chrmatogram)
        {
            return new List<string>();
        }

        /// <summary>
        /// Compares case-sensitively with ".anx", so ".ANX" is rejected.
        /// </summary>
        public override bool IsRegisteredExtension(string ext)
        {
            return string.Equals(ext, AnxConsts.Extension.Replace("*",""));
        }

        /// <summary>
        /// The path is passed both as the source and as the parent result of the delayed load.
        /// </summary>
        public override ChromatogramBase CreateNewChromatogram(string path)
        {
            var newChromatogram = new AnxChromatogram {Path = path};
            newChromatogram.FromNativeWithDelay(path, path);
            return newChromatogram;
        }
    }
}
