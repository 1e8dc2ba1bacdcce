using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.DataProcess;
using Welnovel.Analytic31.MSD;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.TimeShiftControl.Process;

namespace Welnovel.Analytic31.Tests
{
    /// <summary>
    /// Sets up the program once per test run, as the Analytic console start does: language, named
    /// file mutexes, impersonation and the processing engine, with one processing plugin that appends
    /// its id to the chromatogram's comment and the time shift control.
    /// </summary>
    internal static class Engine
    {
        public const string MarkId = "Welnovel.Tests.Mark";

        private static readonly object Lock = new object();
        private static bool _initialized;

        public static void Init()
        {
            lock (Lock)
            {
                if (_initialized)
                {
                    return;
                }
                if (!Language.SetupLanguage(CommandLine.Lang))
                {
                    Language.SetupLanguage(CommandLine.Rus, CommandLine.Eng);
                }
                Utils.FileMutexDelegate = MutexGenerator.Instance.Generate;
                Utils.ImpersonateDelegate = SecureUser.TryImpersonate;
                BaseAsyncCalculation.PreRunProcess = MSDComponentsV2.PreRun;
                var plugins = new IProcessPlugin[] { new MarkProcess(), new TimeShiftControlProcess() };
                PluginFactory.Processes.ReInitPlugins(Array.AsReadOnly(plugins), Array.AsReadOnly(new string[0]));
                ProcessesUtils.Init(plugins, new IEditPlugin[0], () => new PluginData(), Enumerable.Empty<string>());
                // As the Analytic view does: user processes come from a folder (an empty one here).
                var userProcessFolder = Path.Combine(Path.GetTempPath(), "a31user-" + Guid.NewGuid().ToString("N"));
                CustomProgramming.InitInstance(userProcessFolder);
                Directory.Delete(userProcessFolder, true);
                _initialized = true;
            }
        }

        private class MarkProcess : IProcessPlugin
        {
            public string Id => MarkId;
            public int Order => 1;
            public PluginUse Use => PluginUse.Process;
            public string Name => "Mark";
            public string Icon => null;
            public string Group => null;
            public string Description => null;

            public void Run(PluginData data, Extras settings, ILog log, ParallelOptions parallel)
            {
                data.Package.Chromatogram.Comment += "[" + Id + "]";
            }
        }
    }
}
