using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Chromatogram.Project;
using Analytic3DataPath = Welnovel.Chromatogram.Project.Helpers.Analytic3DataPath;
using Xunit;

namespace Welnovel.Chromatogram.Tests
{
    public class ProjectTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "projects-" + Guid.NewGuid().ToString("N"));

        public ProjectTests()
        {
            // Project paths resolve under this temporary root for the life of the test.
            Analytic3DataPath.TmpRoot = _root;
        }

        public void Dispose()
        {
            // Reset before deleting, so no later code resolves paths into the removed folder.
            Analytic3DataPath.TmpRoot = null;
            Directory.Delete(_root, true);
        }

        [Fact]
        public void ProjectOpensItsFileListsFromACacheNewerThanItsFolders()
        {
            var path = Path.Combine(_root, "Projects", "Oil");
            var chromatograms = Path.Combine(path, ProjectManager.ChromatogramsDirectory);
            Directory.CreateDirectory(chromatograms);
            Directory.CreateDirectory(Path.Combine(path, ProjectManager.MethodsDirectory));
            // Both runs exist on disk, but the cache lists only run1. Seeing only run1 proves the
            // list came from the cache.
            File.WriteAllText(Path.Combine(chromatograms, "run1.chrx"), "");
            File.WriteAllText(Path.Combine(chromatograms, "run2.chrx"), "");
            var cacheFile = Path.Combine(path, ProjectManager.ConfigDirectory, "Cache.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(cacheFile));
            var cache = new CacheList
            {
                Type = CacheListType.ChromatogramsAndMsd,
                Chromatograms = new ObservableCollection<string> { "run1.chrx" },
                Methods = new ObservableCollection<string>(),
                MSDFiles = new ObservableCollection<string>()
            };

            Serializer.SerializeToXml(cache, cacheFile);
            // Dating the cache a minute ahead makes it newer than the folders, so it is taken as
            // valid.
            File.SetLastWriteTimeUtc(cacheFile, DateTime.UtcNow.AddMinutes(1));

            using (var project = ProjectManager.CreateProject("Oil"))
            {
                Assert.True(project.IsTrueProject);
                Assert.Equal(chromatograms, project.PathChromatograms);
                Assert.Equal(new[] { "run1.chrx" }, project.Chromatograms);
            }
        }

        [Fact]
        public void ProjectWithoutValidCacheScansItsFoldersAndWritesTheCache()
        {
            var path = Path.Combine(_root, "Projects", "Gas");
            var chromatograms = Path.Combine(path, ProjectManager.ChromatogramsDirectory);
            Directory.CreateDirectory(chromatograms);
            File.WriteAllText(Path.Combine(chromatograms, "run1.chrx"), "");
            var cacheFile = Path.Combine(path, ProjectManager.ConfigDirectory, "Cache.xml");

            using (var project = ProjectManager.CreateProject("Gas"))
            {
                Assert.Equal(new[] { "run1.chrx" }, project.Chromatograms);
                // The cache is written while the project is open, so this polls for up to 50 × 100
                // ms = 5 s.
                for (var i = 0; i < 50 && !ReadShared(cacheFile).Contains("run1.chrx"); i++)
                    Thread.Sleep(100);
            }

            var cache = Serializer.DeserializeFromXml<CacheList>(cacheFile);
            Assert.Equal(CacheListType.ChromatogramsAndMsd, cache.Type);
            Assert.Equal(new[] { "run1.chrx" }, cache.Chromatograms);
        }

        /// <summary>
        /// Opening a project whose runs still lie in its root (an old layout) moves each chromatogram
        /// into the chromatogram folder with its 3D channel file beside it, and leaves other files.
        /// </summary>
        [Fact]
        public void OpeningAnOldProjectMovesItsChromatogramsWithTheirSideFilesAndLeavesOtherFiles()
        {
            var path = Path.Combine(_root, "Projects", "Old");
            Directory.CreateDirectory(path);
            // The .mchx file shares the run's name and must move with it. notes.txt must stay in
            // the root.
            foreach (var name in new[] { "run1.chrx", "run1.mchx", "notes.txt" })
                File.WriteAllText(Path.Combine(path, name), "");

            using (var project = ProjectManager.CreateProject("Old"))
            {
                Assert.True(File.Exists(Path.Combine(project.PathChromatograms, "run1.chrx")));
                Assert.True(File.Exists(Path.Combine(project.PathChromatograms, "run1.mchx")));
                Assert.True(File.Exists(Path.Combine(path, "notes.txt")));
            }
        }

        /// <summary>
        /// Returns empty while the file is missing, so the poll keeps waiting. FileShare.ReadWrite
        /// lets it read while the project may still be writing.
        /// </summary>
        private static string ReadShared(string fileName)
        {
            if (!File.Exists(fileName))
                return string.Empty;
            using (var reader = new StreamReader(new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                return reader.ReadToEnd();
        }
    }
}
