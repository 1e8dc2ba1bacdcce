using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Reports.Tests
{
    /// <summary>Runs a chromatogram's process queue through the process engine, as the programs do.</summary>
    internal static class Runs
    {
        /// <summary>The data folder of the whole test run (reports, templates, journal), removed when the host exits.</summary>
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "reports-tests-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// The process plugins (*.Process.dll) beside the tests, handed to the engine as the program start
        /// does (the test host's base folder is not the program folder).
        /// </summary>
        static Runs()
        {
            Analytic3DataPath.TmpRoot = Root;
            Welnovel.GLPLibrary.Analytic3DataPath.TmpRoot = Root;
            AppDomain.CurrentDomain.ProcessExit += (sender, args) =>
            {
                if (Directory.Exists(Root)) Directory.Delete(Root, true);
            };
            var folder = Path.GetDirectoryName(typeof(Runs).Assembly.Location);
            var plugins = Directory.GetFiles(folder, "*.Process.dll")
                .SelectMany(file => LoadableTypes(Assembly.LoadFrom(file)))
                .Where(type => IsPlugin(type))
                .Select(type => (IProcessPlugin)Activator.CreateInstance(type))
                .ToArray();
            PluginFactory.Processes.ReInitPlugins(Array.AsReadOnly(plugins), Array.AsReadOnly(new string[0]));
        }

        /// <summary>Under Mono a type whose fields are WPF types (Welnovel.Chromatogram.FReport.Process's band wrappers) cannot be loaded: it is no plugin here.</summary>
        private static bool IsPlugin(Type type)
        {
            try
            {
                return typeof(IProcessPlugin).IsAssignableFrom(type) && !type.IsAbstract;
            }
            catch (TypeLoadException)
            {
                return false;
            }
        }

        private static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException exception)
            {
                return exception.Types.Where(type => type != null);
            }
        }

        /// <summary>A run with one channel and two named peaks.</summary>
        public static Welnovel.Chromatogram.Model.Chromatogram Chromatogram(string name)
        {
            var chromatogram = new Welnovel.Chromatogram.Model.Chromatogram { Name = name, Number = 7 };
            var channel = new Channel { Name = "FID", IsIntegrable = true };
            channel.Samples.Frequency = 10;
            channel.Samples.Data = Enumerable.Range(0, 600).Select(i => 1.0 + (i % 100 == 50 ? 40 : 0)).ToArray();
            chromatogram.Channels.Add(channel);
            channel.Peaks.Add(new Peak { Name = "CH4" });
            channel.Peaks.Add(new Peak { Name = "C2H6" });
            channel.Peaks["CH4"].Calculation.Area = 25;
            return chromatogram;
        }

        /// <summary>Runs the queue as the program does and fails on any error the processes logged.</summary>
        public static PluginData Run(Welnovel.Chromatogram.Model.Chromatogram chromatogram, Process process, Action<PluginData> setup = null)
        {
            var data = new PluginData { Package = new ChromatogramPackage { Chromatogram = chromatogram } };
            data.Processes.Add(process);
            setup?.Invoke(data);
            var engine = ProcessEngine.Instance;
            engine.Messages.Clear();
            var result = engine.Run(data, false);
            var errors = engine.Messages.Where(m => m.Type == MessageType.Error).Select(m => m.Description).ToArray();
            if (errors.Any())
                throw new InvalidOperationException(string.Join("; ", errors));
            return result;
        }
    }
}
