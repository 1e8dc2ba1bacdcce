/*
 * Splits a byte stream into newline-terminated lines, carrying partial lines across Read calls,
 * and hands each line without its newline to PacketBuilded.
 */
using System;

namespace Welnovel.Panel.PassiveDevices.HydrogenGenerator
{
    internal class FrameProcessor{
        /// <summary>
        /// Reused for every line, so a segment passed to PacketBuilded is only valid until more
        /// bytes are read.
        /// </summary>
        private readonly byte[] _buffer = new byte[1024];
        private int _position;
        private bool _overflowed;

        public void Reset(){
            _position = 0;
            _overflowed = false;
        }

        public Action<ArraySegment<byte>> PacketBuilded { get; set; }

        public void Read(ArraySegment<byte> data)
        {
            for (int i = 0; i < data.Count; ++i)
            {
                byte n = data.Array[data.Offset + i];
                if (n == '\n')
                {
                    if (!_overflowed)
                        PacketBuilded(new ArraySegment<byte>(_buffer,0, _position));
                    _position = 0;
                    _overflowed = false;
                    continue; 
                }
                // A line longer than 1024 bytes is dropped whole: its later bytes are skipped, and
                // its newline only resets state without firing the callback.
                if (_position >= _buffer.Length)
                {
                    _overflowed = true;
                    continue;
                }
                _buffer[_position++] = n;
            }
        }
    }
}
