/*
 * Packages a project's chromatogram files into a zip backup named by the current time. Main checks
 * the first argument with ProjectManager, then takes the project folder as two directory levels
 * above that file. FileList adds sibling files to the list, and CopyFiles stages them, their
 * parents and the project's config files in a temp tree. CreateArchive then runs a bundled 7za.exe
 * on that tree, ShowFile opens Explorer on the result, and the temp tree is deleted. _project and
 * _projectName are set in Main and must be set before CopyFiles uses them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Project;

namespace Welnovel.Archiver

{
    class Program
    {
        /// <summary>
        /// Staging root; 7-Zip runs with this as its working directory, and DeleteTempDir removes
        /// it recursively.
        /// </summary>
        static readonly string PathTemp = Path.Combine(Path.GetTempPath(), "TempProjects");
        static readonly string ArchiveDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Welnovel\Backup");

        static string _project;
        static string _projectName;

        static void Main(string[] args)
        {
                if (args.Length < 1)
                    return;
                if (!ProjectManager.IsTrueProject(args[0]))
                    return;

                var methodsDir = Path.GetDirectoryName(args[0]);
                if (methodsDir == null) 
                    return;
                // For example, "D:\Proj\Sub\a.chrx" gives methodsDir "D:\Proj\Sub" and _project
                // "D:\Proj".
                _project = Path.GetDirectoryName(methodsDir);
                _projectName = ProjectManager.GetProjectName(args[0]);
                
                // Local time to the second, giving names of the form "yyyy-MM-dd HH-mm-ss.zip".
                var archiveFilename = Path.Combine(ArchiveDir, string.Format("{0:yyyy-MM-dd HH-mm-ss}.zip", DateTime.Now));

                // The order matters: the archive is built only after copying finishes, because
                // CopyFiles exits the process on any uncaught failure.
                CopyFiles(FileList(args));
                CreateArchive(archiveFilename);
                ShowFile(archiveFilename);

                DeleteTempDir();
        }

        /// <summary>
        /// Keeps every argument and, for each one, adds its companion task and sample files when
        /// they exist on disk.
        /// </summary>
        private static List<string> FileList(IEnumerable<string> args)
        {
            var result = new List<string>();

            foreach (var filename in args)
            {
                result.Add(filename);

                if (!filename.Contains(".msdx") && !filename.Contains(".msds"))
                {
                    // Replace acts on the whole path, so "C:\x\a.chrx" becomes "C:\x\a.msdx".
                    var taskFile = filename.Replace("chrx", "msdx");
                    if (File.Exists(taskFile))
                        result.Add(taskFile);

                    var sampleFile = filename.Replace("chrx", "msds");
                    if (File.Exists(sampleFile))
                        result.Add(sampleFile);
                }
            }
            return result;
        } 

        private static void CopyFiles(List<String> files)
        {
            try
            {
                // Layout is TempProjects\<projectName>\ with three subfolders. Every listed file
                // lands in .chromatograms, whatever its extension.
                var projectDir = Path.Combine(PathTemp, _projectName, ".chromatograms");
                var methodsDir = Path.Combine(PathTemp, _projectName, ".methods");
                var othersFiles = Path.Combine(PathTemp, _projectName, ".config");


                if (!Directory.Exists(projectDir))
                    Directory.CreateDirectory(projectDir);
                if (!Directory.Exists(methodsDir))
                    Directory.CreateDirectory(methodsDir);
                if (!Directory.Exists(othersFiles))
                    Directory.CreateDirectory(othersFiles);

                foreach (var sourcePath in files)
                {
                    var fileName = Path.GetFileName(sourcePath);
                    if (fileName == null) continue;

                    FileCopySafe(sourcePath, Path.Combine(projectDir, fileName));

                    if (Path.GetExtension(sourcePath) == ".chrx")
                    {
                        // The parent path is read from the package's properties. A parent whose
                        // path contains ".chrx" is staged beside the chromatograms, and any other
                        // parent goes under .methods.
                        var parent = ChromatogramPackageSerializer.Properties(sourcePath).Parent;
                        if (!string.IsNullOrEmpty(parent))
                        {
                            var parentName = Path.GetFileName(parent);
                            var parentPath = parent.Contains(".chrx")? Path.Combine(projectDir, parentName) : Path.Combine(methodsDir, parentName);
                            FileCopySafe(parent, parentPath);
                        }
                    }
                }
                // A new project has no .config folder until its settings are first saved.
                if (!Directory.Exists(Path.Combine(_project, ".config")))
                    return;
                // Only top-level files of .config are copied; its subfolders are not included.
                foreach (var filename in Directory.GetFiles(Path.Combine(_project,".config")))
                {
                    var originPath = Path.GetFileName(filename);
                    if (originPath != null)
                        FileCopySafe(filename, Path.Combine(othersFiles, originPath));
                }
            }
            catch (Exception ex)
            {
                // Any copy failure ends copying here after a 3-second pause. No archive is made
                // from a partial copy.
                Console.WriteLine(@"Error copying files: {0}", ex.Message);
                Thread.Sleep(3000);
                DeleteTempDir();
                Environment.Exit(1);
            }
        }

        static void CreateArchive(string archiveName)
        {
            var currPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            if (currPath == null)
                return;
            // If utils\7za.exe is missing beside the executable, no archive is made and nothing is
            // printed.
            var pathTo7ZipExe = Path.Combine(currPath, @"utils\7za.exe");
            if (!File.Exists(pathTo7ZipExe))
                return;
                
            try
            {
                if (!Directory.Exists(ArchiveDir))
                    Directory.CreateDirectory(ArchiveDir);

                var startInfo = new ProcessStartInfo
                {
                    FileName = pathTo7ZipExe,
                    WorkingDirectory = PathTemp,
                    Arguments = "a -tzip \"" + archiveName + "\""
                };

                var process = new Process { StartInfo = startInfo };
                process.Start();
                // Waiting keeps Main from deleting the temp tree while 7-Zip is still reading it.
                process.WaitForExit();
            }
            catch (Exception)
            {
                Console.WriteLine(@"Error creating archive");
            }
        }

        /// <summary>
        /// Открытие папки и выделение файла для показа
        /// </summary>
        /// <param name="fileName">имя файла</param>
        static void ShowFile(string fileName)
        {
            try
            {
                var proc = new Process();
                var processStartInfo = new ProcessStartInfo();
                var fullpath = fileName;
                processStartInfo.CreateNoWindow = true;
                processStartInfo.WindowStyle = ProcessWindowStyle.Normal;
                processStartInfo.FileName = "explorer";
                // "/select" opens a new Explorer window with the archive highlighted.
                processStartInfo.Arguments = "/n, /select, " + fullpath;
                proc.StartInfo = processStartInfo;
                proc.Start();
            }
            catch (Exception)
            {
                Console.WriteLine(@"Error opening folder");
            }
        }

        static void DeleteTempDir()
        {
            var dir = new DirectoryInfo(PathTemp);
            try
            {
                // This removes the whole TempProjects folder, not only this project's subfolder.
                dir.Delete(true);
            }
            catch
            {
                Console.WriteLine(@"Deleting temp folder error");
            }
        }

        static void FileCopySafe(string source, string target)
        {
            try
            {
                // Stripping runs on full paths; colons and slashes are kept, so drive letters and
                // separators survive. A path that changes, such as "a|b.chrx" becoming "ab.chrx",
                // then fails File.Exists and is skipped without a message.
                source = RemoveIncorrectChars(source, "");
                target = RemoveIncorrectChars(target, "");
                if (!File.Exists(source))
                    return;

                // Overwrite is on, so a parent shared by several chromatograms can be copied again
                // without error.
                File.Copy(source, target, true);
                Console.WriteLine(@"Copy file: {0}", source);
            }
            catch
            {
                // Per-file copy errors are logged and skipped here, so they never reach the exit
                // path in CopyFiles.
                Console.WriteLine(@"Cannot copy file: {0} to a temporary folder", source);
            }
        }

        static string RemoveIncorrectChars(string text, string holder = "")
        {
            // Path.GetInvalidFileNameChars minus ':', '\' and '/', joined into one character class
            // that matches runs of one or more characters.
            var incorrectChars = from c in Path.GetInvalidFileNameChars() where !":\\/".Contains(c) select c;
            var bad = "[" + String.Join("", incorrectChars) + "]+";
            return Regex.Replace(text, @bad, holder, RegexOptions.IgnoreCase);
        }
    }
}
