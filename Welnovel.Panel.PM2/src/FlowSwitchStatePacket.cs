/*
 * Carries a flow-switch state as one binary packet. Serialize pairs each property with a getter
 * and a setter for the wrapper, in packet order. After a read through a ReaderWrapper it raises
 * Updated so listeners can refresh.
 */
namespace Welnovel.Panel.PM2
{
    using Welnovel.Panel.Common.Helpers;
    using Welnovel.Panel.Common.ParamsModelPresenter;
    using System;
    using System.ComponentModel;

    public class FlowSwitchStatePacket : NotifyPropertyChanged, IPacket<byte>, INotifyPropertyChanged, IBinarySerializable
    {
        private const byte Id = 0x9B;

        /// <summary>
        /// Taken once from Length() of a default instance during type initialisation.
        /// </summary>
        private static readonly byte MaxLength = new Lazy<byte>(() => (new FlowSwitchStatePacket()).Length()).Value;

        private byte _channel;
        private double _temperature;
        private byte _consist;
        private bool _temperatureSensorPresent;

        public void Serialize(Wrapper wrapper)
        {
            wrapper.AsByte(() => Channel, b => Channel = b);
            // Temperature travels in tenths: 23.5 is written as 235, and the stored value is
            // divided by 10 when read.
            wrapper.AsUInt16(() => Temperature * 10, d => Temperature = d / 10);
            wrapper.AsByte(() => Consist, b => Consist = b);
            // Written as 1 or 0; on reading, any non-zero byte counts as present.
            wrapper.AsByte(() => TemperatureSensorPresent ? 1 : 0, i => TemperatureSensorPresent = i > 0);
            if (wrapper is ReaderWrapper && Updated != null)
            {
                Updated(this, EventArgs.Empty);
            }
        }

        public byte Channel { get { return _channel; } set { SetProperty(ref _channel, value); } }
        public double Temperature { get { return _temperature; } set { SetProperty(ref _temperature, value); } }
        public byte Consist { get { return _consist; } set { SetProperty(ref _consist, value); } }
        public bool TemperatureSensorPresent { get { return _temperatureSensorPresent; } set { SetProperty(ref _temperatureSensorPresent, value); } }

        byte IPacket<byte>.Id
        {
            get { return Id; }
        }

        byte IPacket<byte>.MaxLength
        {
            get { return MaxLength; }
        }

        public event EventHandler Updated;
    }
}
