using System;
using System.IO;
using System.Threading;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.FileDataAcces;
using Welnovel.Analytic31.FileDataWriter;
using Welnovel.Chromatogram.Model;
using Xunit;

namespace Welnovel.Analytic31.Tests
{
    public class RecordingTests : IDisposable
    {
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
                if (!args.CreateNew && args.IsSuccessful)
                {
                    savedName = args.Name;
                    processed.Set();
                }
            };

            connection.RaiseStartRecord();
            channel.Samples.Frequency = 10;
            channel.Samples.Data = new[] { 0.0, 1.0, 4.0, 1.0, 0.0 };
            connection.RaiseFinishRecord();

            Assert.True(processed.WaitOne(20000));
            Assert.NotNull(connection.CurrentChromatogram);
            var loaded = FileDataUtils.Load(savedName);
            Assert.Equal("Запись", loaded.Chromatogram.Name);
            Assert.Equal(new[] { 0.0, 1.0, 4.0, 1.0, 0.0 }, loaded.Chromatogram.Channels[0].Samples.Data);
            Assert.Equal("[" + Engine.MarkId + "]", loaded.Chromatogram.Comment);
        }

        public void Dispose()
        {
            if (Directory.Exists(_root))
            {
                Directory.Delete(_root, true);
            }
        }
    }
}
