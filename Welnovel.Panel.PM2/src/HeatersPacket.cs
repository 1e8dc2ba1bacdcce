/*
 * Holds the settings of five heaters and serializes them in array order. Each heater goes out as a
 * type byte, a power byte and a spiral resistance sent as a 16-bit count of tenths. The Heater
 * objects are created once and updated in place by the setters, so bindings to them stay valid
 * across reads, and Updated is raised after a ReaderWrapper pass.
 */
namespace Welnovel.Panel.PM2
{
    using System;

    using Welnovel.Panel.Common.Helpers;
    using Welnovel.Panel.Common.ParamsModelPresenter;

    public class HeatersPacket : NotifyPropertyChanged, IPacket<byte>
    {
        internal const byte Id = 0x5A;

        internal bool IsInitialized { get; set; }

        public Heater[] Heaters
        {
            get { return this._heaters; }
        }

        private readonly Heater[] _heaters = new Heater[5];

        /// <summary>
        /// Fills every slot so Serialize never meets a null heater.
        /// </summary>
        public HeatersPacket()
        {
            for (var i = 0; i < this._heaters.Length; i++)
            {
                this._heaters[i] = new Heater();
            }
        }

        public void Serialize(Wrapper wrapper)
        {
            foreach (var heater in this._heaters)
            {
                // Copied into a local so each lambda refers to the heater of its own iteration.
                var tmpHeater = heater;
                wrapper.AsByte(() => tmpHeater.Type, b => tmpHeater.Type = b);
                wrapper.AsByte(() => tmpHeater.Power, b => tmpHeater.Power = b);
                // A resistance of 4.7 goes out as 47, and a received 47 is stored as 4.7.
                wrapper.AsUInt16(() => tmpHeater.SpiralResistance * 10, d => tmpHeater.SpiralResistance = (double) d/10);
            }

            if (wrapper is ReaderWrapper)
            {
                PacketHelper.RaiseUpdated(this.Updated, this);
            }
        }

        public event EventHandler Updated;

        #region IPacket

        byte IPacket<byte>.Id
        {
            get { return Id; }
        }

        private static readonly byte MaxLength = new Lazy<byte>(() => new HeatersPacket().Length()).Value;

        byte IPacket<byte>.MaxLength
        {
            get { return MaxLength; }
        }

        #endregion

        /// <summary>
        /// Bindable state of one heater; each setter goes through SetProperty, so a change raises a
        /// notification.
        /// </summary>
        public class Heater : NotifyPropertyChanged
        {
            #region Private

            private byte _type;
            private byte _power;
            private double _spiralResistance;

            #endregion

            #region Properties

            public byte Type
            {
                get { return _type; }
                set { this.SetProperty(ref _type, value); }
            }

            public byte Power
            {
                get { return _power; }
                set { this.SetProperty(ref _power, value); }
            }

            public double SpiralResistance
            {
                get { return _spiralResistance; }
                set { this.SetProperty(ref _spiralResistance, value); }
            }

            #endregion
        }
    }
}
