/*
 * Encodes the outgoing alarm frame, which shares ID 4 with AlarmsReadable. Its body is the Clear
 * flags written as one little-endian 16-bit word.
 */
using System.IO;
using System.Text;

namespace Welnovel.Msd.Communication.Frames
{
    internal class AlarmsWritable : IWritableFrame
    {
        public const byte Id = 4;

        byte IWritableFrame.Id
        {
            get { return Id; }
        }

        void IWritableFrame.Write(BinaryWriter writer, FrameContext context)
        {
            // The cast to ushort fixes the body at two bytes, the same width AlarmsReadable reads.
            writer.Write((ushort)Clear);
        }

        /// <summary>
        /// 清除的报警状态
        /// </summary>
        public AlarmsState Clear { get; set; }

        public override string ToString()
        {
            var builder = new StringBuilder();
            builder.Append("Clear = ").Append(Clear).AppendLine();
            return builder.ToString();
        }
    }
}
