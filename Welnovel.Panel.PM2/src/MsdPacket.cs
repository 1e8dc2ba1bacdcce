/*
 * Carries a temperature, a start channel and a sign byte, in that order, read and written by one
 * Serialize method. Temperature is held as a Double and travels as a 16-bit count of tenths.
 * Updated is raised after a read.
 */
namespace Welnovel.Panel.PM2
{
    using System;
    using Welnovel.Panel.Common.Helpers;
    using Welnovel.Panel.Common.Primitives;
    using Welnovel.Panel.Common.ParamsModelPresenter;


    public class MsdPacket : NotifyPropertyChanged, IPacket<Byte>
    {
        #region Constants

        /// <summary>
        /// Declared as Int32 but returned as Byte; the constant conversion compiles because 0x56
        /// fits in a byte.
        /// </summary>
        private const Int32 Id = 0x56;

        private static readonly Byte MaxLength = new Lazy<byte>(() => new MsdPacket().Length()).Value;

        #endregion Constants


        #region IBinarySerializable Members

        public void Serialize(Wrapper wrapper)
        {
            // Written as tenths, so a Temperature of 23.5 goes out as 235; on reading, the wire
            // value is divided by ten. Only values from 0 to 6553.5 fit the 16-bit field.
            wrapper.AsUInt16(() => Temperature * 10, d => Temperature = d / 10);
            wrapper.AsByte(() => StartChannel, b => StartChannel = b);
            wrapper.AsByte(() => Sign, b => Sign = b);

            if (wrapper is ReaderWrapper)
                PacketHelper.RaiseUpdated(Updated, this);
        }

        #endregion IBinarySerializable Members

        #region Events

        public event EventHandler Updated;

        #endregion Events


        #region IPacket<byte> Members

        Byte IPacket<Byte>.Id
        {
            get { return Id; }
        }

        Byte IPacket<Byte>.MaxLength
        {
            get { return MaxLength; }
        }

        #endregion IPacket<byte> Members


        private Double _temperature;

        public Double Temperature
        {
            get { return _temperature; }
            set
            {
                var oldValue = _temperature;
                _temperature = value;
                OnPropertyChanged("Temperature");
            }
        }

        private Byte _startChannel;

        public Byte StartChannel
        {
            get { return _startChannel; }
            set
            {
                var oldValue = _startChannel;
                _startChannel = value;
                OnPropertyChanged("StartChannel");
            }
        }

        private Byte _sign;

        public Byte Sign
        {
            get { return _sign; }
            set
            {
                var oldValue = _sign;
                _sign = value;
                OnPropertyChanged("Sign");
            }
        }
    }
}
