/*
 * Carries one received packet: its bytes, how many of them hold data, and the stream on which to
 * answer the sender.
 */
using System;
using System.IO;

namespace Welnovel.ModBus
{
    public class ConnectionReceivePacketEventArgs : EventArgs
    {

        public ConnectionReceivePacketEventArgs(int dataCount, byte[] data, Stream clientStream)
        {
            DataLength = dataCount;
            Data = data;
            ClientStream = clientStream;
        }

        public int DataLength { get; set; }
        public byte[] Data { get; set; }
        public Stream ClientStream { get; set; }

    }
}
