using System;
using System.IO;
using System.Linq;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Xunit;

// The process engine, its messages and the data root are shared by the whole program.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Welnovel.Exports.Tests
{
    /// <summary>A processed chromatogram built with the model's own classes, and the queue run as the program runs it.</summary>
    public abstract class Exports : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own folder, which Dispose deletes.
        /// </summary>
        protected readonly string Folder = Path.Combine(Path.GetTempPath(), "exports-" + Guid.NewGuid().ToString("N"));

        protected Exports()
        {
            Directory.CreateDirectory(Folder);
            // TmpRoot is static and shared, so it is set per test and reset to null before the
            // folder is removed.
            Analytic3DataPath.TmpRoot = Folder;
        }

        public void Dispose()
        {
            Analytic3DataPath.TmpRoot = null;
            Directory.Delete(Folder, true);
        }

        protected static readonly DateTime AnalyseDate = new DateTime(2024, 3, 5, 14, 7, 9);

        /// <summary>Air sample, run 12, FID channel with CH4 and C2H6 identified and quantified and one unknown peak.</summary>
        protected static Chromatogram.Model.Chromatogram Processed(double ch4 = 2.5)
        {
            // Sample "Air" and number 12 give the exported file names, such as "Air 12.csv" and
            // "Air_12.txt".
            var chromatogram = new Chromatogram.Model.Chromatogram { Name = "Gas", Number = 12, AnalyseDate = AnalyseDate, User = "Ivanov" };
            chromatogram.Sample.Name = "Air";
            chromatogram.Sample.SamplingPlace = "Well 7";
            chromatogram.Extras.Add(new Extra { Key = "Operator", Name = "Оператор", Group = "Input", Value = "Petrov" });
            var channel = new Channel { Name = "FID", IsIntegrable = true };
            channel.Samples.Frequency = 10;
            // There are 1800 samples at 10 Hz, or 180 s. The Gaussians peak at samples 600 and
            // 1200, i.e. 60 s and 120 s (1.0 and 2.0 min), with heights 100 and 60, matching the
            // CH4 and C2H6 peaks.
            channel.Samples.Data = Enumerable.Range(0, 1800).Select(i => 100 * Math.Exp(-Math.Pow((i - 600) / 8.0, 2)) + 60 * Math.Exp(-Math.Pow((i - 1200) / 10.0, 2))).ToArray();
            channel.Peaks.Add(Peak("CH4", 1.0, 120.5, 100, ch4, null, 16));
            channel.Peaks.Add(Peak("C2H6", 2.0, 80.25, 60, 1.25, "CH4", 30));
            // The unknown peak has no name, zero concentration and no ion.
            channel.Peaks.Add(Peak(null, 2.5, 5, 2, 0, null, 0));
            chromatogram.Channels.Add(channel);
            return chromatogram;
        }

        private static Peak Peak(string name, double time, double area, double height, double concentration, string standard, double ion)
        {
            var peak = new Peak { Name = name, Standard = standard, Points = new PeakPoints() };
            peak.Retention.Time.Value = time;
            peak.Points.Top = new TimeResponse { Time = time, Response = height };
            peak.Calculation.Area = area;
            peak.Calculation.Height = height;
            peak.Calculation.Concentration = concentration;
            peak.Concentration.Unit = "%";
            // An ion of 0 means no MSD identification, so the peak gets no quant ion.
            if (ion > 0)
                peak.MsdIdentifications.Add(new MsdIdentification { Mass = ion });
            return peak;
        }

        /// <summary>
        /// Puts the export into the chromatogram's queue as the program does (the plugin's Init gives the
        /// step its default settings), sets the given settings, and runs the queue through the process engine.
        /// </summary>
        protected static Messages Run(Chromatogram.Model.Chromatogram chromatogram, string id, params Tuple<string, object>[] settings)
        {
            return Run(new ChromatogramPackage { Chromatogram = chromatogram }, id, settings);
        }

        protected static Messages Run(ChromatogramPackage package, string id, params Tuple<string, object>[] settings)
        {
            var data = new PluginData { Package = package };
            var process = new Process(id);
            var plugin = PluginFactory.Processes[id];
            // If the plugin is missing, the failure message lists the factory's load errors.
            Assert.True(plugin != null, string.Join(Environment.NewLine, PluginFactory.Processes.Errors));
            ((IPluginInit)plugin).Init(data, process.Extras);
            foreach (var setting in settings)
            {
                var extra = process.Extras[setting.Item1];
                if (extra == null)
                    process.Extras.Add(extra = new Extra { Key = setting.Item1 });
                extra.Value = setting.Item2;
            }
            data.Processes.Add(process);

            var engine = ProcessEngine.Instance;
            // The engine is a single shared instance. Its messages are cleared so that only this
            // run's messages are returned, and they must be read before the next Run.
            engine.Messages.Clear();
            engine.Run(data, false);
            return engine.Messages;
        }

        protected static Tuple<string, object> Set(string key, object value)
        {
            return Tuple.Create(key, value);
        }

        protected static string[] Errors(Messages messages)
        {
            return messages.Where(m => m.Type == MessageType.Error).Select(m => m.Description).ToArray();
        }
    }
}
