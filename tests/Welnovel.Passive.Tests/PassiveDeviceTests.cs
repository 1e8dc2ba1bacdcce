using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Welnovel.Panel.Common;
using Welnovel.Panel.Profile;
using Welnovel.Passive.Device;
using Welnovel.Pm3.Device;
using Xunit;

namespace Welnovel.Passive.Tests
{
    using Profile = Welnovel.Panel.Profile.Profile;

    /// <summary>
    /// A profile of the PM3 stand-in with every passive device on a chromatograph's line: each device stand-in
    /// on the AUX port of a PM3 stand-in, the profile's external connection on that stand-in's line port. It is
    /// connected once through the profile manager, which hands each device to the plugin that
    /// PassiveDevicesPluginManager finds. (Switching the active profile writes to the globals server, which
    /// Mono cannot reach, so the tests share one.)
    /// </summary>
    public sealed class Lines : IDisposable
    {
        private static readonly Dictionary<string, string> Plugins = new Dictionary<string, string>
        {
            ["vympel"] = "Welnovel.Panel.PassiveDevices.ThermoHygrometerVympel",
            ["thermohygrometer"] = "Welnovel.Panel.PassiveDevices.Thermohygrometer",
            ["filer"] = "Welnovel.Panel.PassiveDevices.FilerRegenerationDevice",
            ["pyrolytic"] = "Welnovel.Panel.PassiveDevices.PyrolyticEvaporator",
            ["gauge"] = "Welnovel.Panel.PassiveDevices.DigitalPressureGaugeDM5002M",
            ["aquatrace"] = "Welnovel.Panel.PassiveDevices.AquaTraceTransmitter",
            ["nitrogen"] = "Welnovel.Panel.PassiveDevices.NitrogenGenerator",
            ["nitrogenhplc"] = "Welnovel.Panel.PassiveDevices.NitrogenGeneratorHplc",
            ["namur"] = "Namur",
            ["hydrogen"] = "HydrogenGenerator",
        };

        public readonly Pm3Device Instrument = new Pm3Device();
        public readonly Dictionary<string, PassiveDevice> Devices = new Dictionary<string, PassiveDevice>();
        private readonly List<Pm3Device> _relays = new List<Pm3Device>();
        /// <summary>
        /// Random names keep a fixture from sharing a profile name or a temp folder with another.
        /// </summary>
        public readonly Profile Profile = new Profile { Name = "Passive" + Guid.NewGuid().ToString("N"), Id = "PM3" };
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "Passive" + Guid.NewGuid().ToString("N"));

        public Lines()
        {
            // Ten relays, their devices and the instrument all start at once. A higher pool
            // minimum lets their work run without waiting for the pool to grow.
            ThreadPool.SetMinThreads(64, 64);
            Directory.CreateDirectory(_folder);
            // This is set before connecting, so the files the profile writes go under the temp
            // folder.
            Welnovel.Chromatogram.Project.Helpers.Analytic3DataPath.TmpRoot = _folder;
            // Connection.Address holds the loopback bytes read as a UInt32 in machine byte order.
            var loopback = BitConverter.ToUInt32(IPAddress.Loopback.GetAddressBytes(), 0);
            // Port 0 lets the system pick a port, so Instrument.Port is read only after Start.
            Instrument.Start(IPAddress.Loopback, 0);
            Profile.Connection.Address = loopback;
            Profile.Connection.Port = Instrument.Port;
            foreach (var plugin in Plugins)
            {
                var relay = new Pm3Device();
                relay.Start(IPAddress.Loopback, 0, -1, 0, 0);
                _relays.Add(relay);
                var device = Devices[plugin.Key] = new PassiveDevice(plugin.Key);
                device.Connect("127.0.0.1", relay.AuxPort);
                Profile.ExternalConnections.Add(new ConnectionParameters { ConnectionType = ConnectionType.Tcp, Address = loopback, Port = relay.LinePort, PluginId = plugin.Value });
            }
            Profile.Sessions.Items.Add(new Welnovel.Panel.Session.Session());
            ProfileManager.Instance.Profiles.Add(Profile);
            // Connect returns before the external lines are up. The loop below waits up to 20 s
            // and does not fail if they never connect.
            ProfileManager.Instance.Connect(Profile);
            // every line's channel open (a method run writes to the devices)
            var end = DateTime.Now.AddSeconds(20);
            while (!Profile.ExternalConnections.All(c => c.IsConnected) && DateTime.Now < end) Thread.Sleep(100);
        }

        /// <summary> Waits for the device's parameter on the instrument to show the value expected. </summary>
        public Param WaitFor(string device, string paramId, Func<Param, object> value, object expected)
        {
            var end = DateTime.Now.AddSeconds(20);
            Param param;
            // A parameter that is not listed yet, or a missing instrument, counts as not ready.
            // The loop ends at the first match or after 20 s.
            while (((param = Profile.Instrument?.Params[device, 1, paramId]) == null || !Equals(value(param), expected)) && DateTime.Now < end)
                Thread.Sleep(100);
            Assert.NotNull(param);
            // This repeats the check after the loop, so a timeout reports the last value seen.
            Assert.Equal(expected, value(param));
            return param;
        }

        public void Dispose()
        {
            Profile.AnalysisProcessorManager.Dispose();
            Profile.Instrument.Disconnect();
            ProfileManager.Instance.RemoveProfile(Profile);
            Welnovel.Chromatogram.Project.Helpers.Analytic3DataPath.TmpRoot = null;
            foreach (var device in Devices.Values) device.Dispose();
            foreach (var relay in _relays) relay.Dispose();
            Instrument.Dispose();
            // A file still held open leaves the folder behind instead of failing the fixture's
            // disposal.
            try { Directory.Delete(_folder, true); }
            catch (IOException) { }
        }
    }

    /// <summary>
    /// Every test in the "Lines" collection shares one Lines instance, created before the first
    /// test and disposed after the last. xUnit runs the tests of one collection one at a time.
    /// </summary>
    [CollectionDefinition("Lines")]
    public class LinesCollection : ICollectionFixture<Lines>
    {
    }

    [Collection("Lines")]
    public class PassiveDeviceTests
    {
        private readonly Lines _lines;

        public PassiveDeviceTests(Lines lines)
        {
            _lines = lines;
        }

        /// <summary>
        /// These are the instrument-side device names, not the keys of Plugins. Expected values
        /// must have the exact boxed type the parameter holds: 23.45f never equals 23.45.
        /// </summary>
        [Theory]
        [InlineData("VympelDeviceNew", "Mode1DataT", 23.45f)]
        [InlineData("VympelDeviceNew", "CellState", 1f)]
        [InlineData("FilterRegenerator", "Pr1", 150.0)]
        [InlineData("FilterRegenerator", "Pr2", 148.5)]
        [InlineData("DigitalPressureGauge", "Pressure", 101.3f)]
        [InlineData("AquaTraceTransmitter", "Measured", 0.85)]
        [InlineData("NitrogenGenerator", "TReact", 450.0)]
        [InlineData("NitrogenGeneratorHplc", "FCompr", 7.0)]
        public void DeviceReadingReachesTheInstrumentsParameters(string device, string paramId, object expected)
        {
            _lines.WaitFor(device, paramId, p => p.Measured, expected);
        }

        [Fact]
        public void ThermohygrometerReadsTheRegisterItsAddressIsSetTo()
        {
            // The first reading is awaited before the address changes, so the second wait can only
            // pass through that change.
            _lines.WaitFor("Thermohygrometer", "Temperature1", p => p.Measured, 23.45);
            // channel 2's temperature register
            _lines.Profile.Instrument.Params["Thermohygrometer", 1, "Temperature1Address"].Assigned = "0219";
            _lines.WaitFor("Thermohygrometer", "Temperature1", p => p.Measured, 24.5);
        }

        [Fact]
        public void HydrogenGeneratorIsSwitchedToTabbedFieldsAndRead()
        {
            // the generator starts with its display mode 1, which the plugin cannot read
            _lines.WaitFor("HydrogenGenerator", "ModuleCurrent", p => p.Measured, 12.5);
        }

        [Fact]
        public void NamurWritesItsSettingsOnRunMethodAndReadsItsInputs()
        {
            _lines.WaitFor("Namur", "RotationSpeedChannel1", p => p.Measured, 1500);
            _lines.WaitFor("Namur", "DryContactChannel1", p => p.Measured, true);
            // the settings the module holds, read once after connecting
            _lines.WaitFor("Namur", "ResponseDelayChannel1", p => p.Assigned, (byte)5);
            _lines.WaitFor("Namur", "ACCT2", p => p.Assigned, (byte)1);
            // These assignments reach the module only when RunMethod writes them.
            _lines.Profile.Instrument.Params["Namur", 1, "Led1Config"].Assigned = 3;
            _lines.Profile.Instrument.Params["Namur", 1, "UST2"].Assigned = 700;
            _lines.Profile.Instrument.RunMethod(1);

            // The first Config byte carries Led1Config's 3.
            Assert.Equal(new byte[] { 3, 0, 0, 0, 0, 5, 5 }, _lines.Devices["namur"].Config);
            // UST2's 700 is written high byte first: 700 = 2 × 256 + 188.
            Assert.Equal(new byte[] { 1, 0, 0, 0, 1, 0, 2, 188 }, _lines.Devices["namur"].Tax);
            // Assigned was set as an int but reads back as a ushort once the module has it.
            _lines.WaitFor("Namur", "UST2", p => p.Assigned, (ushort)700);
        }

        [Fact]
        public void PyrolyticEvaporatorTakesTheMethodAndHeatsToItInAnalysis()
        {
            // Before any method runs, the line reads 25.0.
            _lines.WaitFor("PyrolyticEvaporator", "TransferLineTemperature", p => p.Measured, 25.0);
            // the method: isotherm stages (temperature, minutes, speed) and the transfer line's temperature
            var parameters = _lines.Profile.Instrument.Params;
            parameters["PyrolyticEvaporator", 1, "TDIsotherm"].Assigned = new[] { 150.0, 1, 10 };
            parameters["PyrolyticEvaporator", 1, "CoolingDeviceIsotherm"].Assigned = new[] { -20.0, 0.5, 5 };
            parameters["PyrolyticEvaporator", 1, "TransferLineHeatingTemperature"].Assigned = 40.5;
            _lines.Profile.Instrument.RunMethod(1);
            // After RunMethod the set point is 40.5. The measured value is checked against it once
            // the analysis starts.
            _lines.WaitFor("PyrolyticEvaporator", "TransferLineTemperature", p => p.Controlled, 40.5);

            _lines.Profile.StartAnalysis(1);
            _lines.WaitFor("PyrolyticEvaporator", "TransferLineTemperature", p => p.Measured, 40.5);
        }
    }
}
