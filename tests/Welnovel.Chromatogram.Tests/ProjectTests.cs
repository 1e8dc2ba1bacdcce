using System;
using System.IO;
using System.Linq;
using System.Threading;
using Welnovel.Chromatogram.Project;
using Welnovel.Chromatogram.Project.Helpers;
using Xunit;

namespace Welnovel.Chromatogram.Tests
{
    public class ProjectTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "projects-" + Guid.NewGuid().ToString("N"));

        public ProjectTests()
        {
            Analytic3DataPath.TmpRoot = _root;
        }

        public void Dispose()
        {
            Analytic3DataPath.TmpRoot = null;
            Directory.Delete(_root, true);
        }

        private static bool WaitFor(Func<bool> condition)
        {
            for (var i = 0; i < 100 && !condition(); i++)
                Thread.Sleep(100);
            return condition();
        }

        [Fact]
        public void ProjectKeepsItsFoldersAndCachesItsFileLists()
        {
            var path = Path.Combine(_root, "Projects", "Oil");
            var run = "run1" + Project.Project.ChromatogramFileExtension;
            Directory.CreateDirectory(Path.Combine(path, ProjectManager.ChromatogramsDirectory));
            File.WriteAllText(Path.Combine(path, ProjectManager.ChromatogramsDirectory, run), "");

            using (var project = ProjectManager.CreateProject("Oil"))
            {
                Assert.True(project.IsTrueProject);
                Assert.Equal(path, project.Path);
                Assert.Equal(Path.Combine(path, ProjectManager.ChromatogramsDirectory), project.PathChromatograms);
                Assert.Equal(Path.Combine(path, ProjectManager.MethodsDirectory), project.PathMethods);
                Assert.Equal(new[] { run }, project.Chromatograms);
            }

            var cacheFile = Path.Combine(path, ProjectManager.ConfigDirectory, "Cache.xml");
            Assert.True(WaitFor(() => File.Exists(cacheFile) && File.ReadAllText(cacheFile).Contains("run1")));
            Assert.Contains("Oil", ProjectManager.GetAllProjects().Select(Path.GetFileName));
        }
    }
}
