using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Welnovel.GlobalError.Storage;
using Welnovel.Globals.Commands;
using Welnovel.Globals.Executor;
using Welnovel.Globals.Service;
using Welnovel.Wcf;
using Xunit;
using GlobalCollection = Welnovel.Globals.GlobalCollection.GlobalCollection;

namespace Welnovel.Base.Tests
{
    public class GlobalsTests
    {
        [Fact]
        public void ValueSetInOneCollectionReachesAnotherOfTheSameName()
        {
            // Both collections sync through this server on fixed port 48108. The GUID name keeps
            // other collections from sharing the test's values.
            var server = new WcfServerTcp<IGlobalSync, GlobalSync>(new GlobalSync(), "GlobalSync", 48108);
            var name = "Tests" + Guid.NewGuid().ToString("N");
            var writer = new GlobalCollection(name);
            var reader = new GlobalCollection(name);
            try
            {
                var changed = new ManualResetEventSlim();
                string changedValue = null;
                reader.Changed += (sender, e) =>
                {
                    // Changed fires for every index; only the State change counts here.
                    if (e.Index != "State") return;
                    changedValue = e.Value;
                    changed.Set();
                };

                // The clients connect again in the background if the first try came too early.
                Assert.True(SpinWait.SpinUntil(() => writer.IsActive && reader.IsActive, 5000));
                // Written only after both clients are active, so the change reaches the reader.
                writer["State"] = "Run";

                Assert.True(changed.Wait(5000));
                Assert.Equal("Run", changedValue);
                Assert.Equal("Run", reader["State"]);
            }
            finally
            {
                writer.Dispose();
                reader.Dispose();
                server.Close();
            }
        }

        [Fact]
        public void ExecutorRunsTheProcessInTheServer()
        {
            // Fixed port 48109. The executor runs "touch" in the server process, and the file's
            // existence proves it ran.
            var server = new WcfServerTcp<ISystemRunner, SystemRunner>(new SystemRunner(), "SystemRunner", 48109);
            var file = Path.Combine(Path.GetTempPath(), "Tests" + Guid.NewGuid().ToString("N"));
            try
            {
                Assert.True(SpinWait.SpinUntil(() => GlobalExecutor.Instance.IsActive, 5000));
                Assert.True(GlobalExecutor.Instance.Execute("touch", file, 5000));

                Assert.True(File.Exists(file));
            }
            finally
            {
                File.Delete(file);
                server.Close();
            }
        }

        [Fact]
        public void LocalServerAnswersTheServersQuery()
        {
            // Pointing the executor at loopback makes GetServers query the CommandsServer started
            // below.
            GlobalCommandsExecutor.ServerAddress = IPAddress.Loopback;
            using (new CommandsServer(IPAddress.Loopback))
            {
                Assert.Contains(IPAddress.Loopback, GlobalCommandsExecutor.GetServers());
            }
        }

        [Fact]
        public void ErrorBitsWrittenByOwnerAreKeptBesideOtherBits()
        {
            // Bus of channel 3 persists to errors_ch3.txt. The file is deleted afterwards only if
            // the test created it.
            var bus = GlobalErrorsBuses.Instance.Get(3);
            var before = bus.Analytic;
            var file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Welnovel", "GlobalErrors", "errors_ch3.txt");
            var existed = File.Exists(file);
            try
            {
                bus.SetBits(GlobalErrorOwner.Analytic, 0x4, true);
                bus.SetBits(GlobalErrorOwner.Analytic, 0x1, true);
                bus.SetBits(GlobalErrorOwner.Analytic, 0x4, false);

                // The mask 0x5 ignores bits that were set before the test: 0x4 was set, then
                // cleared, and 0x1 must survive that.
                Assert.Equal(0x1u, bus.Analytic & 0x5);
            }
            finally
            {
                // Restores the channel's bits as they were before the test.
                bus.Analytic = before;
                if (!existed) File.Delete(file);
            }
        }
    }
}
