/*
 * Frame 0xf2 sends the Bytes array as its entire payload, with no length prefix. Bytes starts out
 * null and must be assigned before Write or ToString.
 */
using System.IO;
using System.Text;

namespace Welnovel.Msd.Communication.Frames
{
    internal class MainRomWritable : IWritableFrame
    {
        public const byte Id = 0xf2;

        byte IWritableFrame.Id
        {
            get { return MainRomWritable.Id; }
        }

        void IWritableFrame.Write(BinaryWriter writer, FrameContext context)
        {
            writer.Write(this.Bytes);
        }

        public byte[] Bytes { get; set; }

        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append("Bytes.Count = ").Append(this.Bytes.Length).AppendLine();
            return sb.ToString();
        }
    }
}
