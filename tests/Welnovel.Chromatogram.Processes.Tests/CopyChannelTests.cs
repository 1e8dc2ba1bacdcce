using System;
using System.IO;
using System.Linq;
using Welnovel.Chromatogram.CopyChannel.Process;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;
using Xunit;

namespace Welnovel.Chromatogram.Processes.Tests
{
    public class CopyChannelTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own folder for the source file.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "proc1-copy-" + Guid.NewGuid().ToString("N"));

        public CopyChannelTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void CopiesTheChosenChannelOfAnotherChromatogram()
        {
            var source = Signals.Chromatogram(Signals.Channel("TCD", scale: 2), Signals.Channel("FID"));
            // The copy is named after this number and the channel, "#12 (TCD)".
            source.Number = 12;
            var path = Path.Combine(_folder, "source.chrx");
            ChromatogramPackageSerializer.Serialize(new ChromatogramPackage { Chromatogram = source }, path, DataFormat.Xml);

            var process = new Process(CopyChannelProcess.Id);
            var data = Signals.Data(Signals.Chromatogram(Signals.Channel("FID")), process);
            // The editor stores the chosen files and channels through these settings.
            var settings = new CopyChannelProcessSettings(CopyChannelProcess.Id, data, process.Extras)
            {
                SelectedChromatograms = new[] { path }.ToList(),
                ChannelList = new[] { "TCD" }.ToList()
            };

            Signals.Run(data);

            var copy = data.Package.Chromatogram.Channels["#12 (TCD)"];
            Assert.NotNull(copy);
            Assert.False(copy.IsPermanent);
            Assert.Equal(source.Channels["TCD"].Samples.Data.ToArray(), copy.Samples.Data.ToArray());
            // Only TCD is chosen, so the source's FID is not copied. The target ends up with its
            // own FID plus the copy.
            Assert.Equal(2, data.Package.Chromatogram.Channels.Count);
        }

        [Fact]
        public void WithoutChosenChromatogramsNothingIsCopied()
        {
            var process = new Process(CopyChannelProcess.Id);
            var data = Signals.Data(Signals.Chromatogram(Signals.Channel("FID")), process);
            // The choice is kept for the session, so an earlier choice is cleared first.
            new CopyChannelProcessSettings(CopyChannelProcess.Id, data, process.Extras)
            {
                // An empty list, not an unset one, so no earlier choice survives.
                SelectedChromatograms = new string[0].ToList(),
                ChannelList = new[] { "FID" }.ToList()
            };

            Signals.Run(data);

            Assert.Equal("FID", data.Package.Chromatogram.Channels.Single().Name);
            // Instead of copying, the process reports an Info message.
            Assert.Contains(ProcessEngine.Instance.Messages, m => m.Type == MessageType.Info);
        }
    }
}
