/*
 * Exposes one packet as a device. That packet is the only entry in Packets, and its flat parameter
 * list is built once, in the constructor, with a filter that accepts every property.
 */
using System.Collections.Generic;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.ParamsModelPresenter;
using Welnovel.Panel.Common.Helpers;

namespace Welnovel.Panel.PM2.Model
{
    class PacketDevice : NotifyPropertyChanged, IDevice<byte>
    {
        private readonly IPacket<byte> _packet;
        private readonly FlatParams<byte> _flatParams;

        public PacketDevice(IPacket<byte> packet, IInstrument instrument)
        {
            _packet = packet;
            _flatParams = new FlatParams<byte>(_packet, instrument, info => true);
        }

        public IEnumerable<IPacket<byte>> Packets
        {
            // A new one-element array is created on every read, so callers never share a
            // collection.
            get { return new [] { _packet }; }
        }

        public FlatParams<byte> FlatParams
        {
            get { return _flatParams; }
        }
        
        public void Dispose()
        {
        }
    }
}
