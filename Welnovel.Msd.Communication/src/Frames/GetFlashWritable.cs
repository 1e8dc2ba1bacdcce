/*
 * Requests a single flash page under id 0x38, the same id that FlashReadable decodes. The payload
 * is only the 16-bit page number, which ToString shows as four hex digits.
 */
using System.IO;
using System.Text;

namespace Welnovel.Msd.Communication.Frames
{
    internal class GetFlashWritable : IWritableFrame
    {
        public const byte Id = 0x38;

        byte IWritableFrame.Id
        {
            get { return GetFlashWritable.Id; }
        }

        void IWritableFrame.Write(BinaryWriter writer, FrameContext context)
        {
            writer.Write(this.Page);
        }

        public ushort Page { get; set; }

        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append("Page = ").Append(this.Page.ToString("X4")).AppendLine();
            return sb.ToString();
        }
    }
}
