/*
 * Adapts a peripheral communication channel to the Client API. The channel's connection and data
 * events are turned into the Client's raise methods, and writes and refresh calls go straight to
 * the channel. The constructor subscribes to the channel, so opening does nothing here, and the
 * connection state is always read from the channel.
 */
using System;
using System.IO;
using System.Linq;

using Welnovel.Panel.Common.Communication;
using Welnovel.Panel.Peripheral.Common;

namespace Welnovel.Periphery.TDS2
{
    public class ClientWrapper : Client
    {
        private readonly IPeripheralCommunication _communication;

        public ClientWrapper(IPeripheralCommunication communication, Action<Client> prepareAction)
            : base(prepareAction)
        {
            _communication = communication;
            _communication.Channel.ConnectedStateChanged += ChannelConnectionStateChanged;
            _communication.Channel.DataReceived += ChannelDatareceived;
        }

        private void ChannelDatareceived(byte[] data)
        {
            // Each raise gets its own stream over the same bytes, because a handler that reads a
            // stream leaves its position at the end for whoever reads it next.
            using (var s = new MemoryStream(data))
                RaiseDataReceived(s);
            using (var s = new MemoryStream(data))
                RaiseDataReceivedEx(s);
            RaiseDataReceived1(new ArraySegment<byte>(data, 0, data.Length));
        }

        private void ChannelConnectionStateChanged(IPeripheralChannel arg1, bool arg2)
        {
            // The event arguments are not used; the channel's current state decides which event is
            // raised.
            if (_communication.Channel.IsConnected)
                RaiseConnected();
            else
                RaiseDisconnected();
        }

        public override bool Open()
        {
            // Opening only reports success, since the channel holds the connection.
            return true;
        }

        public override bool OpenSync()
        {
            return Open();
        }

        public override void Refresh()
        {
            _communication.Channel.Reset();
        }

        public override bool IsConnected
        {
            get { return _communication.Channel.IsConnected; }
        }

        public override void Close()
        {
            base.Close();
            // Disconnected is raised after the base close whatever the channel's state is.
            RaiseDisconnected();
        }

        public override void Write(byte[] data)
        {
            _communication.Channel.SendData(data);
        }

        public override void Write(ArraySegment<byte> data)
        {
            // Sends a copy of just the segment's bytes; for example, offset 2 and count 3 over a
            // 10-byte array send bytes 2 to 4.
            _communication.Channel.SendData(data.Array.Skip(data.Offset).Take(data.Count).ToArray());
        }

        protected override string GetConnectionInfo()
        {
            return "TDS 2 ClientWrapper";
        }
    }
}
