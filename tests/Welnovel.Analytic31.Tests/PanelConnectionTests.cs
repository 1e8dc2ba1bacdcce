using System;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Reflection;
using System.ServiceModel.Description;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.WcfPanelConnection;
using Welnovel.Analytic31.WcfPanelConnection.Panel2;
using Xunit;

namespace Welnovel.Analytic31.Tests
{
    public class PanelConnectionTests
    {
        /// <summary>
        /// The Panel answers its program's version (Welnovel.Panel.Analysing's GetPanelVersion: the entry assembly's), and
        /// the connection (Welnovel.Analytic31.WcfPanelConnection) refuses a Panel below the version it names.
        /// </summary>
        [Fact]
        public void TheBuiltPanelPassesTheConnectionsVersionCheck()
        {
            var dir = new DirectoryInfo(Path.GetDirectoryName(typeof(PanelConnectionTests).Assembly.Location));
            while (!File.Exists(Path.Combine(dir.FullName, "Directory.Build.props")))
                dir = dir.Parent;
            var panel = AssemblyName.GetAssemblyName(Path.Combine(dir.FullName, "bin", "Welnovel.Panel.UI.exe")).Version;

            Assert.True(new VersionCheck().Accepts(panel));
            Assert.False(new VersionCheck().Accepts(new Version(0, 0, 0, 0)));
        }

        private class VersionCheck : WcfConnection
        {
            public bool Accepts(Version panel) => CheckVersion(panel, MinPanelWorkVersion);
        }

        /// <summary>
        /// The Analytic's client of the Panel (Welnovel.Analytic31.WcfPanelConnection) and the Panel's analysis host (IPanel) must
        /// agree on every message: each call and each callback the client knows has its action,
        /// reply action and parameters in the Panel's contract.
        /// </summary>
        [Fact]
        public void ClientContractMatchesThePanelsContract()
        {
            var client = ContractDescription.GetContract(typeof(Welnovel.Analytic31.WcfPanelConnection.Panel2.IPanel));
            var panel = ContractDescription.GetContract(typeof(Welnovel.Panel.IPC.IPanel));

            var missing = (from operation in client.Operations
                           from message in operation.Messages
                           let match = panel.Operations.SelectMany(o => o.Messages).FirstOrDefault(m => m.Action == message.Action && m.Direction == message.Direction)
                           where match == null || !match.Body.Parts.Select(p => p.Name).SequenceEqual(message.Body.Parts.Select(p => p.Name))
                           select message.Action).ToList();

            Assert.Empty(missing);
        }

        /// <summary>
        /// The Panel writes a channel's points as doubles into a memory-mapped file and reports
        /// their count; the connection's channel reads the new points on each refresh.
        /// </summary>
        [Fact]
        public void ChannelReadsThePointsThePanelWritesIntoItsSharedFile()
        {
            var fileName = "a31panel-" + Guid.NewGuid().ToString("N");
            using (var file = MemoryMappedFile.CreateNew(fileName, 16 * sizeof(double)))
            using (var view = file.CreateViewAccessor())
            {
                view.WriteArray(0, new[] { 1.0, 2.0, 3.0 }, 0, 3);
                var panelChannel = new PanelChannel { FileName = fileName, Count = 3, Capacity = 16, Frequency = 5, Name = "ДТП", Id = "1", IsDetector = true };
                var channel = new WcfChannel(panelChannel, 0);
                channel.MakeDefaultAction();

                Assert.Equal(3, channel.Refresh());
                view.WriteArray(3 * sizeof(double), new[] { 4.0, 5.0 }, 0, 2);
                panelChannel.Count = 5;
                Assert.Equal(2, channel.Refresh());

                Assert.Equal(new[] { 1.0, 2.0, 3.0, 4.0, 5.0 }, channel.Channel.Samples.Data);
                Assert.Equal(5, channel.Channel.Samples.Frequency);
                channel.Dispose();
            }
        }
    }
}
