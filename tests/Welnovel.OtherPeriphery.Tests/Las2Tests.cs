using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Primitives;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Periphery.LAS2;
using Welnovel.Periphery.LAS2.Device;
using Welnovel.Periphery.LAS2.Helpers;
using Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2;
using Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers;
using Xunit;
using LasPlugin = Welnovel.Periphery.LAS2.Plugin;

namespace Welnovel.OtherPeriphery.Tests
{
    /// <summary>
    /// The Panel's side of an LAS2 on loopback: the direct channel (bytes handed on as DirectPeripheralChannel
    /// does) and a chromatograph whose start channel goes into analysis when the sampler starts it.
    /// </summary>
    internal class Las2Line : IPeripheralCommunication, IPeripheralChannel, IPeripheralMaster, IPeripheralMasterParamsSupport, IPeripheralSchedulerControl
    {
        private readonly TcpClient _client;
        public readonly Storage ProjectStorage = new Storage();
        public volatile bool Started;

        public Las2Line(int port) { _client = new TcpClient("127.0.0.1", port) { ReceiveTimeout = 5000 }; }

        /// <summary>What the sampler sent on connecting, for CheckSupport (the Panel's probe).</summary>
        public byte[] Read()
        {
            var buffer = new byte[256];
            return buffer.Take(_client.GetStream().Read(buffer, 0, buffer.Length)).ToArray();
        }

        public void Open()
        {
            new Thread(() =>
            {
                var buffer = new byte[4096];
                int read;
                try { while ((read = _client.GetStream().Read(buffer, 0, buffer.Length)) > 0) Hand(buffer.Take(read).ToArray()); }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
            ConnectedStateChanged?.Invoke(this, true);
        }

        private void Hand(byte[] data)
        {
            try { DataReceived?.Invoke(data); }
            catch (Exception e) { Console.WriteLine(e); }
        }

        public IPeripheralChannel Channel => this;
        public IPeripheralMaster Master => this;
        public event Action<byte[]> DataReceived;
        public void SendData(byte[] data) { try { _client.GetStream().Write(data, 0, data.Length); } catch (Exception) { } }
        public bool IsConnected => _client.Connected;
        public string Name => "LAS2";
        public event Action<IPeripheralChannel, bool> ConnectedStateChanged;
        public IPeripheralPlugin Owner => null;
        public void Reset() { }
        public void Close() => _client.Close();

        public bool StartAnalysis(int startChannel, IPeripheralDevice device) => Started = true;
        public int GetStage(int startChannel) => (int)(Started ? InstrumentStage.Analysis : InstrumentStage.Ready);
        public void StopAnalysis(int startChannel) { }
        public int GetInletsCount() => 1;
        public bool GetIsGcConnected() => true;
        public int GetStartChannelsCount() => 1;
        public double GetStageTime(int startChannel) => 0;
        public double GetAnalysisTime(int startChannel) => 0;
        public IPeripheralStorage Storage => ProjectStorage;
        public IPeripheralSchedulerControl Scheduler => this;
        public void SetSuperReady(int startChannel, int val) { }
        public int GetDeviceNumber(IPeripheralDevice device) => 1;

        public readonly List<Param> MasterParams = new List<Param>();
        public T AddParam<T>(string deviceId, int number, string paramId, Func<string, int, string, ParamInfo, T> factory) where T : Param
        {
            var param = factory(deviceId, number, paramId, new ParamInfo(deviceId, paramId, new DeviceInfo(deviceId, DeviceCategory.Auxiliary)));
            lock (MasterParams) MasterParams.Add(param);
            return param;
        }
        public void RemoveParam(Param param) { lock (MasterParams) MasterParams.Remove(param); }

        public bool IsBusy { get; set; }
        void IPeripheralSchedulerControl.Start() { }
        void IPeripheralSchedulerControl.Pause() { }
        void IPeripheralSchedulerControl.Resume() { }
        void IPeripheralSchedulerControl.Stop() { }
        public void LogMessage(string message, bool isError, string messageOwner) { }
    }

    public class Las2Tests
    {
        private static byte[][] Frames(Las2Device las)
        {
            lock (las.Received) return las.Received.ToArray();
        }

        private static byte[] FirstBytes(int port)
        {
            using (var client = new TcpClient("127.0.0.1", port) { ReceiveTimeout = 5000 })
            {
                var buffer = new byte[256];
                return buffer.Take(client.GetStream().Read(buffer, 0, buffer.Length)).ToArray();
            }
        }

        /// <summary>
        /// The Panel's manager finds the LAS2 plugin by its id; the LAS2 reports its type when the Panel connects,
        /// and the plugin takes the device only when that type is the LAS (the probe of the direct peripheral
        /// manager hands the reply to CheckSupport).
        /// </summary>
        [Fact]
        public void TheSamplerIsRecognisedByTheTypeItReportsAtInitialisation()
        {
            using (var las = new Las2Device())
            using (var other = new Las2Device(deviceType: 2))
            {
                las.Listen(IPAddress.Loopback, 0);
                other.Listen(IPAddress.Loopback, 0);
                var plugin = PeripheralPluginManager.Instance[LasPlugin.ID];
                Assert.IsType<LasPlugin>(plugin);
                Assert.True(plugin.CheckSupport(FirstBytes(las.Port)));
                Assert.False(new LasPlugin().CheckSupport(FirstBytes(other.Port)));
            }
        }

        /// <summary>
        /// A standard mode with sampling runs to the injection: the plugin configures the sampler once it has
        /// identified it, sends the method step by step as the data manager compiles it, injects when the
        /// sampler is ready and starts the chromatograph, then waits for the sampler after it; a vial outside
        /// the configured range is refused. A programmable mode runs the same way, and the service test and
        /// diagnostics reach the sampler and come back into the model.
        /// </summary>
        [Fact]
        public void ModesRunToTheInjectionAndServiceCommandsReachTheSampler()
        {
            using (var las = new Las2Device())
            {
                las.Listen(IPAddress.Loopback, 0);
                var plugin = new LasPlugin();
                var line = new Las2Line(las.Port);
                Assert.True(plugin.CheckSupport(line.Read()));
                var device = (LASDevice)plugin.GetPeripheralDevice(line, "LAS_1");
                try
                {
                    line.Open();
                    // Once identified the sampler is configured and reset (state Reset reported, the reset stage over).
                    Assert.True(SpinWait.SpinUntil(() => Frames(las).Any(d => d[0] == DataProcessing.ConfigurationFrameId)
                        && device.LasModel.Status.DeviceState == (int)SamplerStateId.Reset && device.LasModel.Status.DeviceStage == 0, 20000), "configured");

                    var mode = device.Modes.Single();
                    mode.CheckSampling = true;
                    mode.SampleVolume = 1;
                    var settings = new LASSettings(device) { VialNumber = 3, StartChannel = 1, AnalysisTime = 1 };
                    settings.LasModeState.Mode = mode.MethodId;

                    line.IsBusy = true;
                    device.LasModel.Configuration.MinVialNumber = 1;
                    device.LasModel.Configuration.MaxVialNumber = 60;
                    Assert.Throws<Welnovel.PeripheryPlugin.Common.PeripheryException>(() => device.GetStages(new LASSettings(device) { VialNumber = 61 }));
                    var stage = device.GetStages(settings).First();

                    device.Start();
                    var run = System.Threading.Tasks.Task.Run(() => device.Execute(stage));

                    Assert.True(run.Wait(30000), "injected");
                    Assert.Equal(PeripheralExecutionResult.Success, run.Result.Result);
                    Assert.True(line.Started);
                    Assert.Contains(Frames(las), d => d[0] == DataProcessing.MethodFrameId);
                    Assert.Equal(3, device.LasModel.Mode.VialNumber);
                    line.Started = false;
                    Assert.Equal(PeripheralExecutionResult.Success, device.Execute(device.GetStages(settings).Last()).Result);

                    // A programmable mode: washing, then the analysis start the sampler waits at for the injection.
                    var program = device.ProgModes.Single();
                    program.Commands.Add(new WashingInPortCommand("wash", "1"));
                    program.Commands.Add(new StartAnalysisCommand("start", "2"));
                    settings.LasModeState.IsProgMode = true;
                    settings.LasModeState.ProgMode = program.MethodId;
                    run = System.Threading.Tasks.Task.Run(() => device.Execute(device.GetStages(settings).First()));
                    Assert.True(run.Wait(30000), "programmable mode injected");
                    Assert.Equal(PeripheralExecutionResult.Success, run.Result.Result);
                    Assert.True(line.Started);

                    // Service test and diagnostics, as the Service tab sends them.
                    device.CommandToManager(CommandId.RunTest, new byte[] { 1, 2, 0, 0 });
                    // The tests asked for are run; a part at fault fails its test and the common result.
                    las.Faults.Add("TouchSensor");
                    device.LasModel.StartDiagnostics.XAxiTest = device.LasModel.StartDiagnostics.TouchSensorTest = true;
                    device.CommandToManager(CommandId.Diagnostics);
                    Assert.True(SpinWait.SpinUntil(() => device.LasModel.DiagnosticResults.XAxiTestResult, 10000), "diagnosed");
                    Assert.False(device.LasModel.DiagnosticResults.TouchSensorTestResult);
                    Assert.False(device.LasModel.DiagnosticResults.DeviceCommonTestResult);
                    Assert.False(device.LasModel.DiagnosticResults.YAxiTestResult);
                    Assert.True(SpinWait.SpinUntil(() => Frames(las).Any(d => d.SequenceEqual(new byte[] { DataProcessing.TestFrameId, 1, 2, 0, 0 })), 10000), "tested");
                }
                finally
                {
                    device.Stop();
                    device.Dispose();
                    line.Close();
                    try { System.IO.Directory.Delete(System.IO.Path.Combine(Welnovel.PeripheryPlugin.Common.StorageHelper.LogPath, "LAS_1"), true); }
                    catch (Exception) { }
                }
            }
        }

        /// <summary>A vial table: single vials and ranges (also downwards), separated by ';'.</summary>
        [Fact]
        public void VialTablesListSingleVialsAndRanges()
        {
            var table = VialItemsHelper.ConstructFromString("1;3-5;9-7");
            Assert.Equal(new[] { 1, 3, 4, 5, 9, 8, 7 }, table.SelectMany(v => v.Vials));
            Assert.Equal("1;3-5;9-7", table.ToVialsString());
            Assert.Null(VialItemsHelper.ConstructFromString("none"));
        }
    }
}
