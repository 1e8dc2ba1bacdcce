using System;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives;
using Welnovel.Panel.PM2;
using Welnovel.Pm2.Device;
using Xunit;
using static Welnovel.Panel.Drivers.Tests.Pm3Tests;

namespace Welnovel.Panel.Drivers.Tests
{
    public class Pm2Tests
    {
        /// <summary>Connects the PM2 driver the Panel finds by id to a stand-in on a free loopback port.</summary>
        private static IInstrument2 Connect(Pm2Device device)
        {
            device.Start(IPAddress.Loopback, 0);
            var plugin = PluginFactory.Panels["PM2"];
            var connection = ConnectionParameters.Deserialize(plugin.DefaultConnectionParameters);
            Assert.Equal(4001, connection.Port);
            connection.Address = Loopback;
            connection.Port = device.Port;
            var instrument = (IInstrument2)plugin.GetInstrument();
            // As the profile does: detector scale and columns are kept in the instrument settings.
            instrument.Initialize(new InstrumentSettings());
            instrument.Connect(connection.Serialize());
            WaitFor(() => instrument.IsConnected && instrument.IsAllParamsLoaded, "connected and all params loaded");
            return instrument;
        }

        private static bool Sent(Pm2Device device, Func<byte[], bool> frame)
        {
            // Received is locked while it is enumerated, because frames are added to it as they
            // arrive.
            lock (device.Received) return device.Received.Any(frame);
        }

        [Fact]
        public void ConnectsIdentifiesAndFollowsStateAndDetectorSamples()
        {
            using (var device = new Pm2Device())
            {
                var instrument = Connect(device);
                try
                {
                    // SetTime and the data requests go out once the first packet has come in.
                    Assert.True(Sent(device, f => f[1] == 0x40 && f[2] == 6));
                    Assert.True(Sent(device, f => f[1] == 0x40 && f[2] == 3 && f[3] == 0));
                    WaitFor(() => instrument.SerialNumber == "20001", "serial number");
                    Assert.Equal("K2000M", instrument.Model);
                    Assert.Equal("v2.15", instrument.Version);
                    Assert.Contains(((IInstrument)instrument).GetVersions(), v => v.Version == "v1.20");
                    WaitFor(() => instrument.Stage[0] == InstrumentStage.ReadyAnalysis, "ready");

                    var signal = instrument.Params.FirstOrDefault(p => p.Id.DeviceId == "FID" && p.Id.DeviceNumber == 1 && p.Id.ParamId == "S");
                    Assert.NotNull(signal);
                    // Waits for a full block of four equal positive samples before the signal is
                    // changed.
                    WaitFor(() => signal.Measured is double[] values && values.Length == 4 && values.All(v => v > 0 && v == values[0]), "detector samples");
                    var first = ((double[])signal.Measured)[0];
                    // The sample 0x55AA5 travels as 55 AA 5x: both frame bytes are escaped on the wire.
                    device.Signal = 0x55AA5;
                    WaitFor(() => ((double[])signal.Measured)[0] > first, "escaped sample read");
                    // Before Start the samples are not marked as analysis.
                    Assert.False((bool)instrument.Params.First(p => p.Id.DeviceId == "FID" && p.Id.ParamId == "M").Measured);
                }
                finally
                {
                    instrument.Disconnect();
                }
            }
        }

        [Fact]
        public void StartsSendsTheMethodStopsAndKeepsAlive()
        {
            using (var device = new Pm2Device())
            {
                var instrument = Connect(device);
                try
                {
                    // Handlers go on before Start so neither event is missed.
                    int started = 0, stopped = 0;
                    instrument.Started += (sender, args) => started = args.StartChannel;
                    instrument.Stopped += (sender, args) => stopped = args.StartChannel;
                    instrument.Start(1);
                    WaitFor(() => started == 1 && instrument.IsOnAnalysis(1), "started");
                    WaitFor(() => instrument.Stage[0] == InstrumentStage.Analysis, "analysis");
                    Assert.True(Sent(device, f => f[1] == 0x40 && f[2] == 7 && f[3] == 0), "start command");
                    WaitFor(() => (bool)instrument.Params.First(p => p.Id.DeviceId == "FID" && p.Id.ParamId == "M").Measured, "samples marked as analysis");

                    var events = instrument.RunMethod(1);
                    Assert.True(events.All(e => e.WaitOne(10000)), "method confirmed");
                    Assert.True(Sent(device, f => f[1] == 0x42), "method packet");

                    instrument.Stop(1);
                    WaitFor(() => stopped == 1 && !instrument.IsOnAnalysis(1), "stopped");
                    Assert.True(Sent(device, f => f[1] == 0x40 && f[2] == 1 && f[3] == 0), "stop command");

                    // Alive every second, chromatograph alive every five with the session seconds.
                    WaitFor(() => Sent(device, f => f[1] == 0x00) && Sent(device, f => f[1] == 0x7F), "keep-alive");
                }
                finally
                {
                    instrument.Disconnect();
                }
            }
        }

        [Fact]
        public void MethodLoadedToRunIsAppliedKeptAndFollowedByTheSignal()
        {
            using (var device = new Pm2Device())
            {
                var instrument = Connect(device);
                try
                {
                    var signal = instrument.Params.First(p => p.Id.DeviceId == "FID" && p.Id.ParamId == "S");
                    Assert.True(signal.Info.Category.HasFlag(ParamCategory.IsChannel));
                    WaitFor(() => signal.Measured is double[] values && values[0] > 0, "samples");
                    var before = ((double[])signal.Measured)[0];

                    // The first gas's value (Iso, the first step of its program) goes to 30 in the method loaded to run.
                    var xml = Regex.Replace(instrument.GetModeXml(ModeType.Method), "(<Device Id=\"Gas\" Number=\"1\">.*?<Param Id=\"Iso\" Value=\")[^\"]*", "${1}30");
                    instrument.SetModeXml(ModeType.Run, xml);
                    var iso = instrument.Params.First(p => p.Id.DeviceId == "Gas" && p.Id.DeviceNumber == 1 && p.Id.ParamId == "Iso");
                    // Iso holds a sequence with one value per program step, and only the first
                    // step is checked.
                    Assert.Equal(30.0, ((System.Collections.IEnumerable)iso.Assigned).Cast<object>().Select(Convert.ToDouble).First());
                    // As MethodLoader does when it runs the method: the method packet goes out.
                    Assert.True(instrument.RunMethod(1).All(e => e.WaitOne(10000)), "method confirmed");
                    WaitFor(() => ((double[])signal.Measured)[0] > before, "signal follows the method the instrument keeps");

                    instrument.Start(1);
                    // The baseline is taken right after Start. A peak must exceed twice this
                    // value.
                    var baseline = ((double[])signal.Measured)[0];
                    WaitFor(() => ((double[])signal.Measured).Any(v => v > baseline * 2), "peak during the analysis");
                }
                finally
                {
                    instrument.Disconnect();
                }
            }
        }

        [Fact]
        public void TapsBlockIsBuiltFromItsStateAndItsMethodIsSent()
        {
            using (var device = new Pm2Device { Taps = true })
            {
                var instrument = Connect(device);
                try
                {
                    WaitFor(() => instrument.Params.Any(p => p.Id.DeviceId == "SamplingValve" && Equals(p.Measured, 120.5)), "sampling valve temperature");
                    Assert.Contains(instrument.Params, p => p.Id.DeviceId == "Methanizer");
                    // With taps the TT device is not built at all.
                    Assert.DoesNotContain(instrument.Params, p => p.Id.DeviceId == "TT");

                    instrument.RunMethod(1);
                    // The taps method of channel 0 goes out with the run method.
                    WaitFor(() => Sent(device, f => f[1] == 0x87 && f[2] == 0), "taps method sent");
                }
                finally
                {
                    instrument.Disconnect();
                }
            }
        }

        [Fact]
        public void MethanizerPowerLimitIsKeptAndSentWithTheConfiguration()
        {
            using (var device = new Pm2Device { Taps = true, DeviceType = Pm2DeviceType.ModK7000Stream })
            {
                var instrument = Connect(device);
                try
                {
                    Param Methanizer(string id) => instrument.Params.First(p => p.Id.DeviceId == "Methanizer" && p.Id.ParamId == id);
                    WaitFor(() => instrument.Params.Any(p => p.Id.DeviceId == "Methanizer" && p.Id.ParamId == "PowerLimit"), "methanizer");
                    Methanizer("PowerLimit").Assigned = 50;
                    Methanizer("InputPower").Assigned = 7;
                    // 7 at 50% gives 3; the limit stays as set.
                    Assert.Equal(3, Convert.ToInt32(Methanizer("OutPower").Assigned));
                    Assert.Equal(50, Convert.ToInt32(Methanizer("PowerLimit").Assigned));

                    ((IInstrument)instrument).RunConfig();
                    // The methanizer's heater is entry 7 of the power packet: nominal power, then limit.
                    WaitFor(() => Sent(device, f => f[1] == 0x5D && f[16] == 7 && f[17] == 50), "methanizer power sent");
                }
                finally
                {
                    instrument.Disconnect();
                }
            }
        }

        [Fact]
        public void ActivationCodeIsRefusedAndProtectionStays()
        {
            using (var device = new Pm2Device { Protected = true })
            {
                var instrument = Connect(device);
                try
                {
                    var protection = (IProtectionSupport)instrument;
                    WaitFor(() => protection.IsProtectionActive, "protection reported");
                    var trial = (ITrialSupport)instrument;
                    var required = 0;
                    trial.PasswordRequired += support => Interlocked.Increment(ref required);

                    trial.SendPassword("12345678");
                    // The code goes out as its four bytes reversed, then the configuration is saved.
                    WaitFor(() => Sent(device, f => f[1] == 0x40 && f[2] == 19 && f.Skip(3).SequenceEqual(Enumerable.Reverse(BitConverter.GetBytes(12345678u)))), "activation code sent");
                    // After the refusal the password is asked for again, exactly once.
                    WaitFor(() => required == 1, "password asked again");
                    WaitFor(() => Sent(device, f => f[1] == 0x40 && f[2] == 11), "configuration saved");
                    // A refused code leaves protection on.
                    Assert.True(protection.IsProtectionActive);
                }
                finally
                {
                    instrument.Disconnect();
                }
            }
        }
    }
}
