/*
 * Carries a chromatograph command byte followed by a payload that runs to the end of the packet,
 * and one Serialize method handles both reading and writing. The payload length comes from the
 * wrapper's remaining size, not from a length field, and Updated is raised after each read.
 */
namespace Welnovel.Panel.PM2
{
    using System;
    using Welnovel.Panel.Common.Helpers;
    using Welnovel.Panel.Common.Primitives;
    using Welnovel.Panel.Common.ParamsModelPresenter;


    public class ChromatographCommandPacket : NotifyPropertyChanged, IPacket<Byte>
    {
        #region Constants

        private const Byte Id = 0x54;

        private static readonly Byte MaxLength = new Lazy<byte>(() => new ChromatographCommandPacket().Length()).Value;

        #endregion Constants


        #region IBinarySerializable Members

        public void Serialize(Wrapper wrapper)
        {
            wrapper.AsByte(() => Command, command => Command = command);
            // Data is sized from what is left in the wrapper after the command byte, so the
            // payload has no length of its own on the wire. Data is replaced when reading, or
            // when there is none yet; otherwise the existing Data is written.
            if (wrapper is ReaderWrapper || Data == null)
                Data = new Byte[wrapper.Size - wrapper.Position];
            // Each payload byte gets its own getter and setter pair, in index order.
            for (Int32 i = 0; i < Data.Length; i++)
            {
                // Copying i into a local gives each lambda its own index. The loop shares a single
                // i, so if a lambda ran after the loop had advanced, capturing i directly would
                // hand it a later index.
                var index = i;
                wrapper.AsByte(() => Data[index], b => Data[index] = b);
            }
            if (wrapper is ReaderWrapper)
                PacketHelper.RaiseUpdated(Updated, this);
        }

        #endregion IBinarySerializable Members

        #region IPacket<byte> Members

        byte IPacket<byte>.Id
        {
            get { return Id; }
        }

        Byte IPacket<Byte>.MaxLength
        {
            get { return MaxLength; }
        }

        #endregion IPacket<byte> Members

        /// <summary>
        /// Name passed to the change notification for Data. Changing this field changes the name
        /// listeners receive, so bindings on "Data" stop updating.
        /// </summary>
        public string DataPropertyName = "Data";

        private Byte[] _data;

        public Byte[] Data
        {
            get { return _data; }
            set
            {
                var oldValue = _data;
                _data = value;
                OnPropertyChanged(DataPropertyName);
            }
        }
        #region Events

        public event EventHandler Updated;

        #endregion Events

        private ChromatographCommands _command;

        public ChromatographCommands Command
        {
            get { return _command; }
            set
            {
                var oldValue = _command;
                _command = value;
                OnPropertyChanged("Command");
            }
        }
    }
}
