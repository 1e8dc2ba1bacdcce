/*
 * Pairs a TcpClient with the NetworkStream taken from it once, at construction. A null client
 * leaves both properties null, and the stream is never fetched again.
 */
using System.Net.Sockets;

namespace Welnovel.Panel.Common.Communication
{
    public class ClientStream
    {
        private readonly TcpClient _client;
        private readonly NetworkStream _stream;

        public ClientStream(TcpClient client)
        {
            _client = client;
            if (_client != null)
            {
                _stream = _client.GetStream();
            }
        }

        public TcpClient Client
        {
            get { return _client; }
        }

        public NetworkStream Stream
        {
            get { return _stream; }
        }
    }
}
