/*
 * Holds an identification packet made of four single code bytes followed by an eight-byte code
 * block, read and written by one Serialize method. Setters raise change notifications, and Updated
 * is raised once after a read has filled every field. The size reported as MaxLength is measured
 * once from a default instance.
 */
namespace Welnovel.Panel.PM2
{
    using System;
    using Welnovel.Panel.Common.Helpers;
    using Welnovel.Panel.Common.Primitives;
    using Welnovel.Panel.Common.ParamsModelPresenter;


    public class IdentifyPacket : NotifyPropertyChanged, IPacket<Byte>
    {
        #region Constants

        private const Byte Id = 0x53;

        private static readonly Byte MaxLength = new Lazy<byte>(() => new IdentifyPacket().Length()).Value;

        #endregion Constants


        #region IBinarySerializable Members

        public void Serialize(Wrapper wrapper)
        {
            wrapper.AsByte(() => Code1, b => Code1 = b);
            wrapper.AsByte(() => Code2, b => Code2 = b);
            wrapper.AsByte(() => Code3, b => Code3 = b);
            wrapper.AsByte(() => Code4, b => Code4 = b);
            // The code block always takes eight bytes on the wire, after the four single codes.
            wrapper.AsBytes(8, () => Codes, bytes => Codes = bytes);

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


        private Byte _code1;

        /// <summary>
        /// The four code properties differ only in backing field and notification name, and each
        /// name string must match its property for bindings to update.
        /// </summary>
        public Byte Code1
        {
            get { return _code1; }
            set
            {
                var oldValue = _code1;
                _code1 = value;
                OnPropertyChanged("Code1");
            }
        }

        private Byte _code2;

        public Byte Code2
        {
            get { return _code2; }
            set
            {
                var oldValue = _code2;
                _code2 = value;
                OnPropertyChanged("Code2");
            }
        }

        private Byte _code3;

        public Byte Code3
        {
            get { return _code3; }
            set
            {
                var oldValue = _code3;
                _code3 = value;
                OnPropertyChanged("Code3");
            }
        }

        private Byte _code4;

        public Byte Code4
        {
            get { return _code4; }
            set
            {
                var oldValue = _code4;
                _code4 = value;
                OnPropertyChanged("Code4");
            }
        }

        /// <summary>
        /// Starts as eight zero bytes, so a packet written before any read still supplies a full
        /// block, and the default instance used for MaxLength measures at full size.
        /// </summary>
        private byte[] _codes = new byte[8];

        public byte[] Codes
        {
            get { return _codes; }
            set
            {
                var oldValue = _codes;
                _codes = value;
                OnPropertyChanged("Codes");
            }
        }
    }
}
