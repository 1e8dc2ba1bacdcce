using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Periphery.TDS2;
using Welnovel.Tds2.Device;
using Xunit;

namespace Welnovel.OtherPeriphery.Tests
{
    /// <summary>
    /// The Panel's side of a TDS2 on loopback: its direct channel (as DirectPeripheralChannel hands the bytes on)
    /// and the master (as PeripheralMaster serves a chromatograph whose start channel 1 goes into analysis when
    /// the TDS2 asks for the start).
    /// </summary>
    internal class Tds2Line : IPeripheralCommunication, IDirectPeripheralChannel, IPeripheralMaster, IPeripheralMasterParamsSupport, IPeripheralStorage
    {
        private readonly TcpClient _client;
        public readonly List<Param> MasterParams = new List<Param>();
        public readonly List<int> SuperReady = new List<int>();
        public string SerialNumber;
        public volatile int GcStage;

        public Tds2Line(TcpClient client) { _client = client; }

        public void Open()
        {
            new Thread(() =>
            {
                var buffer = new byte[4096];
                int read;
                try { while ((read = _client.GetStream().Read(buffer, 0, buffer.Length)) > 0) DataReceived?.Invoke(buffer.Take(read).ToArray()); }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
            ConnectedStateChanged?.Invoke(this, true);
        }

        public IPeripheralChannel Channel => this;
        public IPeripheralMaster Master => this;
        public event Action<byte[]> DataReceived;
        public void SendData(byte[] data) => _client.GetStream().Write(data, 0, data.Length);
        public bool IsConnected => _client.Connected;
        public string Name => "127.0.0.1:2019";
        public event Action<IPeripheralChannel, bool> ConnectedStateChanged;
        public event Action<IPeripheralChannel> Disconnecting;
        public IPeripheralPlugin Owner => null;
        public void Reset() { }
        public void SetSerialNumber(string serialNumber) => SerialNumber = serialNumber;

        public bool StartAnalysis(int startChannel, IPeripheralDevice device)
        {
            GcStage = (int)Welnovel.Panel.Common.Primitives.InstrumentStage.Analysis;
            return true;
        }

        public void StopAnalysis(int startChannel) { }
        public int GetInletsCount() => 1;
        public bool GetIsGcConnected() => false;
        public int GetStartChannelsCount() => 1;
        public int GetStage(int startChannel) => GcStage;
        public double GetStageTime(int startChannel) => 0;
        public double GetAnalysisTime(int startChannel) => 30;
        public IPeripheralStorage Storage => this;
        public IPeripheralSchedulerControl Scheduler => null;
        public void SetSuperReady(int startChannel, int val) { lock (SuperReady) SuperReady.Add(val); }
        public int GetDeviceNumber(IPeripheralDevice device) => 1;

        public T AddParam<T>(string deviceId, int number, string paramId, Func<string, int, string, ParamInfo, T> factory) where T : Param
        {
            var param = factory(deviceId, number, paramId, null);
            lock (MasterParams) MasterParams.Add(param);
            return param;
        }

        public void RemoveParam(Param param) { lock (MasterParams) MasterParams.Remove(param); }

        private readonly Dictionary<string, string> _items = new Dictionary<string, string>();
        public string this[string id] { get => _items.TryGetValue(id, out var v) ? v : string.Empty; set => _items[id] = value; }
        public event Action<IPeripheralStorage> Saving;
        public List<SerializableKeyValuePair<string, string>> Items => _items.Select(i => new SerializableKeyValuePair<string, string>(i.Key, i.Value)).ToList();
    }

    /// <summary>A TDS2 stand-in, the Panel's connection to it and the device its plugin makes of it.</summary>
    internal class Tds2Session : IDisposable
    {
        public readonly Tds2Device Tds2 = new Tds2Device { MinuteSeconds = 2 };
        public readonly TcpClient Client = new TcpClient();
        public readonly Tds2Line Line;
        public readonly TdsDevice Device;
        public readonly TdsPlugin Plugin;

        public Tds2Session()
        {
            Tds2.Start(IPAddress.Loopback, 0);
            Client.Connect(IPAddress.Loopback, Tds2.Port);
            // The channel as DirectPeripheralManager hands it to the plugin once it has identified the TDS2
            // (Welnovel.Panel.Logic.Tests SchedulerTests).
            Plugin = (TdsPlugin)PeripheralPluginManager.Instance[TdsPlugin.ID];
            Line = new Tds2Line(Client);
            Device = (TdsDevice)Plugin.GetPeripheralDevice(Line, "Tds2Test" + Guid.NewGuid().ToString("N"));
            Line.Open();
            WaitFor(() => Line.SerialNumber == Tds2.SerialNumber && Device.Version == "TDA 2.0", "all parameters loaded");
        }

        public static void WaitFor(Func<bool> condition, string what, int seconds = 30)
        {
            var until = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                Assert.True(DateTime.Now < until, "timed out waiting for " + what);
                Thread.Sleep(50);
            }
        }

        /// <summary>A mode made as Welnovel.Periphery.TDS2.UI's mode tab adds one (from the TDS2's values), and the scheduler settings of one analysis in it.</summary>
        public TdsSettings Settings(TdsWorkMode mode, int tube = 1)
        {
            var tdsMode = new TdsMode { Name = mode.ToString() };
            tdsMode.UpdateParams(Device.Instrument.AllParams);
            tdsMode.Mode = mode;
            tdsMode.TimeED = 0.5;
            tdsMode.TimeEA = 1;
            tdsMode.TimeEC = 0.5;
            tdsMode.Params["TDSA", 1, "TimeA"].Assigned = 0.5;
            Device.Instrument.Modes.Add(tdsMode);
            var settings = (TdsSettings)Plugin.GetPeripheralSettings(Device);
            settings.StartChannel = 1;
            settings.Internal.Mode = tdsMode.Id;
            settings.Internal.Tube1 = tube;
            return settings;
        }

        /// <summary>Runs the pre-stage and the stage of one analysis, as the scheduler's analysis task does.</summary>
        public PeripheralStageExecutionResult[] Run(TdsSettings settings)
        {
            return Device.GetPreStages(settings).Concat(Device.GetStages(settings)).Select(stage => Device.Execute(stage)).ToArray();
        }

        public void Dispose()
        {
            Device.Dispose();
            Client.Close();
            Tds2.Dispose();
            var log = Path.Combine(DiagnosticLog.BinaryLogFolder, DiagnosticLog.CorrectFileName(GlobalFlagsManager.Instance["ProfileName"] ?? ""), "TDS2_LOG_" + Device.Id);
            if (Directory.Exists(log)) Directory.Delete(log, true);
        }
    }

    [Collection("Tds2")]
    public class Tds2AnalysisTests
    {
        /// <summary>
        /// An analysis: the pre-stage waits for the idle TDS2, sends the mode with the tube of the settings and
        /// waits until it is prepared and ready (its trigger tells the chromatograph); the stage starts it, the
        /// injection starts the chromatograph and the stage ends with its analysis. The next analysis takes the
        /// next tube, as the vial info shows.
        /// </summary>
        [Fact]
        public void AnalysisDesorbsTheTubeOfTheSettingsIntoTheChromatograph()
        {
            using (var session = new Tds2Session())
            {
                var settings = session.Settings(TdsWorkMode.Analysis, 7);
                session.Device.Start();

                var results = session.Run(settings);

                Assert.All(results, r => Assert.Equal(PeripheralExecutionResult.Success, r.Result));
                Assert.Equal(new[] { 7 }, session.Tds2.Tubes);
                Assert.Equal((int)Welnovel.Panel.Common.Primitives.InstrumentStage.Analysis, session.Line.GcStage);
                lock (session.Line.SuperReady) Assert.Contains(1, session.Line.SuperReady);

                var next = (TdsSettings)session.Plugin.GetPeripheralSettings(session.Device);
                session.Device.Increment(settings, next);
                Assert.Equal(new[] { "8" }, session.Plugin.GetCurrentVialInfo(next).Params);
            }
        }

        /// <summary>
        /// Conditioning and trap cleaning need no analysis, and two analyses run in parallel take the TDS2 one
        /// after another: the second waits at its pre-stage until the first has released the device.
        /// </summary>
        [Fact]
        public void ConditioningAndTrapCleaningRunInParallelAnalysesOneAfterTheOther()
        {
            using (var session = new Tds2Session())
            {
                Assert.Equal(2, session.Device.MaxParallelsCount);
                var conditioning = session.Settings(TdsWorkMode.Conditioning);
                var cleaning = session.Settings(TdsWorkMode.TrapCleaning);
                session.Device.Start();

                Assert.Equal(PeripheralExecutionResult.Success, session.Device.Execute(session.Device.GetPreStages(conditioning).Single()).Result);
                var second = Task.Run(() => session.Run(cleaning));
                Thread.Sleep(2000);
                Assert.False(second.IsCompleted);
                var first = session.Device.Execute(session.Device.GetStages(conditioning).Single());

                Assert.Equal(PeripheralExecutionResult.NoAnalysis, first.Result);
                Assert.Equal(new[] { PeripheralExecutionResult.Success, PeripheralExecutionResult.NoAnalysis }, second.Result.Select(r => r.Result).ToArray());
                Assert.Empty(session.Tds2.Tubes);
                Assert.Equal(0, session.Line.GcStage);
            }
        }

        /// <summary>The trap test and the annealing of the trap desorb into the chromatograph like an analysis.</summary>
        [Fact]
        public void TrapTestAndAnnealingStartTheChromatograph()
        {
            using (var session = new Tds2Session())
            {
                session.Device.Start();
                foreach (var mode in new[] { TdsWorkMode.TrapTest, TdsWorkMode.Annealing })
                {
                    session.Line.GcStage = 0;
                    Assert.All(session.Run(session.Settings(mode)), r => Assert.Equal(PeripheralExecutionResult.Success, r.Result));
                    Assert.NotEqual(0, session.Line.GcStage);
                }
                var journal = session.Tds2.Journal.Values.SelectMany(l => l).ToArray();
                Assert.Contains(journal, l => l.EndsWith("Этап 18"));
                Assert.Contains(journal, l => l.EndsWith("Этап 21"));
            }
        }

        /// <summary>
        /// A mode whose allowed leak is below what the TDS2 measures fails its tightness check: the TDS2's alarm
        /// ends the stage as an equipment failure with the alarm's text.
        /// </summary>
        [Fact]
        public void TightnessAlarmEndsTheAnalysisAsAnEquipmentFailure()
        {
            using (var session = new Tds2Session())
            {
                var settings = session.Settings(TdsWorkMode.Analysis);
                session.Device.Instrument.Modes.Last().Params["TDSA", 1, "Leak"].Assigned = 0.1;
                session.Device.Start();

                var result = session.Run(settings).Last();

                Assert.Equal(PeripheralExecutionResult.EquipmentFailure, result.Result);
                Assert.Contains("Нет герметичности", result.MessageParams.Select(p => p.ToString()));
            }
        }
    }

    [Collection("Tds2")]
    public class Tds2ServiceTests : IFirmwareService, IPopupMessageService, IFileNameService
    {
        private string _firmwareFile;

        /// <summary>
        /// The firmware of a module is uploaded sector by sector as the module asks for them; the module then
        /// reports the version of the new image.
        /// </summary>
        [Fact]
        public void FirmwareIsUploadedToTheModuleThatThenReportsItsNewVersion()
        {
            _firmwareFile = Path.GetTempFileName();
            File.WriteAllText(_firmwareFile, "TDA handler module 1.1\n" + new string('x', 700));
            FirmwareServiceProvider.Register(this);
            try
            {
                using (var session = new Tds2Session())
                {
                    Tds2Session.WaitFor(() => { lock (session.Line.MasterParams) return session.Line.MasterParams.Count(p => p is TdsFirmwareParam) == 6; }, "firmware params");
                    Param version;
                    lock (session.Line.MasterParams) version = session.Line.MasterParams.Single(p => p.Id.DeviceId == "TDSAARM" && p.Id.ParamId == "Version");
                    Assert.Equal("TDA handler module 1.0", version.Measured);

                    session.Device.Upload(version);

                    Tds2Session.WaitFor(() => (string)version.Measured == "TDA handler module 1.1", "new version");
                    Assert.Equal("TDA power module 1.0", session.Device.Instrument.Firmwares.Single(f => f.DeviceId == "PM").Version);
                }
            }
            finally
            {
                File.Delete(_firmwareFile);
            }
        }

        /// <summary>
        /// The diagnostic log of the connection is written, and the TDS2's own journal is listed, downloaded into
        /// the log folder and deleted.
        /// </summary>
        [Fact]
        public void JournalFilesAreListedDownloadedAndDeleted()
        {
            // The Panel's dispatcher (one GUI thread) keeps the list's updates in order.
            var gui = new BlockingCollection<Action>();
            var thread = new Thread(() => { foreach (var action in gui.GetConsumingEnumerable()) action(); }) { IsBackground = true };
            thread.Start();
            PanelThreadHelper.InitDispatcher(action => action(), gui.Add);
            try
            {
                using (var session = new Tds2Session())
                {
                    var file = session.Tds2.Journal.Keys.Single();
                    var downloaded = Path.Combine(DiagnosticLog.BinaryLogFolder, "TDSA_DOWNLOADED", file);
                    Assert.True(Directory.Exists(Path.Combine(DiagnosticLog.BinaryLogFolder, DiagnosticLog.CorrectFileName(GlobalFlagsManager.Instance["ProfileName"] ?? ""), "TDS2_LOG_" + session.Device.Id)));

                    session.Device.Instrument.UpdateLogFiles();
                    Tds2Session.WaitFor(() => session.Device.Instrument.LogFiles.SequenceEqual(new[] { file }), "journal files");
                    session.Device.Instrument.DownloadFile(file);
                    Tds2Session.WaitFor(() => File.Exists(downloaded) && File.ReadAllText(downloaded).Contains("Включение"), "journal downloaded");
                    File.Delete(downloaded);
                    if (!Directory.EnumerateFileSystemEntries(Path.GetDirectoryName(downloaded)).Any()) Directory.Delete(Path.GetDirectoryName(downloaded));
                    session.Device.Instrument.DeleteFile(file);
                    session.Device.Instrument.UpdateLogFiles();
                    Tds2Session.WaitFor(() => session.Device.Instrument.LogFiles.Count == 0, "journal deleted");
                }
            }
            finally
            {
                PanelThreadHelper.InitDispatcher(action => action(), action => PanelThreadHelper.QueueUserWorkItem(action));
                gui.CompleteAdding();
            }
        }

        public IPopupMessageService MessageService => this;
        public IFileNameService FileService => this;
        public IEditService EditService => null;
        public void ShowMessage(string message, string[] messageParams, uint color) { }
        public string GetFileName(string subdir, string title) => _firmwareFile;
    }
}
