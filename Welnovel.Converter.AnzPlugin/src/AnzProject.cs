/*
 * Folder-based project whose chromatograms are the .anz files directly in its folder. FirstInit
 * wraps each file in an AnzChromatogram, loads it through FromNativeWithDelay and adds it to
 * Chromatograms. When ChromatogramPath is set, only that file is loaded and it is marked as
 * selected. Deleting a chromatogram deletes its file, and creating new chromatograms is not
 * supported.
 */
namespace Welnovel.Converter.AnzPlugin
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using CommonTypes;
    using CommonTypes.Utils;
    using DataClasses;
    using Logger;

    class AnzProject : FolderProjectBase
    {
        public AnzProject(string path) : base(path) { }

        public override int ProjectTypeId
        {
            get { return -1; }
        }

        public override string ProjectId { get; set; }

        protected override void FirstInit(object sender, ref bool isCancelled)
        {
            try
            {
                // The identity Select turns the string[] into IEnumerable<string>, so the Where
                // result below can be assigned back to the same variable.
                var chromatogramFilePaths = Directory.GetFiles(Path, AnzConsts.Extension)
                                    .Select(chrom => chrom);

                // The comparison is an exact, case-sensitive string match, so ChromatogramPath
                // must have the same form as the paths GetFiles returns, which is the folder path
                // combined with the file name.
                if (!string.IsNullOrEmpty(ChromatogramPath))
                    chromatogramFilePaths = chromatogramFilePaths.Where(chm => chm == ChromatogramPath);

                foreach (var chrom in chromatogramFilePaths)
                {
                    // ProjectPath tells each chromatogram which project folder it belongs to.
                    var chromatogram = new AnzChromatogram { ProjectPath = Path };
                    chromatogram.FromNativeWithDelay(chrom, null);
                    chromatogram.Path = chrom;
                    Chromatograms.Add(chromatogram);
                }
                // Relies on the filter having left the chosen file as the first and only entry.
                if (!string.IsNullOrEmpty(ChromatogramPath))
                    Chromatograms[0].IsSelected = true;
            }
            catch (Exception ex)
            {
                // Any failure stops the loop; chromatograms added before the failure stay in the
                // list, and the error is logged instead of rethrown.
                EventsLogger.Current.ErrorMessage(this, ex, "{D16EE0CA-2248-41DC-AAAA-30B26E0C8C2B}");
            }
        }

        /// <summary>
        /// A path that no longer exists is ignored, and no exception is raised.
        /// </summary>
        protected override void DeleteChromatogram(string path)
        {
            if (File.Exists(path))
                File.Delete(path);
        }

        protected override string GetProjectId()
        {
            return AnzConsts.Id;
        }

        public override ChromatogramBase GetNewChromatogram()
        {
            return new AnzChromatogram();
        }

        public override string CreateChromatogram(string chromatogramName, bool isMethod)
        {
            throw new NotSupportedException();
        }

        public override ExternalMenu ExternalMenu { get { return null; } }

        public override IEnumerable<string> GetChannelsNames(string chrmatogram)
        {
            return new List<string>();
        }

        public override bool IsRegisteredExtension(string ext)
        {
            // Compares ordinally against ".anz", so ".ANZ" is rejected here, even though
            // GetFolderProject accepts it.
            return string.Equals(ext, AnzConsts.Extension.Replace("*", ""));
        }

        public override ChromatogramBase CreateNewChromatogram(string path)
        {
            var chromatogram = new AnzChromatogram { Path = path };
            // The path serves as both source and parent result.
            chromatogram.FromNativeWithDelay(path, path);
            return chromatogram;
        }
    }
}
