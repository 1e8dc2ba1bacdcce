using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Xunit;

namespace Welnovel.Programs.Tests
{
    /// <summary>
    /// Runs the built bin/Welnovel.Archiver.exe under Mono on a project of a temporary Analytic data
    /// root (Mono keeps the registry in files: Software\Welnovel\Analytic30 Data is written into a
    /// registry folder of its own). The archiver calls bin/utils\7za.exe, laid by Welnovel.Archiver's build.
    /// </summary>
    public class ArchiverTests
    {
        [Fact]
        public void ArchiverZipsTheProjectFilesAndItsSettingsIntoTheBackupFolder()
        {
            var root = Path.Combine(Path.GetTempPath(), "archiver-" + Guid.NewGuid().ToString("N"));
            var project = Path.Combine(root, "data", "Projects", "Oil");
            Directory.CreateDirectory(Path.Combine(project, ".chromatograms"));
            Directory.CreateDirectory(Path.Combine(project, ".config"));
            var run = Path.Combine(project, ".chromatograms", "run1.txt");
            File.WriteAllText(run, "run");
            File.WriteAllText(Path.Combine(project, ".config", "settings.xml"), "<settings/>");

            var backup = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Welnovel\Backup");
            var before = Directory.Exists(backup) ? Directory.GetFiles(backup) : new string[0];
            try
            {
                int exitCode;
                Archive(root, run, out exitCode);

                var archive = Directory.GetFiles(backup).Except(before).Single();
                try
                {
                    using (var zip = ZipFile.OpenRead(archive))
                    {
                        var names = zip.Entries.Select(e => e.FullName.Replace('\\', '/')).ToArray();
                        Assert.Contains("Oil/.chromatograms/run1.txt", names);
                        Assert.Contains("Oil/.config/settings.xml", names);
                    }
                }
                finally
                {
                    File.Delete(archive);
                }
                // The staging folder is gone once the archive is made.
                Assert.False(Directory.Exists(Path.Combine(root, "tmp", "TempProjects")));
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void ArchiverMakesNoBackupWhenAChromatogramCannotBeRead()
        {
            var root = Path.Combine(Path.GetTempPath(), "archiver-" + Guid.NewGuid().ToString("N"));
            var chromatograms = Path.Combine(root, "data", "Projects", "Oil", ".chromatograms");
            Directory.CreateDirectory(chromatograms);
            var run = Path.Combine(chromatograms, "run1.chrx");
            File.WriteAllText(run, "not a chromatogram package");
            try
            {
                int exitCode;
                var output = Archive(root, run, out exitCode);

                // The copy failed, so the run ends with an error and zips nothing.
                Assert.Equal(1, exitCode);
                Assert.Contains("Error copying files", output);
                Assert.False(Directory.Exists(Path.Combine(root, "tmp", "TempProjects")));
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

        /// <summary>
        /// Runs the archiver on one file of a project under root/data, the Analytic data root its
        /// registry value names, with root/tmp as its temporary folder; returns what it printed.
        /// </summary>
        private static string Archive(string root, string run, out int exitCode)
        {
            Directory.CreateDirectory(Path.Combine(root, "tmp"));
            var key = Path.Combine(root, "registry", "LocalMachine", "software", "welnovel", "analytic30");
            Directory.CreateDirectory(key);
            File.WriteAllText(Path.Combine(key, "values.xml"),
                "<values>\n<value name=\"Data\"\ntype=\"string\">" + Path.Combine(root, "data") + "</value>\n</values>\n");

            var dir = new DirectoryInfo(Path.GetDirectoryName(typeof(ArchiverTests).Assembly.Location));
            while (!File.Exists(Path.Combine(dir.FullName, "Directory.Build.props")))
                dir = dir.Parent;
            var start = new ProcessStartInfo("mono", "Welnovel.Archiver.exe \"" + run + "\"")
            {
                WorkingDirectory = Path.Combine(dir.FullName, "bin"),
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            start.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(root, "registry");
            start.EnvironmentVariables["TMPDIR"] = Path.Combine(root, "tmp");
            using (var process = Process.Start(start))
            {
                var output = process.StandardOutput.ReadToEnd();
                Assert.True(process.WaitForExit(60000), output);
                exitCode = process.ExitCode;
                return output;
            }
        }
    }
}
