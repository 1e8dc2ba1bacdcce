using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.DataAccesHub;
using Welnovel.Analytic31.FileDataAcces;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.Console.Tests
{
    /// <summary>
    /// Runs the built bin/Analytic31Console.exe under Mono, as the scheduler starts it, with the
    /// Analytic data root and the log folder in a temporary folder: Mono keeps the registry in
    /// files, so the machine keys the program reads (Software\Welnovel\Analytic30 Data and
    /// Software\Welnovel\Logs Path) are written into a registry folder of its own.
    /// </summary>
    internal sealed class ConsoleProgram : IDisposable
    {
        public ConsoleProgram()
        {
            Root = Path.Combine(Path.GetTempPath(), "a31console-" + Guid.NewGuid().ToString("N"));
            Data = Path.Combine(Root, "data");
            Directory.CreateDirectory(Data);
            WriteMachineKey(@"software\welnovel\analytic30", "Data", Data);
            WriteMachineKey(@"software\welnovel\logs", "Path", Path.Combine(Root, "logs"));

            var dir = new DirectoryInfo(Path.GetDirectoryName(typeof(ConsoleProgram).Assembly.Location));
            while (!File.Exists(Path.Combine(dir.FullName, "Directory.Build.props")))
            {
                dir = dir.Parent;
            }
            Bin = Path.Combine(dir.FullName, "bin");

            // The chromatograms are saved here with the model's own store, as Analytic saves them.
            Welnovel.Chromatogram.Model.Helpers.Analytic3DataPath.TmpRoot = Data;
            Welnovel.Chromatogram.Project.Helpers.Analytic3DataPath.TmpRoot = Data;
            if (Utils.FileMutexDelegate == null)
            {
                Utils.FileMutexDelegate = MutexGenerator.Instance.Generate;
                Utils.ImpersonateDelegate = SecureUser.TryImpersonate;
            }
        }

        public string Root { get; }

        public string Data { get; }

        public string Bin { get; private set; }

        public string Output { get; private set; }

        private void WriteMachineKey(string key, string name, string value)
        {
            var folder = Path.Combine(new[] { Root, "registry", "LocalMachine" }.Concat(key.Split('\\')).ToArray());
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "values.xml"),
                string.Format("<values>\n<value name=\"{0}\"\ntype=\"string\">{1}</value>\n</values>\n", name, value));
        }

        /// <summary>
        /// Runs the program from a folder of links to bin/ without the named file (the program itself
        /// is copied: Mono takes the program folder from the program's real path).
        /// </summary>
        public void LeaveOut(string fileName)
        {
            var folder = Path.Combine(Root, "bin");
            System.Diagnostics.Process.Start(new ProcessStartInfo("cp", "-rs \"" + Bin + "/.\" \"" + folder + "\"") { UseShellExecute = false }).WaitForExit();
            File.Delete(Path.Combine(folder, fileName));
            foreach (var program in new[] { "Analytic31Console.exe", "Analytic31Console.exe.config" })
            {
                File.Delete(Path.Combine(folder, program));
                File.Copy(Path.Combine(Bin, program), Path.Combine(folder, program));
            }
            Bin = folder;
        }

        /// <summary>
        /// Runs the program with the arguments and gives its exit code; its output is in Output.
        /// </summary>
        public int Run(params string[] args)
        {
            var start = new ProcessStartInfo("mono", "Analytic31Console.exe " + string.Join(" ", args.Select(a => "\"" + a + "\"")))
            {
                WorkingDirectory = Bin,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                StandardOutputEncoding = Encoding.UTF8,
            };
            start.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(Root, "registry");
            start.EnvironmentVariables["LANG"] = "C.UTF-8";
            // The program's paths carry backslashes (Instruments\Planner).
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            start.EnvironmentVariables["TERM"] = "dumb";
            using (var process = System.Diagnostics.Process.Start(start))
            {
                var error = process.StandardError.ReadToEndAsync();
                Output = process.StandardOutput.ReadToEnd();
                if (!process.WaitForExit(120000))
                {
                    process.Kill();
                    throw new TimeoutException(Output);
                }
                Output += error.Result;
                return process.ExitCode;
            }
        }

        /// <summary>
        /// Saves the chromatograms into a project of the data root and gives their provider strings.
        /// </summary>
        public string[] Save(string project, params ChromatogramPackage[] packages)
        {
            var store = DataHub.CreateStore(FileDataUtils.GetProviderString(Path.Combine(Data, "Projects", project)));
            return packages.Select(package =>
            {
                package.Chromatogram.Provider = Consts.NeedToSave;
                var saved = store.AddToProjectSync(package);
                if (saved.Exception != null)
                {
                    throw saved.Exception;
                }
                return saved.Name;
            }).ToArray();
        }

        /// <summary>
        /// An analysis with one integrable channel holding one integrated peak, not calibrated.
        /// </summary>
        public static ChromatogramPackage Chromatogram(int number, string peakName)
        {
            var package = new ChromatogramPackage();
            package.Chromatogram.Number = number;
            var channel = new Channel { Name = "ПИД", IsIntegrable = true };
            channel.Peaks.Add(new Peak { Name = peakName, Points = new PeakPoints() });
            package.Chromatogram.Channels.Add(channel);
            return package;
        }

        public void Dispose()
        {
            Welnovel.Chromatogram.Model.Helpers.Analytic3DataPath.TmpRoot = null;
            Welnovel.Chromatogram.Project.Helpers.Analytic3DataPath.TmpRoot = null;
            Directory.Delete(Root, true);
        }
    }
}
