/*
 * Writes one segment of a method: a cathode word, the multiplier and emission-current DAC codes, a
 * repeat count, then a 16-bit scan count followed by each scan's block. This is the middle level
 * of the nested method encoding.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Welnovel.Msd.Communication.Frames
{
    public class MethodWritableSegment
    {
        internal void Write(BinaryWriter writer, FrameContext context)
        {
            // The bool is sent as a 16-bit 1 or 0 rather than as BinaryWriter's one-byte bool.
            writer.Write((ushort)(this.Cathode ? 1 : 0));
            writer.Write(DacWritable.Convert(DacChannel.Multiplier, this.Multiplier, context));
            writer.Write(DacWritable.Convert(DacChannel.EmCurrent, this.EmissCurrent, context));
            writer.Write(this.NumRepeats);
            // The scan count is narrowed to ushort and written before the scans themselves.
            writer.Write((ushort)this.Scans.Count);
            foreach (var scan in Scans)
            {
                scan.Write(writer, context);
            }
        }

        public bool Cathode { get; set; }

        public double Multiplier { get; set; }

        public double EmissCurrent { get; set; }

        public uint NumRepeats { get; set; }

        private readonly IList<MethodWritableScan> _scans = new List<MethodWritableScan>();
        public IList<MethodWritableScan> Scans
        {
            get { return this._scans; }
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append("  Cathode      = ").Append(this.Cathode).AppendLine();
            sb.Append("  Multiplier   = ").Append(this.Multiplier).AppendLine();
            sb.Append("  EmissCurrent = ").Append(this.EmissCurrent).AppendLine();
            sb.Append("  NumRepeats   = ").Append(this.NumRepeats).AppendLine();
            for (var i = 0; i < this.Scans.Count; i++) { sb.Append("    --- Scan #").AppendLine(i.ToString()).Append(this.Scans[i]).AppendLine(); }
            return sb.ToString();
        }
    }
}
