/*
 * Encodes method frame 0x10 as a header, then a 16-bit segment count, then the segments. The
 * header holds parameter bits, two temperatures, a minimum signal and a gas-flow DAC code. Each
 * segment writes its own scans in turn, so the nesting MethodWritable, MethodWritableSegment,
 * MethodWritableScan produces one flat stream in which every count comes before its items. Write
 * does not clear Segments, so a reused instance sends whatever the list currently holds.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using Welnovel.Msd.Communication.Helpers;

namespace Welnovel.Msd.Communication.Frames
{
    public class MethodWritable : IWritableFrame
    {
        public const byte Id = 0x10;

        byte IWritableFrame.Id
        {
            get { return MethodWritable.Id; }
        }

        void IWritableFrame.Write(BinaryWriter writer, FrameContext context)
        {
            // The parameter flags are narrowed to 16 bits on the wire.
            writer.Write((ushort)this.Params);
            // Temperatures are sent in hundredths, so 150.25 becomes 15025 via
            // IntConverter.ToUInt16.
            writer.Write(IntConverter.ToUInt16(this.SourceTemp * 100));
            writer.Write(IntConverter.ToUInt16(this.LineTemp * 100));
            writer.Write(this.MinSignal);
            writer.Write(DacWritable.Convert(DacChannel.CiFlow, this.CiGasFlow, context));
            // The count is narrowed to ushort and written before the segments it describes.
            writer.Write((ushort)this.Segments.Count);
            foreach (var segment in this.Segments)
            {
                segment.Write(writer, context);
            }
        }

        public MethodWritableParams Params { get; set; }

        public double SourceTemp { get; set; }

        public double LineTemp { get; set; }

        public short MinSignal { get; set; }

        public double CiGasFlow { get; set; }

        private readonly IList<MethodWritableSegment> _segments = new List<MethodWritableSegment>();
        public IList<MethodWritableSegment> Segments
        {
            get { return this._segments; }
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append("Params     = ").Append(this.Params).AppendLine();
            sb.Append("SourceTemp = ").Append(this.SourceTemp).AppendLine();
            sb.Append("LineTemp   = ").Append(this.LineTemp).AppendLine();
            sb.Append("MinSignal  = ").Append(this.MinSignal).AppendLine();
            sb.Append("CiGasFlow  = ").Append(this.CiGasFlow).AppendLine();
            for (var i = 0; i < this.Segments.Count; i++) { sb.Append("  --- Segment #").AppendLine(i.ToString()).Append(this.Segments[i]).AppendLine(); }
            return sb.ToString();
        }
    }
}
