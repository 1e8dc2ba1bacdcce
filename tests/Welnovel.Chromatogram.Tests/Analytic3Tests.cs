using System;
using System.IO;
using System.Linq;
using System.Threading;
using Welnovel.Analytic3;
using Welnovel.Analytic3.ProcessCommand;
using Welnovel.Chromatogram.Model;
using Xunit;

namespace Welnovel.Chromatogram.Tests
{
    public class Analytic3Tests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own folder, and
        /// Dispose removes it.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "analytic3-" + Guid.NewGuid().ToString("N"));

        public Analytic3Tests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void BinaryPackageLoadsBackFromItsZippedFastFile()
        {
            var fileName = Path.Combine(_folder, "run.chrx");

            BinPackage.SavePackageEx(ChromatogramFileTests.CreatePackage(false), fileName);
            var loaded = BinPackage.LoadPackageEx(fileName);

            // Saving leaves a .fhrx file beside the .chrx.
            Assert.True(File.Exists(Path.Combine(_folder, "run.fhrx")));
            Assert.Equal("Gas", loaded.Chromatogram.Name);
            var channel = loaded.Chromatogram.Channels.Single();
            Assert.Equal(new[] { 0.0, 1.5, 4.0, 1.5, 0.0 }, channel.Samples.Data.ToArray());
            Assert.Equal(2.5, channel.Peaks.Single().Concentration.Value);
        }

        [Fact]
        public void BinaryPackageKeepsTheExtrasAfterOneOfAnUnlistedType()
        {
            var fileName = Path.Combine(_folder, "extras.chrx");
            var package = ChromatogramFileTests.CreatePackage(false);
            package.Chromatogram.Extras.Add(new Extra { Key = "Price", Value = 1.5m });
            package.Chromatogram.Extras.Add(new Extra { Key = "Vial", Value = 7 });

            BinPackage.SavePackageEx(package, fileName);
            var loaded = BinPackage.LoadPackageEx(fileName);

            // The decimal Price is not written, yet the int Vial added after it must still load,
            // along with the rest of the package.
            Assert.Null(loaded.Chromatogram.Extras.Value("Price"));
            Assert.Equal(7, loaded.Chromatogram.Extras.Value("Vial"));
            Assert.Equal("Gas", loaded.Chromatogram.Name);
        }

        [Fact]
        public void FreeFileCommandSucceedsOnlyWhenNoInstanceKeepsTheFile()
        {
            var fileName = Path.Combine(_folder, "held.chrx");
            // With no instance holding the file, freeing it succeeds.
            Assert.True(Core.TryFreeFile(fileName, 100));

            // Creating the event under the file's name marks the file as held. TryFreeFile then
            // fails, but it sets the event to ask the holder to let go.
            using (var holder = new EventWaitHandle(false, EventResetMode.ManualReset, Core.MakeFreeFileEventName(fileName)))
            {
                Assert.False(Core.TryFreeFile(fileName, 200));
                Assert.True(holder.WaitOne(0));
            }
        }

        [Fact]
        public void ProcessPostsStopPlannerCommandWithItsReason()
        {
            var data = new PluginData();

            Analytic3ProcessCommand.AddCommand(data, Commands.StopPlanner, "CH4: 0.5 > 0.2");

            var command = Analytic3ProcessCommand.GetCommandsList(data).Single();
            // The command list is the same object stored in CalculationInfo under the
            // ProcessCommand key.
            Assert.Same(Analytic3ProcessCommand.GetCommandsList(data), data.CalculationInfo[Analytic3ProcessCommand.ProcessCommand]);
            Assert.Equal(new[] { Commands.StopPlanner, "CH4: 0.5 > 0.2" }, Analytic3ProcessCommand.ParseCommandWithParameters(command));
        }
    }
}
