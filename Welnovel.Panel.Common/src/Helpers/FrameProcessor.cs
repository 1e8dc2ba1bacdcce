/*
 * Frames and deframes byte packets. CreatePacket appends a CRC, escapes the special bytes and
 * wraps the result between BOF and EOF. Read is a byte-at-a-time state machine whose position and
 * escape flag persist across calls, so a frame may span several chunks; on each EOF it hands the
 * unescaped payload plus CRC to PacketReaded. Both buffers are reused, so a returned or delivered
 * segment is valid only until the next call, and one instance serves one stream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Welnovel.Converter.Logger;

namespace Welnovel.Panel.Common.Helpers
{
  public class FrameProcessor
  {
    public const byte FrameBof = 0xC0;
    public const byte FrameEof = 0xC1;
    public const byte FrameEscape = 0x7D;
    /// <summary>
    /// An escaped byte is sent as 0x7D followed by the byte XOR 0x20: 0xC0 becomes 0x7D 0xE0 and
    /// 0x7D becomes 0x7D 0x5D.
    /// </summary>
    public const byte FrameEscapeMask = 0x20;

    private readonly byte[] _receiveBuffer = new byte[102400];
    private readonly MemoryStream _sendStream = new MemoryStream(102400);
    /// <summary>
    /// Next write index into _receiveBuffer; -1 means bytes are discarded until the next BOF.
    /// </summary>
    private int _position;

    private bool _escaped;

    public void Read(ArraySegment<byte> data)
    {
      if (data.Array == null)
        return;

      for (var ofs = data.Offset; ofs < data.Offset + data.Count; ofs++)
      {
        var item = data.Array[ofs];

        if (item == FrameBof)
        {
          _position = 0;
          _escaped = false;
          continue;
        }

        // The escape byte itself is not stored; it only marks the next data byte for unmasking.
        if (item == FrameEscape)
        {
          _escaped = true;
          continue;
        }

        // The handler is called even when the CRC check fails, and the mismatch is only logged.
        // After an overflow or a Reset the position is -1, and the EOF is ignored.
        if (item == FrameEof)
        {
          if (_position < 0)
            continue;

          var buffer = new ArraySegment<byte>(_receiveBuffer, 0, _position);
          var isValid = Crc.CheckCrc(buffer);

          if (!isValid)
            EventsLogger.Info(this, @"Несоответствие контрольной суммы {0}", string.Join(@" ", _receiveBuffer.Take(buffer.Count).Select(by=>by.ToString(@"X2"))));

          // PacketReaded must be set before any EOF arrives, otherwise this throws
          // NullReferenceException.
          PacketReaded(buffer);
          continue;
        }

        if (_position >= 0)
        {
          if (_escaped)
          {
            item ^= FrameEscapeMask;
            _escaped = false;
          }

          // Checked after unescaping: a frame longer than 102400 bytes switches to discard mode,
          // and the rest of it up to the next BOF is dropped.
          if (_position >= _receiveBuffer.Length)
          {
            _position = -1;
            continue;
          }

          _receiveBuffer[_position++] = item;
        }
      }
    }

    /// <summary>
    /// Обработчик входящего пакета
    /// </summary>
    public Action<ArraySegment<byte>> PacketReaded { get; set; }

    public void Reset()
    {
      _position = -1;
      _escaped = false;
    }

    public ArraySegment<byte> CreatePacket(IEnumerable<byte> source)
    {
      _sendStream.Position = 0;
      _sendStream.WriteByte(FrameBof);

      // The CRC covers the unescaped source, and its two bytes, in BitConverter's machine byte
      // order, are escaped like payload bytes.
      ushort crc = Crc.CalcCrc(source);

      foreach (var b in source.Concat(BitConverter.GetBytes(crc)))
      {
        if (b == FrameBof || b == FrameEof || b == FrameEscape)
        {
          _sendStream.WriteByte(FrameEscape);
          _sendStream.WriteByte((byte)(b ^ FrameEscapeMask));
        }
        else
        {
          _sendStream.WriteByte(b);
        }
      }

      _sendStream.WriteByte(FrameEof);
      // The segment points into the stream's internal buffer; because Position was reset rather
      // than Length, it stops at Position and stale bytes left from a longer earlier packet are
      // excluded.
      return new ArraySegment<byte>(_sendStream.GetBuffer(), 0, (int)_sendStream.Position);
    }
  }
}
