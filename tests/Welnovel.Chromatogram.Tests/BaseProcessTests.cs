using System;
using System.Threading;
using System.Threading.Tasks;
using Welnovel.Analytic3.SourceProcess;
using Welnovel.Chromatogram.Model;
using Xunit;

namespace Welnovel.Chromatogram.Tests
{
    public class BaseProcessTests
    {
        private enum Mode { Area, Height }

        /// <summary>
        /// The process Id comes from this export attribute, not from the name passed to the base
        /// constructor.
        /// </summary>
        private const string SourceId = "Rennodex.Chromatogram.SourceTest.Process";

        [PluginExport(SourceId)]
        private class SourceProcess : BaseProcess
        {
            public int Runs;

            public SourceProcess() : base("Source test") { }

            public override void Init(PluginData data, Extras settings)
            {
                // Height is the default, used only when the given extras hold no Mode.
                InitSettings(settings, "Mode", "Режим", Mode.Height);
            }

            protected override void Run(PluginData data, Extras settings, ILog log, Action checkChancel)
            {
                // This throws once the token is cancelled, so the cancelled second run never
                // reaches Runs++.
                checkChancel();
                Runs++;
            }
        }

        [Fact]
        public void BaseProcessTakesItsIdFromTheExportAndReplaysItsSettings()
        {
            var process = new SourceProcess();
            var data = new PluginData { Package = ChromatogramFileTests.CreatePackage(false) };
            // The mode is stored as an int, and GetValue turns it back into the enum.
            var stored = new Extras { new Extra { Key = "Mode", Value = (int)Mode.Area } };

            process.Init(data, stored);
            // Fresh extras receive the default Height.
            var fresh = new Extras();
            ((IPluginInitSettings)process).InitSettings(data, fresh);

            Assert.Equal(SourceId, process.Id);
            Assert.Equal(Mode.Area, process.GetValue(stored["Mode"]));
            Assert.Equal(Mode.Height, process.GetValue(fresh["Mode"]));

            using (var cancel = new CancellationTokenSource())
            {
                process.Run(data, stored, new Messages(), new ParallelOptions());
                cancel.Cancel();
                Assert.Throws<OperationCanceledException>(() => process.Run(data, stored, new Messages(), new ParallelOptions { CancellationToken = cancel.Token }));
            }
            Assert.Equal(1, process.Runs);
        }
    }
}
