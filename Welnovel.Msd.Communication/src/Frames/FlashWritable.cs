/*
 * Encodes flash write 0x39 as the 16-bit page number followed by the 256-byte buffer, which
 * callers fill in place because only the array reference is read-only.
 */
using System;
using System.IO;
using System.Text;

namespace Welnovel.Msd.Communication.Frames
{
    internal class FlashWritable : IWritableFrame
    {
        public const byte Id = 0x39;

        byte IWritableFrame.Id
        {
            get { return FlashWritable.Id; }
        }

        void IWritableFrame.Write(BinaryWriter writer, FrameContext context)
        {
            writer.Write(this.Page);
            // All 256 bytes are always written, with no length prefix.
            writer.Write(this.Bytes);
        }

        public ushort Page { get; set; }

        private readonly byte[] _bytes = new byte[256];
        public byte[] Bytes
        {
            get { return this._bytes; }
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append("Page  = ").Append(this.Page.ToString("X4")).AppendLine();
            sb.Append("Bytes = ").Append(BitConverter.ToString(this.Bytes)).AppendLine();
            return sb.ToString();
        }
    }
}
