/*
 * Reads and writes the digital I/O state as DigitalState flags. GetDigitalWritable sends an empty
 * request with ID 42, the same ID DigitalReadable decodes from a one-word body. SetDigitalWritable
 * (ID 41) sends a fixed 32-bit constant followed by separate Set and Clear masks, so bits can be
 * turned on and off in one frame.
 */
using System.IO;
using System.Text;

namespace Welnovel.Msd.Communication.Frames
{
    /// <summary>
    /// 获取数字(IO)状态
    /// </summary>
    internal class DigitalReadable : IReadableFrame
    {
        public const byte Id = 42;

        byte IReadableFrame.Id
        {
            get { return Id; }
        }

        void IReadableFrame.Read(BinaryReader reader, FrameContext context)
        {
            // The word is cast to DigitalState without a check, so undefined bits are kept.
            State = (DigitalState)reader.ReadUInt16();
        }

        public DigitalState State { get; private set; }

        public override string ToString()
        {
            var builder = new StringBuilder();
            builder.Append("State = ").Append(State).AppendLine();
            return builder.ToString();
        }
    }

    /// <summary>
    /// 设置数字(IO)状态
    /// </summary>
    internal class SetDigitalWritable : IWritableFrame
    {
        public const byte Id = 41;

        byte IWritableFrame.Id
        {
            get { return Id; }
        }

        void IWritableFrame.Write(BinaryWriter writer, FrameContext context)
        {
            // The literal is an int, so it goes out as four little-endian bytes ahead of the two
            // 16-bit masks, giving an 8-byte body.
            writer.Write(159543604);
            writer.Write((ushort)Set);
            writer.Write((ushort)Clear);
        }

        public DigitalState Set { get; set; }
        public DigitalState Clear { get; set; }

        public override string ToString()
        {
            var builder = new StringBuilder();
            builder.Append("Set   = ").Append(Set).AppendLine();
            builder.Append("Clear = ").Append(Clear).AppendLine();
            return builder.ToString();
        }
    }

    /// <summary>
    /// 获取数字(IO)状态
    /// </summary>
    internal class GetDigitalWritable : IWritableFrame
    {
        public const byte Id = 42;

        byte IWritableFrame.Id
        {
            get { return Id; }
        }

        void IWritableFrame.Write(BinaryWriter writer, FrameContext context)
        {
        }
    }
}
