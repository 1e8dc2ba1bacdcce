using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.DataAccesHub;
using Welnovel.Analytic31.FileDataAcces;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.Calculation.Tests
{
    /// <summary>
    /// Lays out an installed Analytic 3.1 folder for the tests, from the built files in bin/: processing
    /// plugins beside the program and under Processes\, the calculation extensions under Extension\,
    /// the data root in the same temporary folder. The test host is the entry assembly, so the program
    /// folder that Paths takes from it is pointed at this folder, as it would be for Analytic31.exe.
    /// </summary>
    internal static class Program
    {
        private static readonly object Lock = new object();
        private static string _root;

        public static string Folder { get; private set; }

        public static string Bin { get; private set; }

        public static void Init()
        {
            lock (Lock)
            {
                if (_root != null)
                {
                    return;
                }
                var root = Path.Combine(Path.GetTempPath(), "a31calc-" + Guid.NewGuid().ToString("N"));
                var data = Path.Combine(root, "data");
                Welnovel.Chromatogram.Project.Helpers.Analytic3DataPath.TmpRoot = data;
                Welnovel.Chromatogram.Model.Helpers.Analytic3DataPath.TmpRoot = data;
                if (!Language.SetupLanguage(CommandLine.Lang))
                {
                    Language.SetupLanguage(CommandLine.Rus, CommandLine.Eng);
                }
                Utils.FileMutexDelegate = MutexGenerator.Instance.Generate;
                Utils.ImpersonateDelegate = SecureUser.TryImpersonate;

                var dir = new DirectoryInfo(Path.GetDirectoryName(typeof(Program).Assembly.Location));
                while (!File.Exists(Path.Combine(dir.FullName, "Directory.Build.props")))
                {
                    dir = dir.Parent;
                }
                Bin = Path.Combine(dir.FullName, "bin");
                Folder = Path.Combine(root, "program");
                Copy("", "", "Welnovel.Chromatogram.FormulaCalculator.Process.dll", "Welnovel.Analytic31.DataProcess.dll",
                    "Welnovel.Chromatogram.Model.dll", "Welnovel.Analytic31.CommonClasses.dll", "Welnovel.Analytic31.CustomProcessBase.dll");
                Copy("", @"Processes/Copy", "Welnovel.Chromatogram.CopyChannel.Process.dll");
                Copy("", @"Processes/Air", "Welnovel.Chromatogram.Air.Process.dll");
                // A process library that also holds a WPF converter (its types that load under Mono still serve).
                Copy("", @"Processes/Checkup", "Welnovel.Chromatogram.Checkup.Process.dll", "Welnovel.Panel.InstrumentInfo.dll",
                    "Welnovel.Reference.dll", "Welnovel.Analytic3.ProcessCommand.dll");
                Copy("Extension", "Extension", "Welnovel.Analytic31.CalculationMiddle.dll", "Welnovel.Analytic31.MDL.dll",
                    "Welnovel.Analytic31.MDL.SettingsEdit.dll", "Welnovel.Analytic31.RTL.dll", "Welnovel.Analytic31.Search.dll",
                    "Welnovel.Analytic31.Search.SettingsEdit.dll", "Welnovel.Analytic31.CalibrationControl.dll",
                    // An extension whose library also holds WPF types (they do not load under Mono).
                    "Welnovel.Analytic31.SequenceReview.dll", "Welnovel.Analytic31.GroupProcessing.dll");
                typeof(Paths).GetProperty("ExePath").SetValue(null, Folder);
                typeof(Paths).GetProperty("Extension").SetValue(null, Path.Combine(Folder, "Extension"));

                // As the Analytic view does: a calculation opens the store of the chromatograms it is given.
                Common.StoreDelegate = DataHub.CreateStore;
                // As Analytic31Console does: averages are counted by the quantitation of the package.
                Welnovel.Analytic31.CommonClasses.CalcMiddle.MiddleCalc.CalcMiddleProcess = pack => Welnovel.Chromatogram.Quantitation.Process.Calculation.PostRun(pack, Log.Null, () => { });
                AppDomain.CurrentDomain.ProcessExit += (sender, args) => Directory.Delete(root, true);
                _root = root;
            }
        }

        private static void Copy(string from, string to, params string[] files)
        {
            var target = Path.Combine(Folder, to);
            Directory.CreateDirectory(target);
            foreach (var file in files)
            {
                File.Copy(Path.Combine(Bin, from, file), Path.Combine(target, file), true);
            }
        }

        /// <summary>
        /// The provider string of a project of the data root.
        /// </summary>
        public static string Project(string name)
        {
            return FileDataUtils.GetProviderString(Path.Combine(_root, "data", "Projects", name));
        }

        /// <summary>
        /// Saves chromatograms into a project and gives their provider strings.
        /// </summary>
        public static string[] Save(string project, params ChromatogramPackage[] packages)
        {
            var store = DataHub.CreateStore(Project(project));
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
        /// A chromatogram with one integrable channel holding one component peak.
        /// </summary>
        public static ChromatogramPackage Chromatogram(int number, string peakName, double concentration, ChromatogramPurpose purpose = ChromatogramPurpose.Analysis)
        {
            var package = new ChromatogramPackage();
            var chromatogram = package.Chromatogram;
            chromatogram.Number = number;
            chromatogram.Purpose = purpose;
            var channel = new Channel { Name = "ПИД", IsIntegrable = true };
            // An integrated peak: it has its points.
            var peak = new Peak { Name = peakName, Points = new PeakPoints() };
            peak.Calculation.Concentration = concentration;
            channel.Peaks.Add(peak);
            chromatogram.Channels.Add(channel);
            return package;
        }

        /// <summary>
        /// The view an extension reports to, answering only the members the test names.
        /// </summary>
        public static T View<T>(params Tuple<string, object>[] members)
        {
            return (T)new Answers(typeof(T), members).GetTransparentProxy();
        }

        private class Answers : RealProxy
        {
            private readonly Tuple<string, object>[] _members;

            public Answers(Type type, Tuple<string, object>[] members) : base(type)
            {
                _members = members;
            }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                var name = call.MethodName.StartsWith("get_") ? call.MethodName.Substring(4) : call.MethodName;
                var member = _members.FirstOrDefault(a => a.Item1 == name);
                var returnType = ((MethodInfo)call.MethodBase).ReturnType;
                var value = member != null ? member.Item2 : (returnType.IsValueType && returnType != typeof(void) ? Activator.CreateInstance(returnType) : null);
                return new ReturnMessage(value, null, 0, call.LogicalCallContext, call);
            }
        }
    }
}
