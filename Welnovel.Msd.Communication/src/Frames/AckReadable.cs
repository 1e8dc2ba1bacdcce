/*
 * Decodes the acknowledgement frame with ID 0. Its body is a single byte holding the ID of the
 * packet being acknowledged, and ToString renders that ID for logging.
 */
using System.IO;
using System.Text;
using Welnovel.Msd.Communication.Helpers;

namespace Welnovel.Msd.Communication.Frames
{
    internal class AckReadable : IReadableFrame
    {
        public const byte Id = 0;

        byte IReadableFrame.Id
        {
            get { return Id; }
        }

        /// <summary>
        /// Consumes exactly one byte of the body and ignores the context argument.
        /// </summary>
        void IReadableFrame.Read(BinaryReader reader, FrameContext context)
        {
            PacketId = reader.ReadByte();
        }

        /// <summary>
        /// 数据包ID
        /// </summary>
        public byte PacketId { get; set; }

        public override string ToString()
        {
            var builder = new StringBuilder();
            builder.Append("PacketId = ").Append(PacketId).AppendLine();
            return builder.ToString();
        }
    }
}
