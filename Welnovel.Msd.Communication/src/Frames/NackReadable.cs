/*
 * Decodes the negative-acknowledgement frame with ID 1. Its body is one byte holding the packet ID
 * followed by a 16-bit NackError code, and IsCrc16Error flags a packet ID of 0.
 */
using System.IO;
using System.Text;
using Welnovel.Msd.Communication.Helpers;

namespace Welnovel.Msd.Communication.Frames
{
    internal class NackReadable : IReadableFrame
    {
        public const byte Id = 1;

        byte IReadableFrame.Id
        {
            get { return Id; }
        }

        void IReadableFrame.Read(BinaryReader reader, FrameContext context)
        {
            PacketId = reader.ReadByte();
            // The byte precedes the word, giving a 3-byte body.
            Error = (NackError)reader.ReadUInt16();
        }

        /// <summary>
        /// 数据包ID
        /// </summary>
        public byte PacketId { get; set; }

        /// <summary>
        /// Nack类型
        /// </summary>
        public NackError Error { get; private set; }

        internal bool IsCrc16Error
        {
            // Only the packet ID is checked; Error plays no part.
            get { return PacketId == 0; }
        }

        public override string ToString()
        {
            var builder = new StringBuilder();
            builder.Append("PacketId = ").Append(PacketId).AppendLine();
            builder.Append("Error    = ").Append(Error).AppendLine();
            return builder.ToString();
        }
    }
}
