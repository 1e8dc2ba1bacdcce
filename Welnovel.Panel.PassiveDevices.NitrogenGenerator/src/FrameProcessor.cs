/*
 * Splits an incoming byte stream into lines ending in '\n'. Bytes are kept across Read calls in a
 * fixed 1024-byte buffer, and each finished line is passed to PacketBuilded. A line longer than
 * the buffer is dropped whole, up to its next newline.
 */
using System;

namespace Welnovel.Panel.PassiveDevices.NitrogenGenerator
{
    internal class FrameProcessor
    {
        private readonly Byte[] _buffer = new Byte[1024];
        private int _position;
        private bool _discarding;

        public void Reset()
        {
            _position = 0;
            _discarding = false;
        }

        public Action<ArraySegment<byte>> PacketBuilded {get; set;}

        public void Read(ArraySegment<byte> data)
        {
            for (int i = 0; i < data.Count; i++)
            {
                Byte b = data.Array[data.Offset + i];
                if (b == '\n')
                {
                    if (!_discarding)
                    {
                        // The segment points into the shared buffer, so it is valid only during
                        // the callback; the next line overwrites it. An empty line gives a
                        // zero-length segment.
                        PacketBuilded(new ArraySegment<byte>(_buffer, 0, _position));
                    }
                    _position = 0;
                    _discarding = false;
                }
                else if (!_discarding && _position < _buffer.Length)
                {
                    _buffer[_position++] = b;    
                }
                else
                {
                    _discarding = true;
                }   
            }
        }
    }
}
