using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Welnovel.Panel.Common.Primitives;
using Welnovel.Panel.MelsaNia;
using Welnovel.Panel.MelsaNia.Communication;
using Welnovel.Panel.MelsaNia.Model;
using Welnovel.Panel.Peripheral.Common;
using Xunit;
using PacketSerializer = Welnovel.Panel.MelsaNia.Helpers.PacketSerializer;
using ZensaTiaDevice = ZensaTia.Peripheral.Device;
using ZensaTiaPlugin = ZensaTia.Peripheral.Plugin;
using ZensaTiaSettings = ZensaTia.Peripheral.Settings;
using SamplerMode = ZensaTia.Peripheral.SamplerMode;

namespace Welnovel.OtherPeriphery.Tests
{
    /// <summary>The Panel's side of a directly connected ZensaTia: project storage, GC stage and the frames sent.</summary>
    internal class ZensaTiaLine : IPeripheralMaster, IPeripheralCommunication, IPeripheralChannel
    {
        public readonly Storage ProjectStorage = new Storage();
        public readonly List<byte[]> Sent = new List<byte[]>();
        public int Stage;
        public bool StartAnalysis(int startChannel, IPeripheralDevice device) => true;
        public int GetStage(int startChannel) => Stage;
        public void StopAnalysis(int startChannel) { }
        public int GetInletsCount() => 1;
        public bool GetIsGcConnected() => true;
        public int GetStartChannelsCount() => 1;
        public double GetStageTime(int startChannel) => 0;
        public double GetAnalysisTime(int startChannel) => 0;
        public IPeripheralStorage Storage => ProjectStorage;
        public IPeripheralSchedulerControl Scheduler => null;
        public void SetSuperReady(int startChannel, int val) { }
        public int GetDeviceNumber(IPeripheralDevice device) => 1;
        public IPeripheralChannel Channel => this;
        IPeripheralMaster IPeripheralCommunication.Master => this;
        /// <summary>
        /// Never raised: no replies come back, and the test checks only the frames sent.
        /// </summary>
        public event Action<byte[]> DataReceived { add { } remove { } }
        public void SendData(byte[] data) { lock (Sent) Sent.Add(data); }
        public bool IsConnected => true;
        /// <summary>
        /// Matches the address passed to GetRequest in the test.
        /// </summary>
        public string Name => "127.0.0.1:2010";
        public event Action<IPeripheralChannel, bool> ConnectedStateChanged { add { } remove { } }
        public IPeripheralPlugin Owner => null;
        public void Reset() { }
    }

    public class ZensaTiaTests
    {
        /// <summary>
        /// A packet is serialized, then framed by the encoder.
        /// </summary>
        private static byte[] Frame(IPacket packet)
        {
            var stream = new MemoryStream();
            new PacketSerializer().Serialize(stream, packet);
            var encoded = new ProtocolEncoder().EncodePacket(new ArraySegment<byte>(stream.ToArray()));
            // The encoded segment may sit inside a larger array, so only its Offset and Count
            // bytes are copied.
            return encoded.Array.Skip(encoded.Offset).Take(encoded.Count).ToArray();
        }

        /// <summary>(sampler, control value) of each action frame sent, in order.</summary>
        private static List<string> Actions(IEnumerable<byte[]> frames)
        {
            // One action packet per sampler number, so the serializer knows each of them.
            var numbers = (AutoSamplerNumber[])Enum.GetValues(typeof(AutoSamplerNumber));
            var serializer = new PacketSerializer(numbers.Select(n => (IPacket)new AsActionNotificationPacket { AutoSampler = n }).ToArray());
            var actions = new List<string>();
            var encoder = new ProtocolEncoder
            {
                PacketReaded = bytes =>
                {
                    // Called once per whole packet; packets other than actions are skipped.
                    using (var stream = new MemoryStream(bytes.Array, bytes.Offset, bytes.Count))
                        if (serializer.Deserialize(stream) is AsActionNotificationPacket action)
                            actions.Add(action.AutoSampler + " " + action.ControlValue);
                }
            };
            // All frames go through one encoder, so a packet split over two frames still decodes.
            foreach (var frame in frames)
                encoder.AddBytes(new ArraySegment<byte>(frame));
            return actions;
        }

        /// <summary>
        /// The plugin asks for the autosampler configuration and takes the device that answers it; the
        /// row's mode is copied to the sampler with the vial, and the sequence runs until the GC injects.
        /// </summary>
        [Fact]
        public void ZensaTiaIsKnownByItsConfigurationAnswerAndRunsTheRowsModeOnItsVial()
        {
            Assert.IsType<ZensaTiaPlugin>(PeripheralPluginManager.Instance[ZensaTiaPlugin.ID]);
            var plugin = new ZensaTiaPlugin();
            Assert.Equal(Frame(new AsGetConfigurationInformation()), plugin.GetRequest("127.0.0.1:2010"));
            // A packet of another kind is not taken as support.
            Assert.False(plugin.CheckSupport(Frame(new InstrumentInformationRequestPacket())));
            Assert.True(plugin.CheckSupport(Frame(new AsGetConfigurationInformation { FrontAutosampler = (byte)AutosamplerType.FL1092T_A })));

            // The GC is already in Analysis, so the sequence finds the injection done and ends.
            var line = new ZensaTiaLine { Stage = (int)InstrumentStage.Analysis };
            var device = (ZensaTiaDevice)plugin.GetPeripheralDevice(line, "zt1");
            var mode = new SamplerMode();
            // Three washes here must reach the sampler, as checked below.
            mode["SampleWash"].SetValue(3);
            device.Modes.Add(mode);
            var settings = (ZensaTiaSettings)plugin.GetPeripheralSettings(device);
            settings.VialNumber = 5;
            settings.Volume = 1;
            // The row picks its mode by Id.
            settings.Internal.ModeId = mode.Id;

            var stage = device.GetStages(settings).Single();
            device.Start();
            var result = device.Execute(stage);

            Assert.Equal(PeripheralExecutionResult.Success, result.Result);
            Assert.Equal("ZensaTia.Peripheral_Sampling", stage.StageId);
            Assert.Equal(3, device.Autosampler.SampleWashes);
            Assert.Equal(5, device.Autosampler.FirstSample);
            // The order counts: front sampler first, then the sequence control, then the front
            // sampler again.
            Assert.Equal(new[] { "Front 2", "SequenceControl 2", "SequenceControl 3", "Front 3" }, Actions(line.Sent));
        }

        /// <summary>Modes are kept in the project when it is saved and come back with the device; a row without a mode is refused.</summary>
        [Fact]
        public void ZensaTiaModesAreSavedWithTheProjectAndARowWithoutModeIsRefused()
        {
            var plugin = new ZensaTiaPlugin();
            var line = new ZensaTiaLine();
            var device = (ZensaTiaDevice)plugin.GetPeripheralDevice(line, "zt1");
            var mode = new SamplerMode { Name = "Wash twice" };
            mode["SampleWash"].SetValue(2);
            device.Modes.Add(mode);

            line.ProjectStorage.Save();
            // A device asked for again under the same name reads its modes back from the saved
            // project.
            var restored = ((ZensaTiaDevice)plugin.GetPeripheralDevice(line, "zt1")).Modes[mode.Id];

            Assert.Equal("Wash twice", restored.Name);
            Assert.Equal(2, restored["SampleWash"].GetValue(0));
            var settings = plugin.GetPeripheralSettings(device);
            settings.VialNumber = 7;
            // The row has no mode; the refusal names the vial, 7.
            Assert.Contains("7", Assert.Throws<Exception>(() => device.GetStages(settings)).Message);
        }
    }
}
