/*
 * Incremental framing for the same 0x55 / 0xAA scheme. Read feeds arbitrary chunks byte by byte
 * through a state machine and calls PacketReaded with each frame whose XOR checksum matches.
 * Encode builds an outgoing frame in a reused buffer. State carries over between Read calls, so a
 * frame may span chunks, and Reset goes back to looking for a start byte.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Welnovel.Converter.Logger;

namespace Welnovel.Panel.PM2.Helpers
{
    internal class Pm2FrameProcessor
    {
        public const byte FrameBof = 0x55;
        public const byte FrameEscape = 0xAA;
        /// <summary>
        /// -1 means no frame has started; otherwise it is the number of decoded bytes in _buffer.
        /// </summary>
        private int _position = -1;
        private readonly byte[] _buffer = new byte[10240];
        private readonly MemoryStream _writeBuffer = new MemoryStream(1024);
        private bool _escape;
        private bool _lengthReading;
        private int _length;

        public void Read(ArraySegment<byte> data)
        {
            if (data.Array == null)
                return;

            for (var i = data.Offset; i < data.Offset + data.Count; i++)
            {
                var b = data.Array[i];

                switch (b)
                {
                    // A raw 0x55 always starts a new frame and discards any partial one.
                    case FrameBof:
                        _position = 0;
                        _lengthReading = true;
                        continue;
                    case FrameEscape:
                        // The escape flag applies to the next byte even if no frame has started.
                        _escape = true;
                        continue;
                }

                if (_position < 0)
                    continue;

                if (_escape)
                {
                    // 0xFF ^ 0xAA gives 0x55, and 0x00 ^ 0xAA gives 0xAA.
                    b ^= FrameEscape;
                    _escape = false;
                }

                // The first decoded byte after the start is the length. It is also kept in _buffer
                // as part of the checksummed data.
                if (_lengthReading)
                {
                    _length = b;
                    _lengthReading = false;
                }

                _buffer[_position++] = b;

                // A frame is complete at length + 2 decoded bytes. For example, in 55 02 10 20 32
                // the length is 2 and the checksum is 02 ^ 10 ^ 20 = 32, so [02, 10, 20] is
                // delivered.
                if (_length + 2 != _position)
                    continue;

                var cs = CalcCs(_buffer.Take(_position - 1));

                if (cs != _buffer[_position - 1])
                {
                    EventsLogger.Info(this, "Несоответствие контрольной суммы {0} != {1}", cs, _buffer[_position - 1]);    
                    Reset();
                    continue;
                }

                // The segment points into _buffer, which the next frame overwrites, so a handler
                // that keeps the data must copy it. PacketReaded must be set before a valid frame
                // arrives.
                PacketReaded(new ArraySegment<byte>(_buffer, 0, _position - 1));
                Reset();
            }
        }

        public void Reset()
        {
            _position = -1;
            _escape = false;
            _lengthReading = false;
            _length = 0;
        }

        public Action<ArraySegment<byte>> PacketReaded { get; set; }

        /// <summary>
        /// The checksum is taken over everything written so far, including the 0x55 start byte and
        /// the escape pairs, and is appended without escaping. The returned segment shares
        /// _writeBuffer's array, so it stays valid only until the next Encode call.
        /// </summary>
        public ArraySegment<byte> Encode(IEnumerable<byte> source)
        {
            _writeBuffer.Position = 0;
            _writeBuffer.WriteByte(FrameBof);

            foreach (var item in source)
            {
                switch (item)
                {
                    case FrameBof:
                        _writeBuffer.WriteByte(FrameEscape);
                        _writeBuffer.WriteByte(0xFF);
                        break;
                    case FrameEscape:
                        _writeBuffer.WriteByte(FrameEscape);
                        _writeBuffer.WriteByte(0);
                        break;
                    default:
                        _writeBuffer.WriteByte(item);
                        break;
                }
            }

            var cs = CalcCs(_writeBuffer.GetBuffer().Take((int)_writeBuffer.Position));

            _writeBuffer.WriteByte(cs);
            
            return new ArraySegment<byte>(_writeBuffer.GetBuffer(), 0, (int) _writeBuffer.Position);
        }

        private static byte CalcCs(IEnumerable<byte> source)
        {
            return source.Aggregate<byte, byte>(0, (current, b) => (byte)(current ^ b));
        }
    }
}
