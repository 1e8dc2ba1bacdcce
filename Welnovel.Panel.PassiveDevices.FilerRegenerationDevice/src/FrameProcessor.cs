/*
 * Collects incoming bytes in a fixed 1024-byte buffer and passes each line ended by 0x0D to
 * PacketBuilded, without the terminator. State carries over between Read calls, so a line may span
 * several chunks, and Reset discards a partial line.
 */
using System;

namespace Welnovel.Panel.PassiveDevices.FilerRegenerationDevice
{
    internal class FrameProcessor
    {
        private readonly byte[] _buffer = new byte[1024];

        /// <summary>
        /// Count of bytes of the current line already stored in the buffer.
        /// </summary>
        private int _position;

        /// <summary>
        /// Set once the current line exceeds the buffer, and cleared at the next 0x0D or by Reset.
        /// </summary>
        private bool _overflowed;

        public void Reset()
        {
            this._position = 0;
            this._overflowed = false;
        }

        /// <summary>
        /// Invoked synchronously for each line; the segment it receives stays valid only until the
        /// next byte is stored.
        /// </summary>
        public Action<ArraySegment<byte>> PacketBuilded { get; set; }


        public void Read(ArraySegment<byte> data)
        {
            for (int i = 0; i < data.Count; i++)
            {
                var b = data.Array[data.Offset + i];

                //  Found 0x0D
                if (b == 0x0D)
                {
                    // Two 0x0D bytes in a row produce an empty segment with a count of 0.
                    if (!this._overflowed)
                        PacketBuilded(new ArraySegment<byte>(this._buffer, 0, this._position));

                    this._position = 0;
                    this._overflowed = false;

                    continue;
                }

                //  Line longer than the buffer: drop it up to the next 0x0D
                if (this._overflowed || this._position >= this._buffer.Length)
                {
                    this._overflowed = true;
                    this._position = 0;

                    continue;
                }

                this._buffer[this._position++] = b;
            }
        }
    }
}
