/*
 * Serializes six periphery channel identifiers, one byte each in channel order, and raises Updated
 * after reading. Channels exposes the backing array itself, so edits made through it go straight
 * into the next write.
 */
namespace Welnovel.Panel.PM2
{
    using System;

    using Welnovel.Panel.Common.Helpers;
    using Welnovel.Panel.Common.ParamsModelPresenter;

    public class PeripheryConfigPacket : NotifyPropertyChanged, IPacket<byte>
    {
        private const byte Id = 0x80;

        private readonly PeripheryId[] _channels = new PeripheryId[6];

        public void Serialize(Wrapper wrapper)
        {
            for (var i = 0; i < this._channels.Length; i++)
            {
                // A for-loop variable is shared across iterations, so each lambda captures its own
                // copy i1 to keep the index it was made for.
                var i1 = i;
                wrapper.AsByte(() => this._channels[i1], id => this._channels[i1] = id);
            }

            if (wrapper is ReaderWrapper)
            {
                PacketHelper.RaiseUpdated(this.Updated, this);
            }
        }

        public event EventHandler Updated;

        public PeripheryId[] Channels
        {
            get { return this._channels; }
        }

        #region IPacket

        byte IPacket<byte>.Id
        {
            get { return Id; }
        }

        private static readonly byte MaxLength = new Lazy<byte>(() => new PeripheryConfigPacket().Length()).Value;

        byte IPacket<byte>.MaxLength
        {
            get { return MaxLength; }
        }

        #endregion
    }
}
