/*
 * Decodes flash reply 0x38: a 16-bit page number followed by exactly 256 data bytes, copied into a
 * buffer that is reused for each read.
 */
using System;
using System.IO;
using System.Text;

namespace Welnovel.Msd.Communication.Frames
{
    internal class FlashReadable : IReadableFrame
    {
        public const byte Id = 0x38;

        byte IReadableFrame.Id
        {
            get { return FlashReadable.Id; }
        }

        void IReadableFrame.Read(BinaryReader reader, FrameContext context)
        {
            this.Page = reader.ReadUInt16();
            // Read can return fewer bytes than asked for when the stream ends early. A short page
            // raises an exception rather than leaving a partly filled buffer, and bytes past 256
            // are left unread.
            var length = reader.Read(this.Bytes, 0, this.Bytes.Length);
            if (length != this.Bytes.Length) { throw new ApplicationException("Flash page read error (Length = " + length + ")"); }
        }

        public ushort Page
        {
            get;
            private set;
        }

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
