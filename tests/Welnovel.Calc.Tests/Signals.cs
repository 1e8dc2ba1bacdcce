using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Calc.Tests
{
    /// <summary>Chromatograms built with the model's own classes: Gaussian peaks on a sloped baseline.</summary>
    internal static class Signals
    {
        /// <summary>Points per second of every test channel (600 per minute).</summary>
        public const double Frequency = 10;

        /// <summary>Peaks as (name, top time in minutes, height, sigma in minutes).</summary>
        public static readonly Tuple<string, double, double, double>[] Peaks =
        {
            Tuple.Create("A", 2.0, 100.0, 0.05),
            Tuple.Create("B", 4.0, 50.0, 0.05),
            Tuple.Create("C", 6.0, 200.0, 0.05),
        };

        public static double Baseline(double time)
        {
            return 1.0 + 0.5 * time;
        }

        public static Channel Channel(string name, double minutes = 8)
        {
            var channel = new Channel { Name = name, IsIntegrable = true };
            channel.Samples.Frequency = Frequency;
            var count = (int)(minutes * 60 * Frequency);
            var data = new double[count];
            for (var i = 0; i < count; i++)
            {
                var time = channel.Samples.IndexToTime(i);
                data[i] = Baseline(time) + Peaks.Sum(p => p.Item3 * Math.Exp(-Math.Pow(time - p.Item2, 2) / (2 * p.Item4 * p.Item4)));
            }
            channel.Samples.Data = data;
            return channel;
        }

        /// <summary>A channel whose peaks A, B, C the recognition process (Welnovel.Chromatogram.Recognition.Process) found, integrated and named (the first <paramref name="named"/> of them).</summary>
        public static Channel Integrated(string name, int named = 3)
        {
            var channel = Channel(name);
            foreach (var p in Peaks.Take(named))
            {
                var peak = new Peak { Name = p.Item1 };
                peak.Retention.Time.Value = p.Item2;
                peak.Retention.Time.Percent = 5;
                channel.Peaks.Add(peak);
            }
            Run(Data(Chromatogram(channel), new Process("Rennodex.Chromatogram.Recognition.Process")));
            return channel;
        }

        /// <summary>A named peak with the given area, as an integration leaves it.</summary>
        public static Peak Peak(string name, double time, double area)
        {
            var peak = new Peak { Name = name, Points = new PeakPoints() };
            peak.Points.Top.Time = time;
            peak.Calculation.Area = area;
            return peak;
        }

        public static PluginData Data(Welnovel.Chromatogram.Model.Chromatogram chromatogram, params Process[] processes)
        {
            var data = new PluginData { Package = new ChromatogramPackage { Chromatogram = chromatogram } };
            foreach (var process in processes)
                data.Processes.Add(process);
            return data;
        }

        public static Welnovel.Chromatogram.Model.Chromatogram Chromatogram(params Channel[] channels)
        {
            var chromatogram = new Welnovel.Chromatogram.Model.Chromatogram { Name = "Test", Number = 3 };
            foreach (var channel in channels)
                chromatogram.Channels.Add(channel);
            return chromatogram;
        }

        public static void Set(Extras extras, string key, object value)
        {
            extras.Item(new Extra { Key = key }).Value = value;
        }

        /// <summary>
        /// The process plugins (*.Process.dll) beside the tests, handed to the engine as the
        /// Analytic 3.1 start does.
        /// </summary>
        static Signals()
        {
            // Without the program's registry value the data folder would lie at the Windows drive's
            // root, which has no form under Mono; nothing is written there by the tests.
            Welnovel.Chromatogram.Model.Helpers.Analytic3DataPath.TmpRoot = Path.Combine(Path.GetTempPath(), "Analytic 3");
            var folder = Path.GetDirectoryName(typeof(Signals).Assembly.Location);
            var plugins = Directory.GetFiles(folder, "*.Process.dll")
                .SelectMany(file => LoadableTypes(Assembly.LoadFrom(file)))
                .Where(type => typeof(IProcessPlugin).IsAssignableFrom(type) && !type.IsAbstract)
                .Select(type => (IProcessPlugin)Activator.CreateInstance(type))
                .ToArray();
            PluginFactory.Processes.ReInitPlugins(Array.AsReadOnly(plugins), Array.AsReadOnly(new string[0]));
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

        /// <summary>Runs the queue as the program does and fails on any error the processes logged.</summary>
        public static PluginData Run(PluginData data)
        {
            var errors = RunLogged(data).Where(m => m.Type == MessageType.Error).Select(m => m.Description).ToArray();
            if (errors.Any())
                throw new InvalidOperationException(string.Join("; ", errors));
            return data;
        }

        /// <summary>Runs the queue and returns what the processes logged.</summary>
        public static Message[] RunLogged(PluginData data)
        {
            var engine = ProcessEngine.Instance;
            engine.Messages.Clear();
            engine.Run(data, false);
            return engine.Messages.ToArray();
        }
    }
}
