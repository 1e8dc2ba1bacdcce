/*
 * Encodes one gas channel's pressure program entry: serial number, channel, pressure rate, target
 * pressure and hold time, with the three doubles scaled to integers for transport. Serialize runs
 * the same ordered calls for writing and reading and raises an update only after a read. As an
 * IExtraIdPacket, SelectPacket peeks at the channel byte of incoming data without consuming it and
 * picks the matching packet from a collection. IsEqualsWith treats two packets as the same entry
 * when their channels match.
 */
using System.Collections.Generic;
using System.Linq;
using Welnovel.Panel.MelsaNia.Helpers;
using Welnovel.Panel.MelsaNia.Model;

namespace Welnovel.Panel.MelsaNia
{
    /// <summary>气路压力程序数据包</summary>
    internal class GasPressureProgramSetupPacket : PacketBase, IExtraIdPacket
    {
        private byte _serialNo;
        private GasChannel _gasChannel;
        private double _pressureRate;
        private double _targetPressure;
        private double _holdTime;

        public string SerialNoPropertyName = "SerialNo";

        public string GasChannelPropertyName = "GasChannel";

        public string PressureRatePropertyName = "PressureRate";

        public string TargetPressurePropertyName = "TargetPressure";

        public string HoldTimePropertyName = "HoldTime";

        protected override byte P
        {
            get { return 0x00; }
        }

        protected override byte C
        {
            get { return 0x23; }
        }

        public override void Serialize(Wrapper wrapper)
        {
            wrapper.AsByte(() => SerialNo, b => SerialNo = b);
            wrapper.AsByte(() => (byte)GasChannel, b => GasChannel = (GasChannel)b);
            // Rates travel as hundredths in 16 bits: 12.5 is sent as 1250, and a read value is
            // divided by 100, so only rates up to 655.35 fit.
            wrapper.AsUInt16(() => PressureRate * 100, d => PressureRate = d / 100);
            // Same hundredths scaling, but in 32 bits: a target of 3.75 goes out as 375.
            wrapper.AsUInt32(() => TargetPressure * 100, d => TargetPressure = d / 100);
            // Hold time is multiplied by 60000 on the wire: 1.5 becomes 90000, and a read value is
            // divided back by 60000.
            wrapper.AsUInt32(() => HoldTime * 60000, d => HoldTime = d / 60000);

            if (wrapper is ReaderWrapper)
                RaiseUpdated();
        }

        /// <summary>序列号</summary>
        public byte SerialNo
        {
            get { return _serialNo; }
            set { SetProperty(ref _serialNo, value, SerialNoPropertyName); }
        }

        /// <summary>气路</summary>
        public GasChannel GasChannel
        {
            get { return _gasChannel; }
            set
            {
                SetProperty(ref _gasChannel, value, GasChannelPropertyName);
            }
        }

        /// <summary>压力速率</summary>
        public double PressureRate
        {
            get { return _pressureRate; }
            set { SetProperty(ref _pressureRate, value, PressureRatePropertyName); }
        }

        /// <summary>目标压力</summary>
        public double TargetPressure
        {
            get { return _targetPressure; }
            set { SetProperty(ref _targetPressure, value, TargetPressurePropertyName); }
        }

        /// <summary>保持时间</summary>
        public double HoldTime
        {
            get { return _holdTime; }
            set { SetProperty(ref _holdTime, value, HoldTimePropertyName); }
        }

        public IPacket SelectPacket(IEnumerable<IPacket> source, Wrapper wrapper)
        {
            // 读取气路, 之后恢复 position
            wrapper.Skip(1);
            // The starting channel only gives the getter a value; the read overwrites it with the
            // payload's second byte.
            var channel = GasChannel.AuxEPC1;
            wrapper.AsByte(() => (byte)channel, b => channel = (GasChannel)b);
            // Backing up two bytes undoes both the skipped serial number and the channel byte, so
            // the chosen packet's Serialize starts at the first byte.
            wrapper.Back(2);

            // Null when no packet in source has this channel; if several match, the first one
            // wins.
            return source.OfType<GasPressureProgramSetupPacket>().FirstOrDefault(p => p.GasChannel == channel);
        }

        public bool IsEqualsWith(IPacket packet)
        {
            // A null or differently typed packet fails the type test, so the result is false
            // instead of an exception.
            return packet is GasPressureProgramSetupPacket && ((GasPressureProgramSetupPacket)packet).GasChannel == GasChannel;
        }
    }
}
