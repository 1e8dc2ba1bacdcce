/*
 * Reads a list of confirmations, each a packet identifier byte followed by an index byte, and the
 * list ends at an entry whose identifier is 0. That terminating entry is added to the list as
 * well, and Updated fires afterwards when reading.
 */
namespace Welnovel.Panel.PM2
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Welnovel.Panel.Common.Helpers;
    using Welnovel.Panel.Common.ParamsModelPresenter;

    public class Confirmation
    {
        public byte PacketId { get; set; }
        public byte Index { get; set; }
    }

    public class ConfirmationPacket : NotifyPropertyChanged, IPacket<byte>
    {
        private const byte Id = 0x5E;

        private readonly List<Confirmation> _confirmations = new List<Confirmation> {new Confirmation()}; 

        public void Serialize(Wrapper wrapper)
        {
            // Starts nonzero so the loop body runs at least once; the loop stops after the first
            // pair whose identifier byte is 0.
            byte packetId = 0xFF;
            this._confirmations.Clear();
            while (packetId != 0)
            {
                wrapper.AsByte(() => packetId, b => packetId = b);
                var confirmation = new Confirmation {PacketId = packetId};
                wrapper.AsByte(() => confirmation.Index, b => confirmation.Index = b);

                this._confirmations.Add(confirmation);
            }

            if (wrapper is ReaderWrapper)
            {
                PacketHelper.RaiseUpdated(this.Updated, this);
            }
        }

        #region IPacket

        byte IPacket<byte>.Id
        {
            get { return Id; }
        }

        private static readonly byte MaxLength = new Lazy<byte>(() => new ConfigPacket().Length()).Value;

        byte IPacket<byte>.MaxLength
        {
            get { return MaxLength; }
        }

        #endregion

        public event EventHandler Updated;

        /// <summary>
        /// Returns a copy, so a caller's enumeration is unaffected when a later Serialize clears
        /// the list.
        /// </summary>
        public IEnumerable<Confirmation> Confirmations
        {
            get { return this._confirmations.ToArray(); }
        }
    }
}
