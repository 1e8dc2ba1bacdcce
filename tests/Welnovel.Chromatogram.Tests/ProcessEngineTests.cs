using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;
using Xunit;

namespace Welnovel.Chromatogram.Tests
{
    public class ProcessEngineTests
    {
        private const string BaselineCorrectionId = "Rennodex.Chromatogram.BaselineCorrection.Process";

        [Fact]
        public void QueueRunsEnabledProcessesFoundByIdAndReportsMissingOnes()
        {
            // The engine is a singleton shared across tests. Clearing its messages makes the
            // single error below come from this run.
            var engine = ProcessEngine.Instance;
            engine.Messages.Clear();
            var progress = new List<Tuple<string, int, int>>();
            Action<string, int, int> onProgress = (name, index, count) => progress.Add(Tuple.Create(name, index, count));
            var data = new PluginData
            {
                Package = ChromatogramFileTests.CreatePackage(false),
                Processes = new Processes
                {
                    new Process(BaselineCorrectionId),
                    new Process("Rennodex.Chromatogram.Disabled.Process") { IsEnabled = false },
                    new Process("Rennodex.Chromatogram.Missing.Process"),
                }
            };

            // The handler is removed in finally, because the singleton would otherwise keep
            // calling it in later tests.
            engine.OnProgress += onProgress;
            try
            {
                // Run returns the same data instance it was given.
                Assert.Same(data, engine.Run(data, false));
            }
            finally
            {
                engine.OnProgress -= onProgress;
            }

            var plugin = PluginFactory.Processes[BaselineCorrectionId];
            Assert.Equal(BaselineCorrectionId, plugin.Id);
            // The count of 2 covers the enabled processes, including the missing one, but not the
            // disabled one. Only the found process reports a name. The final (empty, 2, 2) report
            // marks the end of the queue.
            Assert.Equal(new[] { Tuple.Create(plugin.Name, 0, 2), Tuple.Create(string.Empty, 2, 2) }, progress);
            var error = engine.Messages.Single(m => m.Type == MessageType.Error);
            Assert.Contains("Rennodex.Chromatogram.Missing.Process", error.Description);
        }

        [Fact]
        public void CancelStopsTheQueueBeforeTheNextProcess()
        {
            var engine = ProcessEngine.Instance;
            var data = new PluginData
            {
                Package = ChromatogramFileTests.CreatePackage(false),
                Processes = new Processes { new Process(BaselineCorrectionId), new Process(BaselineCorrectionId) }
            };
            var started = 0;
            Action<string, int, int> onProgress = (name, index, count) =>
            {
                started++;
                // Cancelling from the first progress report must keep the second process from
                // starting.
                engine.Cancel();
            };
            PluginData result = data;
            var done = new ManualResetEventSlim();

            engine.OnProgress += onProgress;
            try
            {
                engine.RunAsync(data, (resultData, exception, id) =>
                {
                    result = resultData;
                    done.Set();
                });
                // The 30-second bound makes a hung queue fail the test instead of blocking it.
                Assert.True(done.Wait(TimeSpan.FromSeconds(30)));
            }
            finally
            {
                engine.OnProgress -= onProgress;
            }

            // A cancelled run hands null to the completion callback.
            Assert.Null(result);
            Assert.Equal(1, started);
        }
    }
}
