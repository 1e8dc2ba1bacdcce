/*
 * Covers recording of channel samples. A ChromatographChannel writes its samples into a
 * memory-mapped file, and when it is recomposed it moves them into a new file. An
 * AnalysisProcessor must let its channels be read and recomposed from two threads at once. When
 * one channel of a ChannelsProcessor overflows, both of its recorded channels grow together.
 */
using System;
using System.IO.MemoryMappedFiles;
using System.Threading;
using Welnovel.Panel.Analysing;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Xunit;
using ChannelDataFormat = Welnovel.Panel.IPC.ChannelDataFormat;

namespace Welnovel.Panel.Logic.Tests
{
    public class AnalysingTests
    {
        [Fact]
        public void ChannelSamplesAreCollectedInItsMemoryMappedFileAndKeptWhenTheFileGrows()
        {
            var info = new ParamInfo("D", "S", new DeviceInfo("D", DeviceCategory.Detector, null)) { Name = "Signal, mV" };
            // Single as the data format stores each sample as a 4-byte float, which is why the
            // file is read back below into a float array.
            using (var channel = new ChromatographChannel { Id = "D1S", Param = new Param("D", 1, "S", info), DataFormat = ChannelDataFormat.Single })
            {
                channel.Compose(1);
                // The samples go in over two writes, two and then one, so the Position checked
                // later must count across writes: 2 + 1 = 3.
                channel.Write(new[] { 1.5, 2.5 });
                channel.Write(new[] { 3.5 });
                // The first file's name is kept so the test can show that recomposing opens a
                // different mapped file.
                var first = channel.FileName;
                channel.Recompose(2, true);

                Assert.Equal(3, channel.Position);
                Assert.NotEqual(first, channel.FileName);
                // The units are taken from the param's Name "Signal, mV", the part after the
                // comma.
                Assert.Equal("mV", channel.Units);
                var samples = new float[3];
                // Reading the first three floats of the new file shows that the samples written to
                // the old file were carried into it in their order.
                using (var file = MemoryMappedFile.OpenExisting(channel.FileName))
                using (var accessor = file.CreateViewAccessor())
                    accessor.ReadArray(0, samples, 0, samples.Length);
                Assert.Equal(new[] { 1.5f, 2.5f, 3.5f }, samples);
            }
        }

        [Fact]
        public void RecomposeWhileTheUpdateTimerReadsTheChannelsGoesOn()
        {
            var processor = new AnalysisProcessor("Test", null, new IndexedObservableCollection<string, ChromatographChannel>(), new Session.Session(), null, null, true);
            var end = DateTime.Now.AddSeconds(2);
            // As the update timer reads the channels while the channels processor recomposes.
            var reader = new Thread(() => { while (DateTime.Now < end) processor.GetChannels(); }) { IsBackground = true };
            var recomposer = new Thread(() => { while (DateTime.Now < end) processor.Recompose(1); }) { IsBackground = true };
            reader.Start();
            recomposer.Start();
            // The single & makes both Joins run even when the first one times out, so the second
            // thread is always waited for before the assertion reports.
            Assert.True(reader.Join(5000) & recomposer.Join(5000), "GetChannels and Recompose deadlocked");
            // The processor is disposed only after both threads have left their loops.
            processor.Dispose();
        }

        [Fact]
        public void AChannelThatOverflowsGrowsEveryRecordedChannelToTheSameDuration()
        {
            var info = new ParamInfo("D", "S", new DeviceInfo("D", DeviceCategory.Detector, null)) { Name = "Signal, mV" };
            var first = new Param("D", 1, "S", info);
            var second = new Param("D", 2, "S", info);
            var channels = new IndexedObservableCollection<string, ChromatographChannel>();
            channels.Add(new ChromatographChannel { Id = first.Id.ToString(), Param = first });
            channels.Add(new ChromatographChannel { Id = second.Id.ToString(), Param = second });
            using (var processor = new AnalysisProcessor("Test", new Welnovel.Panel.SimplePM3.Instrument(), channels, new Session.Session { IsTimeSinchronized = false, Duration = 0.01 }, null, null, true))
            using (var recorder = new ChannelsProcessor(processor, first.Id + ChromatographChannel.ChannelSeparator + second.Id, false, false, null))
            {
                recorder.Start();
                // Both channels hold 100 samples at first; the 101st of the first makes room in both.
                for (var i = 0; i <= 100; i++)
                    first.Measured = (double)i;

                // A capacity over 100 shows the first channel grew. The equality shows the second
                // grew with it, although it received no samples.
                Assert.True(recorder.AnalysisChannels[0].Capacity > 100);
                Assert.Equal(recorder.AnalysisChannels[0].Capacity, recorder.AnalysisChannels[1].Capacity);
            }
        }
    }
}
