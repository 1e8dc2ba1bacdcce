/*
 * Encodes request 0x23 as four little-endian fields in a fixed order: a 32-bit Seed, then Step,
 * Count and Amplitude as 16-bit values, 10 bytes in all.
 */
using System;
using System.IO;
using System.Text;

namespace Welnovel.Msd.Communication.Frames
{
    internal class FreqWritable : IWritableFrame
    {
        public const byte Id = 0x23;

        byte IWritableFrame.Id
        {
            get { return FreqWritable.Id; }
        }

        void IWritableFrame.Write(BinaryWriter writer, FrameContext context)
        {
            // The write order is the wire layout, so moving a line changes the frame. The values
            // are sent raw, with no scaling.
            writer.Write(this.Seed);
            writer.Write(this.Step);
            writer.Write(this.Count);
            writer.Write(this.Amplitude);
        }

        public uint Seed { get; set; }

        public ushort Step { get; set; }

        public ushort Count { get; set; }

        public ushort Amplitude { get; set; }

        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append("Seed      = ").Append(this.Seed).AppendLine();
            sb.Append("Step      = ").Append(this.Step).AppendLine();
            sb.Append("Count     = ").Append(this.Count).AppendLine();
            sb.Append("Amplitude = ").Append(this.Amplitude).AppendLine();
            return sb.ToString();
        }
    }
}
