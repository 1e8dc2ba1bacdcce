/*
 * Exercises the PAL plugin against PalRtcSystem, a PAL served on a loopback TCP port. The first
 * test drives the PSP exchange by hand: PalPspCommands builds each request frame, Ask sends it and
 * parses the reply, and the assertions follow one resource through opening, script and method
 * checks, a batch run and an abort. The second test builds the Panel's PalCommunication by
 * reflection and checks the order of requests it sends. The last two tests cover method cloning
 * and writing methods into a dictionary-backed project storage on save.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Welnovel.Periphery.ASCommon;
using Welnovel.Periphery.Pal;
using Welnovel.Periphery.Pal.PalInjectionMethods;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Periphery.Pal.Device;
using Welnovel.Panel.TaskManager.Helpers;
using Xunit;
using PalPlugin = Welnovel.Periphery.PalRtc.Plugin;

namespace Welnovel.OtherPeriphery.Tests
{
    /// <summary>The project storage of the Panel as the PAL plugin sees it.</summary>
    internal class Storage : IPeripheralStorage
    {
        public readonly Dictionary<string, string> Values = new Dictionary<string, string>();
        public string this[string id]
        {
            // An unknown id reads as string.Empty, not null, so the last test's IsNullOrEmpty
            // check covers both a missing key and an empty value.
            get { return Values.TryGetValue(id, out var value) ? value : string.Empty; }
            set { Values[id] = value; }
        }
        public event Action<IPeripheralStorage> Saving;
        /// <summary>
        /// Saving is raised synchronously with this storage, so every subscriber has written its
        /// values by the time Save returns.
        /// </summary>
        public void Save() => Saving?.Invoke(this);
        public List<SerializableKeyValuePair<string, string>> Items => new List<SerializableKeyValuePair<string, string>>();
    }

    public class PalTests
    {
        /// <summary>
        /// Sends one frame and takes the reply from a single Read of at most 8192 bytes. A reply
        /// that arrives in several pieces would be parsed from its first piece only.
        /// </summary>
        private static System.Xml.XmlDocument Ask(TcpClient client, byte[] frame)
        {
            client.GetStream().Write(frame, 0, frame.Length);
            var reply = new byte[8192];
            var length = client.GetStream().Read(reply, 0, reply.Length);
            return new PalPspCommands().ReceiveData(reply.Take(length).ToArray());
        }

        /// <summary>
        /// The plugin's open-resource request and the frames PalCommunication sends after it, as the
        /// plugin reads the answers (CheckSupport itself shows a MessageBox on refusal, which Mono cannot load):
        /// a method is made only from a script the PAL has, and the batch's jobs run to their end.
        /// </summary>
        [Fact]
        public void PalOpensItsResourceChecksReadinessRunsABatchAndAborts()
        {
            // Port 0 lets the system bind any free port, which it then exposes as Port. JobSeconds
            // of 1 is the length of each batch job, which the later 1200 ms sleep relies on.
            using (var system = new PalRtcSystem(IPAddress.Loopback, 0) { JobSeconds = 1 })
            using (var client = new TcpClient("127.0.0.1", system.Port) { ReceiveTimeout = 5000 })
            {
                var psp = new PalPspCommands();
                var opened = Ask(client, new PalPlugin().GetRequest("127.0.0.1:" + system.Port));
                // An empty error text means the open-resource request was accepted.
                Assert.Equal("", psp.CheckPspError(opened));
                Assert.Equal("client-1", psp.GetClientId(opened));

                var modules = psp.GetModules(Ask(client, psp.CreatePspQueryModulesFrame("LiquidTool")));
                Assert.Equal("LiquidTool1", modules.Single().Name);
                Assert.True(psp.IsSystemReady(Ask(client, psp.CreatePspIsSystemReadyFrame())));
                // The script starts out missing, so the first attempt to create a method from it
                // must fail. Adding the script is what lets the second attempt succeed.
                Assert.False(psp.HasScript(Ask(client, psp.CreatePspHasScriptFrame("GC-Inject"))));
                Assert.NotEqual("", psp.CheckPspError(Ask(client, psp.CreatePspCreateMethodFromScriptFrame("GC-Inject", "Inject"))));
                Assert.True(psp.CheckAddScriptPerformed(Ask(client, psp.CreateAddScriptFrame("GC-Inject", new byte[] { 1 })), "GC-Inject"));
                Assert.True(psp.CheckCreateMethodFromScriptPerformed(Ask(client, psp.CreatePspCreateMethodFromScriptFrame("GC-Inject", "Inject"))));
                Assert.True(psp.HasMethod(Ask(client, psp.CreatePspHasMethodFrame("Inject"))));

                // Two jobs, 1 and 2, are built for the single LiquidTool1 module and the Inject
                // method.
                var started = Ask(client, psp.CreatePspStartBatchRunFrame(psp.CreateJobsList(new List<int> { 1, 2 }, modules.Single(), "Inject")));
                Assert.NotEqual("", psp.CheckStartBatchRunPerformed(started));
                var jobs = psp.GetBatchJobIds(started);
                Assert.Equal("Running", psp.GetStatus(Ask(client, psp.CreatePspGetStatusMessageFrame())));
                Assert.False(psp.IsSystemReady(Ask(client, psp.CreatePspIsSystemReadyFrame())));
                // After 1200 ms, more than one JobSeconds but less than two, job 1 has finished
                // and job 2 is still running.
                System.Threading.Thread.Sleep(1200);
                Assert.True(psp.GetJobInfo(Ask(client, psp.CreatePspGetJobInfoFrame(jobs[0]))));
                Assert.False(psp.GetJobInfo(Ask(client, psp.CreatePspGetJobInfoFrame(jobs[1]))));
                // After the abort the system is Idle, and job 2's id is no longer known, so asking
                // for it returns an error.
                Ask(client, psp.CreatePspAbortRunFrame());
                Assert.Equal("Idle", psp.GetStatus(Ask(client, psp.CreatePspGetStatusMessageFrame())));
                Assert.NotEqual("", psp.CheckPspError(Ask(client, psp.CreatePspGetJobInfoFrame(jobs[1]))));
            }
        }

        /// <summary>
        /// A PAL that lacks the liquid injection script: the Panel's check chain (PalCommunication, as PalDevice
        /// builds it) uploads the script, makes the method from it and sets its parameters; a two-vial batch then
        /// runs with it to the PAL's return home.
        /// </summary>
        [Fact]
        public void PalLackingTheLiquidScriptReceivesItAndRunsATwoVialBatch()
        {
            // A JobSeconds of 0.2 keeps the two-vial batch well inside the 5-second waits below.
            using (var system = new PalRtcSystem(IPAddress.Loopback, 0) { JobSeconds = 0.2 })
            {
                var line = new Las2Line(system.Port);
                var method = new PalLiquidInjectionMode { MethodName = "Liquid" };
                var modules = new List<PalModule>();
                var log = new List<string>();
                var validated = new System.Threading.ManualResetEvent(false);
                // PalCommunication is looked up by name in the PAL assembly and built with
                // Activator.CreateInstance. Its constructor arguments are the line, the endpoint,
                // the method to use, a sink for the modules found, a converter that returns "", a
                // locked log sink, a callback that signals validation, a no-op action and a
                // function returning false.
                var type = typeof(PalMethod).Assembly.GetType("Welnovel.Periphery.Pal.PalCommunication");
                var pal = Activator.CreateInstance(type, line, new IPEndPoint(IPAddress.Loopback, system.Port), (Func<IPalMethod>)(() => method),
                    (Action<IEnumerable<PalModule>>)modules.AddRange, (Converter<string, string>)(n => ""), (Action<string>)(m => { lock (log) log.Add(m); }),
                    (Action)(() => validated.Set()), (Action)(() => { }), (Func<bool>)(() => false));
                line.Open();
                try
                {
                    type.GetMethod("ConnectSend").Invoke(pal, null);
                    // The check chain starts only once ConnectSend has set the private PalTimer
                    // field, which happens within 5 seconds or the test fails.
                    Assert.True(System.Threading.SpinWait.SpinUntil(() => type.GetField("PalTimer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(pal) != null, 5000));
                    type.GetMethod("StartPalCheckCommandsChain").Invoke(pal, null);
                    // The validated callback fires at the end of the check chain. By then the
                    // missing script has been uploaded, which the next line confirms.
                    Assert.True(validated.WaitOne(5000));
                    Assert.Contains("Welnovel_Liquid_Script", system.Scripts);

                    var jobs = new PalPspCommands().CreateJobsList(new List<int> { 1, 2 }, modules.First(), method.MethodName);
                    // RunBatch is picked by its IEnumerable<IPalJob> parameter.
                    type.GetMethod("RunBatch", new[] { typeof(IEnumerable<IPalJob>) }).Invoke(pal, new object[] { jobs });
                    // The log line "Moving to Home position." marks the end of the batch.
                    Assert.True(System.Threading.SpinWait.SpinUntil(() => { lock (log) return log.Contains("Moving to Home position."); }, 5000));
                    // Polling requests are filtered out, so the remaining requests must appear in
                    // exactly this order, from the script check through StartBatchRun.
                    lock (system.Received)
                        Assert.Equal(new[] { "HasScript", "AddScript", "HasMethod", "CreateMethodFromScript", "ValidateMethod", "SetMethodParameters", "StartBatchRun" },
                            system.Received.Where(r => r != "Open" && r != "QueryModules" && r != "IsSystemReady" && r != "GetStatusMessage").ToArray());
                }
                finally { line.Close(); }
            }
        }

        /// <summary>
        /// A method copied or loaded through the XML serializer (Clone, as CopyMethod and LoadMethod use it) keeps
        /// the module lists it was saved with.
        /// </summary>
        [Fact]
        public void PalMethodsKeepTheirModuleListsThroughTheXmlSerializer()
        {
            var liquid = new PalLiquidInjectionMode { Syringes = new ObservableCollection<string> { "Syringe1" } };
            var headspace = new PalHeadspaceInjectionMode { Agitators = new ObservableCollection<string> { "Agitator1" } };
            var spme = new PalSPMEInjectionMode { Injectors = new ObservableCollection<string> { "Arrow1" } };

            // Each Clone must keep the module list it was given, not come back with an empty one.
            Assert.Equal(new[] { "Syringe1" }, liquid.Clone().Syringes);
            Assert.Equal(new[] { "Agitator1" }, headspace.Clone().Agitators);
            Assert.Equal(new[] { "Arrow1" }, spme.Clone().Injectors);
        }

        /// <summary>
        /// The project's Saving event writes each device's PAL methods into the project storage.
        /// PalDevice itself cannot be built under Mono (WindowsBase's PropertyChangedEventManager), so the
        /// storage is put where GetPeripheralDevice puts it.
        /// </summary>
        [Fact]
        public void PalMethodsAreWrittenIntoTheProjectWhenItIsSaved()
        {
            var storage = new Storage();
            var plugin = new PalPlugin();
            // The method storage is named "pal1", which is the key expected in the project storage
            // after saving.
            var methods = new ASMethodStorage<PalMethod>("pal1", storage, m => { });
            // The storage is put into the plugin's private _methodStorage dictionary, since the
            // device that would normally do this is never built here.
            var field = typeof(PalPlugin).GetField("_methodStorage", BindingFlags.NonPublic | BindingFlags.Instance);
            ((Dictionary<string, ASMethodStorage<PalMethod>>)field.GetValue(plugin))["pal1"] = methods;
            // The private Subscribe is invoked so the plugin hooks the storage's Saving event.
            typeof(PalPlugin).GetMethod("Subscribe", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(plugin, new object[] { storage });
            // The storage is cleared before saving, so any value found afterwards was written by
            // the Saving handler.
            storage.Values.Clear();

            storage.Save();

            Assert.False(string.IsNullOrEmpty(storage["pal1"]));
        }
    }
}
