/*
 * Builds a fixed request packet with no data properties. Its header bytes are constants, and its
 * body is a constant 32-bit value followed by eight bytes left unmapped.
 */
using System;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.MelsaNia.Helpers;

namespace Welnovel.Panel.MelsaNia
{
    public class InstrumentInformationRequestPacket : NotifyPropertyChanged, IPacket, IBinarySerializable
    {
        private const byte M = 0x72;
        private const byte P = 0x00;
        private const byte C = 0x82;

        #region Event
        public event EventHandler Updated;
        #endregion //Event

        #region IPacket
        byte IPacket.M { get { return M; } }
        byte IPacket.P { get { return P; } }
        byte IPacket.C { get { return C; } }
        byte IPacket.MaxLength
        {
            get { return this.Length(); }
        }
        #endregion


        #region IBinarySerializable
        public void Serialize(Wrapper wrapper)
        {
            // Writes the constant 1 as a 32-bit value. When reading, the empty setter throws the
            // received value away.
            wrapper.AsUInt32(() => { return 1; }, i => { });
            // Moves past eight bytes without mapping them to anything, in either direction.
            wrapper.Skip(8);
        }
        #endregion //IBinarySerializable

        protected virtual void RaiseUpdated()
        {
            var handler = this.Updated;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

    }
}
