using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.ModBus.Helpers;
using Welnovel.Panel.Common;
using Welnovel.Panel.PassiveDevices.Common;
using Welnovel.Panel.PassiveDevices.Thermohygrometer.ModBus;
using Xunit;

namespace Welnovel.Passive.Tests
{
    public class PassiveDeviceTests
    {
        [Fact]
        public void PluginManagerLoadsTheVympelThermoHygrometerPlugin()
        {
            var plugin = PassiveDevicesPluginManager.Instance["Welnovel.Panel.PassiveDevices.ThermoHygrometerVympel"];

            Assert.NotNull(plugin);
            Assert.NotNull(plugin.GetDevice("COM1"));
        }

        /// <summary>
        /// A serial thermo-hygrometer behind the passive-device channel: answers ModBus RTU read
        /// requests from its holding registers.
        /// </summary>
        private class ModBusDeviceChannel : IPassiveDeviceChannel
        {
            public readonly ushort[] Registers = new ushort[16];

            public event Action<ArraySegment<byte>> DataRecveived;
            public event Action Connected { add { } remove { } }
            public event Action Disconnected { add { } remove { } }
            public event Action<int> OnRunMethod { add { } remove { } }
            public event Action<int, bool> OnAnalysisStarted { add { } remove { } }
            public event Action<int, bool> OnAnalysisStopped { add { } remove { } }
            public IInstrument2 Instrument { get { return null; } }
            public bool IsConnected { get { return true; } }
            public void Reset() { }
            public void Dispose() { }

            public void WriteData(ArraySegment<byte> data)
            {
                var request = data.ToArray();
                var address = (request[2] << 8) | request[3];
                var count = (request[4] << 8) | request[5];
                var answer = new List<byte> { request[0], request[1], (byte)(2 * count) };
                for (int i = 0; i < count; i++)
                {
                    answer.Add((byte)(Registers[address + i] >> 8));
                    answer.Add((byte)Registers[address + i]);
                }
                answer.AddRange(Crc.GetCrcBytes(Crc.CalcCrc(answer)));
                DataRecveived(new ArraySegment<byte>(answer.ToArray()));
            }
        }

        [Fact]
        public void ThermoHygrometerReadsRegistersThroughItsChannel()
        {
            var channel = new ModBusDeviceChannel();
            channel.Registers[2] = 0x0123;
            channel.Registers[3] = 0x4567;
            var master = new SimplyModBus(channel, 1);

            byte[] registers;
            Assert.Equal(ModBusFuncResult.Ok, master.ReadHoldingRegisters(2, 2, out registers));
            // the data as the device reads it: byte count, then the registers high byte first
            Assert.Equal(new byte[] { 4, 0x01, 0x23, 0x45, 0x67 }, registers.Take(5).ToArray());

        }
    }
}
