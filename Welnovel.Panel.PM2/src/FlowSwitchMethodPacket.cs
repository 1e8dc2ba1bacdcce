/*
 * Carries a flow-switch method between panel and device as one binary packet. Serialize hands the
 * wrapper a getter and a setter for each property, so a single list of calls describes both
 * writing and reading. Property setters go through SetProperty for change notification, and after
 * a read through a ReaderWrapper the Updated event fires once every field is filled.
 */
namespace Welnovel.Panel.PM2
{
    using Welnovel.Panel.Common.Helpers;
    using Welnovel.Panel.Common.ParamsModelPresenter;
    using System;
    using System.ComponentModel;

    public class FlowSwitchMethodPacket : NotifyPropertyChanged, IPacket<byte>, INotifyPropertyChanged, IBinarySerializable
    {
        private const byte Id = 0x9A;

        /// <summary>
        /// Computed once at type initialisation from Length() of a default instance, so it follows
        /// the fields that Serialize declares.
        /// </summary>
        private static readonly byte MaxLength = new Lazy<byte>(() => (new FlowSwitchMethodPacket()).Length()).Value;

        private byte _channel;
        private double _temperature;
        private int _valveNumber;
        private int _valveSwitchingDelay;
        private int _valveSwitchingTime;

        public void Serialize(Wrapper wrapper)
        {
            // The order of these calls is the packet layout; reordering or inserting a field
            // shifts every field after it.
            wrapper.AsByte(() => Channel, b => Channel = b);
            // Temperature is passed to AsUInt16 as it stands, with no scaling to tenths.
            wrapper.AsUInt16(() => Temperature, d => Temperature = d);
            wrapper.AsUInt16(() => ValveNumber, i => ValveNumber = i);
            wrapper.AsUInt16(() => ValveSwitchingDelay, d => ValveSwitchingDelay = d);
            wrapper.AsUInt16(() => ValveSwitchingTime, d => ValveSwitchingTime = d);
            // Raised only on reading and only after the last field, so subscribers never see a
            // partly read packet.
            if (wrapper is ReaderWrapper && Updated != null)
            {
                Updated(this, EventArgs.Empty);
            }
        }

        public byte Channel { get { return _channel; } set { SetProperty(ref _channel, value); } }
        public double Temperature { get { return _temperature; } set { SetProperty(ref _temperature, value); } }
        public int ValveNumber { get { return _valveNumber; } set { SetProperty(ref _valveNumber, value); } }
        public int ValveSwitchingDelay { get { return _valveSwitchingDelay; } set { SetProperty(ref _valveSwitchingDelay, value); } }
        public int ValveSwitchingTime { get { return _valveSwitchingTime; } set { SetProperty(ref _valveSwitchingTime, value); } }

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
