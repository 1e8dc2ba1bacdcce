/*
 * Decodes a DLE-framed byte stream into packets and frames outgoing packets the same way. On
 * input, DLE STX restarts the packet buffer, DLE DLE stores one literal DLE, DLE ETX hands the
 * buffered bytes to PacketReaded, and DLE followed by any other byte drops both. _buffer,
 * _position and _isDle persist between AddBytes calls, so a frame may arrive split across chunks,
 * even between a DLE and its next byte. Both directions return segments over reused fixed buffers,
 * so a caller must use or copy a segment before the next call.
 */
using System;
using Welnovel.Panel.MelsaNia.Helpers;

namespace Welnovel.Panel.MelsaNia.Communication
{
    public class ProtocolEncoder
    {
        private readonly byte[] _buffer = new byte[1024];
        private readonly byte[] _outBuffer = new byte[1024];
        private int _position;
        private bool _isDle;
        public const byte DLE = 0x10;
        public const byte STX = 0x02;
        public const byte ETX = 0x03;

        public Action<ArraySegment<byte>> PacketReaded { get; set; }

        public void AddBytes(ArraySegment<byte> bytes)
        {
            if (bytes.Array == null)
                return;
            for (var index = bytes.Offset; index < bytes.Offset + bytes.Count; index++)
            {
                var b = bytes.Array[index];
                if (_isDle)
                {
                    try
                    {
                        switch (b)
                        {
                            case STX:
                                _position = 0;
                                break;
                            case DLE:
                                AppendByte(DLE);
                                break;
                            case ETX:
                                // The segment covers _buffer itself. _position is not reset here,
                                // so bytes after ETX keep accumulating until the next DLE STX.
                                PacketReaded(new ArraySegment<byte>(_buffer, 0, _position));
                                break;
                        }
                    }
                    finally
                    {
                        _isDle = false;
                    }
                }
                else if (b == DLE)
                    _isDle = true;
                else
                    AppendByte(b);
            }
        }

        private void AppendByte(byte b)
        {
            // With 1024 bytes already stored the buffer wraps: the 1025th byte lands at index 0
            // and earlier content is lost.
            if (_position >= _buffer.Length)
            {
                _position = 0;
                Converter.Logger.EventsLogger.Debug(this, "Неизвестный протокол.");
            }
            _buffer[_position++] = b;
        }

        public ArraySegment<byte> EncodePacket(ArraySegment<byte> source)
        {
            if (source.Array == null)
                return source;
            Crc.MakeCrc(source);
            var count = 2;
            _outBuffer[0] = DLE;
            _outBuffer[1] = STX;
            // Example: payload 01 10 02 becomes 10 02 01 10 10 02 10 03. Only DLE is doubled,
            // because STX or ETX inside the frame is never preceded by a lone DLE.
            for (var index = source.Offset; index < source.Offset + source.Count; index++)
            {
                var b = source.Array[index];
                if (b == DLE)
                    _outBuffer[count++] = DLE;
                _outBuffer[count++] = b;
            }
            _outBuffer[count++] = DLE;
            _outBuffer[count++] = ETX;
            return new ArraySegment<byte>(_outBuffer, 0, count);
        }
    }
}
