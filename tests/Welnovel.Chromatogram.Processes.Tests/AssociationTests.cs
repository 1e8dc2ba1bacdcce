/*
 * Checks the chromatogram association step: a run in a secondary project with the same number and
 * a start two seconds later is added to the current chromatogram as an extra channel, and a run of
 * the same number at another hour is not. Each test instance points the static data path at its
 * own temporary folder and deletes that folder on dispose.
 */
using System;
using System.IO;
using System.Linq;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Xunit;

namespace Welnovel.Chromatogram.Processes.Tests
{
    public class AssociationTests : IDisposable
    {
        /// <summary>
        /// A new folder name for each test instance, so runs do not share files.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "proc1-assoc-" + Guid.NewGuid().ToString("N"));

        public AssociationTests()
        {
            Analytic3DataPath.TmpRoot = _folder;
        }

        public void Dispose()
        {
            // TmpRoot is static, so it is reset before the folder goes, and no later test is left
            // pointing at a deleted folder.
            Analytic3DataPath.TmpRoot = null;
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void AddsTheChannelsOfTheSameRunFromTheSecondaryProject()
        {
            var secondary = Path.Combine(Analytic3DataPath.Projects, "Secondary");
            Directory.CreateDirectory(Path.Combine(secondary, ".chromatograms"));
            Directory.CreateDirectory(Path.Combine(_folder, "Main"));
            var other = Signals.Chromatogram(Signals.Channel("TCD", scale: 0.5));
            // This serial number must later turn up in the added channel's AdditionInfo.
            other.InstrumentInfoXml = "<Instrument><SerialNumber>SN42</SerialNumber></Instrument>";
            // The companion run is still being written when the step starts.
            var staged = Path.Combine(_folder, "staged.chrx");
            ChromatogramPackageSerializer.Serialize(new ChromatogramPackage { Chromatogram = other }, staged, DataFormat.Xml);
            // A run of another time is not associated.
            ChromatogramPackageSerializer.Serialize(new ChromatogramPackage { Chromatogram = Signals.Chromatogram(Signals.Channel("UV")) },
                Path.Combine(secondary, ".chromatograms", "12 2020-01-02 04-00-00.chrx"), DataFormat.Xml);

            var current = Signals.Chromatogram(Signals.Channel("FID"));
            // The current file name holds run number 12 and its start time; the companion file
            // name differs by two seconds, the UV file name by the hour.
            current.Provider = "file:" + Path.Combine(_folder, "Main", "12 2020-01-02 03-04-05.chrx");
            current.Extras.Add(new Extra { Key = "InRecord", Value = false });
            var process = new Process("Rennodex.Chromatogram.ChromatogramsAssociation.Id");
            process.Extras.Add(new Extra { Key = "Project", Value = secondary });
            var data = Signals.Data(current, process);

            // The move happens about half a second into Run, so the test relies on the step still
            // picking up a file that appears after it began.
            var late = System.Threading.Tasks.Task.Delay(500).ContinueWith(_ =>
                File.Move(staged, Path.Combine(secondary, ".chromatograms", "12 2020-01-02 03-04-07.chrx")));
            Signals.Run(data);
            late.Wait();

            Assert.Equal(new[] { "FID", "TCD" }, current.Channels.Select(c => c.Name).ToArray());
            var tcd = current.Channels["TCD"];
            Assert.False(tcd.IsPermanent);
            Assert.Contains("SN42", tcd.AdditionInfo);
            Assert.Equal(other.Channels["TCD"].Samples.Data.ToArray(), tcd.Samples.Data.ToArray());
        }
    }
}
