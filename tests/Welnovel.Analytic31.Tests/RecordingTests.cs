using System;
using System.IO;
using System.Threading;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.FileDataAcces;
using Welnovel.Analytic31.FileDataWriter;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.TimeShiftControl.Process;
using Xunit;

namespace Welnovel.Analytic31.Tests
{
    public class RecordingTests : IDisposable
    {
        /// <summary>
        /// A per-instance root under a fresh GUID, which Dispose deletes.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), "a31rec-" + Guid.NewGuid().ToString("N"));

        public RecordingTests()
        {
            Engine.Init();
            Welnovel.Chromatogram.Project.Helpers.Analytic3DataPath.TmpRoot = _root;
            Welnovel.Chromatogram.Model.Helpers.Analytic3DataPath.TmpRoot = _root;
        }

        [Fact]
        public void RecordFromThePanelIsWrittenIntoTheProjectAndProcessedAfterTheRecord()
        {
            var project = Path.Combine(_root, "Projects", "Record");
            var writer = new ChromatogramWriter(FileDataUtils.GetProviderString(project), null, null);
            // The processes then run after the record ends, followed by a further save.
            writer.ProjectSettings.ConnectionSettings.ActionEndAnalyse = ActionEndAnalyse.ExecuteCalculation;
            var chromatogram = new Welnovel.Chromatogram.Model.Chromatogram { Name = "Запись" };
            var channel = new Channel { Name = "ДТП" };
            chromatogram.Channels.Add(channel);
            var connection = new FakePanelConnection(chromatogram);
            writer.SetConnection(connection);
            var processed = new ManualResetEvent(false);
            string savedName = null;
            writer.Saved += (sender, args) =>
            {
                // Saves with CreateNew are skipped. Only a successful save of the existing
                // chromatogram marks the end of processing.
                if (!args.CreateNew && args.IsSuccessful)
                {
                    savedName = args.Name;
                    processed.Set();
                }
            };

            connection.RaiseStartRecord();
            // The data is filled between start and finish, as a Panel fills its chromatogram
            // during the analysis.
            channel.Samples.Frequency = 10;
            channel.Samples.Data = new[] { 0.0, 1.0, 4.0, 1.0, 0.0 };
            connection.RaiseFinishRecord();

            // Saved is awaited through the event, bounded at 20 s.
            Assert.True(processed.WaitOne(20000));
            Assert.NotNull(connection.CurrentChromatogram);
            var loaded = FileDataUtils.Load(savedName);
            Assert.Equal("Запись", loaded.Chromatogram.Name);
            Assert.Equal(new[] { 0.0, 1.0, 4.0, 1.0, 0.0 }, loaded.Chromatogram.Channels[0].Samples.Data);
            // The Mark comment shows that processing ran on the recorded chromatogram before the
            // final save.
            Assert.Equal("[" + Engine.MarkId + "]", loaded.Chromatogram.Comment);
        }

        [Fact]
        public void AControlThatFailsInTheRecordsCalculationStopsThePanelsScheduler()
        {
            var writer = new ChromatogramWriter(FileDataUtils.GetProviderString(Path.Combine(_root, "Projects", "Control")), null, null);
            var package = new ChromatogramPackage();
            var fid = new Channel { Name = "ПИД", IsIntegrable = true };
            var peak = new Peak { Name = "Этан", Points = new PeakPoints() };
            peak.Retention.Time.Value = 4.0;
            // The top is 0.3 min from the expected 4.0, which the control with number 1 rejects
            // and reports.
            peak.Points.Top.Time = 4.3;
            peak.Doubles[1] = 0.25;
            fid.Peaks.Add(peak);
            package.Chromatogram.Channels.Add(fid);
            var control = new Process(TimeShiftControlProcess.Id);
            // Only the constructor's effect on control.Extras is used; the instance is discarded.
            new TimeShiftControlProcessSettings(TimeShiftControlProcess.Id, new PluginData { Package = package }, control.Extras) { SelectedNumber = 1 };
            package.Chromatogram.Processes.Add(control);
            var connection = new FakePanelConnection(package.Chromatogram);
            writer.SetConnection(connection);
            writer.SetRecordPackage(package, false);
            var calculated = new ManualResetEvent(false);
            writer.CalcCompleted += _ => calculated.Set();

            writer.ExecuteCalculation(null);

            Assert.True(calculated.WaitOne(20000));
            // The failed control's message, naming the peak, reaches StopScheduler.
            Assert.Contains("Этан", connection.StopSchedulerExplanation);
        }

        public void Dispose()
        {
            // A test may finish without creating the root, hence the check.
            if (Directory.Exists(_root))
            {
                Directory.Delete(_root, true);
            }
        }
    }
}
