/*
 * Models a gas status notification with a single fixed layout for every channel: the channel byte,
 * one padding byte, two values in hundredths and six padding bytes, 12 bytes in all. Serialize
 * defines that layout for both reading and writing and raises the update after a read.
 * SelectPacket picks the instance for an incoming channel without consuming the byte.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Panel.MelsaNia.Helpers;
using Welnovel.Panel.MelsaNia.Model;

namespace Welnovel.Panel.MelsaNia
{
    internal class GasStatusNotificationPacket1 : PacketBase, IExtraIdPacket
    {
        #region Fields
        public string GasChannelPropertyName = "GasChannel";
        public string TargetTotalFlowPropertyName = "TargetTotalFlow";
        public string CapLinearSpeedPropertyName = "CapLinearSpeed";
        private GasChannelEx _gasChannel;
        private double _targetTotalFlow;
        private double _capLinearSpeed;
        #endregion
        protected override byte P
        {
            get { return 0x08; }
        }

        /// <summary>
        /// Shares P with the other gas status classes; this C value tells this packet apart.
        /// </summary>
        protected override byte C
        {
            get { return 0x81; }
        }

        public override void Serialize(Wrapper wrapper)
        {
            // The channel byte only keys the instance here; unlike the other gas status packets it
            // does not change the layout.
            wrapper.AsByte(() => (byte)GasChannel, (b => GasChannel = (GasChannelEx)b));
            wrapper.Skip(1);
            // Values travel as hundredths: a TargetTotalFlow of 1.25 is written as 125, and 125
            // read back gives 1.25.
            wrapper.AsUInt16(() => TargetTotalFlow * 100, (d => TargetTotalFlow = d / 100));
            wrapper.AsUInt16(() => CapLinearSpeed * 100, (d => CapLinearSpeed = d / 100));
            wrapper.Skip(6);
            if (wrapper is ReaderWrapper)
                RaiseUpdated();
        }

        public GasChannelEx GasChannel
        {
            get { return _gasChannel; }
            set { SetProperty(ref _gasChannel, value, GasChannelPropertyName); }
        }

        public double TargetTotalFlow
        {
            get { return _targetTotalFlow; }
            set { SetProperty(ref _targetTotalFlow, value, TargetTotalFlowPropertyName); }
        }

        public double CapLinearSpeed
        {
            get { return _capLinearSpeed; }
            set { SetProperty(ref _capLinearSpeed, value, CapLinearSpeedPropertyName); }
        }

        public IPacket SelectPacket(IEnumerable<IPacket> source, Wrapper wrapper)
        {
            // Peeks the channel, steps back one byte for Serialize, and returns the first matching
            // instance or null.
            var channel = GasChannelEx.AuxEPC1;
            wrapper.AsByte(() => channel, ex => channel = ex);
            wrapper.Back(1);
            return source
                .OfType<GasStatusNotificationPacket1>()
                .FirstOrDefault(p => p.GasChannel == channel);
        }

        public bool IsEqualsWith(IPacket packet)
        {
            throw new NotImplementedException();
        }
    }
}
