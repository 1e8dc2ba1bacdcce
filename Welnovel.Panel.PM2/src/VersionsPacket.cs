/*
 * Carries a version string with an index byte, sent as the index followed by a fixed 20-byte ASCII
 * field. Updated is raised after a read.
 */
namespace Welnovel.Panel.PM2
{
    using System;
    using System.Text;
    using Welnovel.Panel.Common.Helpers;
    using Welnovel.Panel.Common.Primitives;
    using Welnovel.Panel.Common.ParamsModelPresenter;


    public class VersionsPacket : NotifyPropertyChanged, IPacket<Byte>
    {
        #region Constants

        /// <summary>
        /// Protected, so derived classes can reach the identifier.
        /// </summary>
        protected const Byte Id = 0x52;

        private static readonly Byte MaxLength = new Lazy<byte>(() => new VersionsPacket().Length()).Value;

        #endregion Constants


        #region IBinarySerializable Members

        public void Serialize(Wrapper wrapper)
        {
            wrapper.AsByte(() => Index, b => Index = b);
            // The string is converted with ASCII in both directions, so characters outside ASCII
            // are written as '?'. A read keeps all 20 bytes in Version, including any padding.
            wrapper.AsBytes(20, () => ASCIIEncoding.ASCII.GetBytes(Version), bytes => Version = ASCIIEncoding.ASCII.GetString(bytes));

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


        private Byte _index;

        public Byte Index
        {
            get { return _index; }
            set
            {
                var oldValue = _index;
                _index = value;
                OnPropertyChanged("Index");
            }
        }

        /// <summary>
        /// Twenty spaces, so the default instance used for MaxLength encodes to exactly the 20-byte
        /// field width.
        /// </summary>
        private String _version = "                    ";

        public String Version
        {
            get { return _version; }
            set
            {
                var oldValue = _version;
                _version = value;
                OnPropertyChanged("Version");
            }
        }
    }
}
