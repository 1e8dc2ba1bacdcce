using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Chromatogram.Processes.Tests
{
    /// <summary>Chromatograms built with the model's own classes: Gaussian peaks on a sloped baseline.</summary>
    internal static class Signals
    {
        /// <summary>Points per second of every test channel (600 per minute).</summary>
        public const double Frequency = 10;

        /// <summary>Peaks as (top time in minutes, height, sigma in minutes).</summary>
        public static readonly Tuple<double, double, double>[] Peaks =
        {
            Tuple.Create(2.0, 100.0, 0.05),
            Tuple.Create(4.0, 50.0, 0.05),
            Tuple.Create(6.0, 200.0, 0.05),
        };

        /// <summary>Area of a Gaussian in response × seconds, as the integration reports it.</summary>
        public static double Area(Tuple<double, double, double> peak)
        {
            return peak.Item2 * peak.Item3 * Math.Sqrt(2 * Math.PI) * 60;
        }

        public static double Baseline(double time)
        {
            return 1.0 + 0.5 * time;
        }

        public static Channel Channel(string name, double shift = 0, double scale = 1, double minutes = 8)
        {
            var channel = new Channel { Name = name, IsIntegrable = true };
            channel.Samples.Frequency = Frequency;
            var count = (int)(minutes * 60 * Frequency);
            var data = new double[count];
            for (var i = 0; i < count; i++)
            {
                var time = channel.Samples.IndexToTime(i);
                data[i] = Baseline(time) + scale * Peaks.Sum(p => p.Item2 * Math.Exp(-Math.Pow(time - p.Item1 - shift, 2) / (2 * p.Item3 * p.Item3)));
            }
            channel.Samples.Data = data;
            return channel;
        }

        public static PluginData Data(Model.Chromatogram chromatogram, params Process[] processes)
        {
            var data = new PluginData { Package = new ChromatogramPackage { Chromatogram = chromatogram } };
            foreach (var process in processes)
                data.Processes.Add(process);
            return data;
        }

        public static Model.Chromatogram Chromatogram(params Channel[] channels)
        {
            var chromatogram = new Model.Chromatogram { Name = "Test", Number = 3 };
            foreach (var channel in channels)
                chromatogram.Channels.Add(channel);
            return chromatogram;
        }

        /// <summary>
        /// The process plugins (*.Process.dll) of the program folder, handed to the engine as the
        /// Analytic 3.1 start does (the tests run in the test host's domain, whose base folder is not
        /// the program folder).
        /// </summary>
        static Signals()
        {
            var folder = Path.GetDirectoryName(typeof(Signals).Assembly.Location);
            var plugins = Directory.GetFiles(folder, "*.Process.dll")
                .SelectMany(file => LoadableTypes(Assembly.LoadFrom(file)))
                .Where(type => typeof(IProcessPlugin).IsAssignableFrom(type) && !type.IsAbstract)
                .Select(type => (IProcessPlugin)Activator.CreateInstance(type))
                .ToArray();
            PluginFactory.Processes.ReInitPlugins(Array.AsReadOnly(plugins), Array.AsReadOnly(new string[0]));
        }

        /// <summary>
        /// The types of a plugin assembly that load here: under Mono a process assembly that also
        /// holds WPF converters (Energy) gives only its other types.
        /// </summary>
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
