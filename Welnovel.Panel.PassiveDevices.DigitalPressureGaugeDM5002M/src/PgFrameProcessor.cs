/*
 * Reassembles 19-byte frames from bytes that may arrive in arbitrary chunks. Until the four-byte
 * header _bof matches, the buffer acts as a sliding window. After a match, bytes are collected
 * until 19 are held, PacketReaded receives them, and the state clears.
 */
using System;
using System.Linq;
using System.IO;

namespace Welnovel.Panel.PassiveDevices.DigitalPressureGaugeDM5002M
{
  internal class PgFrameProcessor
  {
    private readonly byte[] _receiveBuffer = new byte[102400];
    private int _position;
    private readonly MemoryStream _sendStream = new MemoryStream(102400);
    private bool _started;

    public Action<ArraySegment<Byte>> PacketReaded { get; set; }

    public void Read(ArraySegment<byte> data)
    {
      if (data.Array == null) { return; }

      for (int i = data.Offset; i < data.Offset + data.Count; i++)
      {
        var currentByte = data.Array[i];
        
        _receiveBuffer[_position++] = currentByte;

        if (_started || _position >= 4)
        {
          if (!_started && !_receiveBuffer.Take(4).SequenceEqual(_bof))
          {
            // Drops the oldest byte. For example, 00 ff ff ff shifts to ff ff ff with _position 3,
            // so a following 86 completes the header.
            Array.Copy(_receiveBuffer, 1, _receiveBuffer, 0, 4);
            _position--;
            continue;
          }
          _started = true;

          //блок измерения
          if (_position >= 19)
          {
            // The segment points into the reused buffer, which later bytes overwrite.
            PacketReaded(new ArraySegment<byte>(_receiveBuffer, 0, 19));

            _position = 0;
            _started = false;
          }
        }
      }
    }

    private static readonly Byte[] _bof = {0xff, 0xff, 0xff, 0x86};

    public void Reset()
    {
      _position = 0;
      _started = false;
    }
  }
}
