/*
 * Writes one scan block of a method. Five lens and energy settings become DAC codes through
 * DacWritable.Convert, followed by a fixed-point down-sampling ratio, a 32-bit step count, and
 * start/end pairs for four ramped quantities. The order of the writes is the wire layout, so
 * reordering them changes the frame. The NegativeIons flag has no word of its own and is packed
 * into the ElecLens code.
 */
using System;
using System.IO;
using System.Text;
using Welnovel.Msd.Communication.Helpers;

namespace Welnovel.Msd.Communication.Frames
{
    public class MethodWritableScan
    {
        internal void Write(BinaryWriter writer, FrameContext context)
        {
            var elecLens = DacWritable.Convert(DacChannel.ElecLens, this.ElecLens, context);
            // Bit 0 of the ElecLens code is overwritten by NegativeIons, so the code's lowest bit
            // is lost: 0x1234 with NegativeIons set goes out as 0x1235.
            writer.Write((ushort)BitsExtension.SetOrClear(Bits.Bit0, elecLens, this.NegativeIons));
            writer.Write(DacWritable.Convert(DacChannel.ElEnergy, this.ElEnergy, context));
            writer.Write(DacWritable.Convert(DacChannel.Lens1, this.Lens1, context));
            // The Lens2 property is converted on the Lens2Gate channel.
            writer.Write(DacWritable.Convert(DacChannel.Lens2Gate, this.Lens2, context));
            writer.Write(DacWritable.Convert(DacChannel.Lens3, this.Lens3, context));
            // The ratio is sent as 16.16 fixed point, so 1.5 becomes 98304.
            writer.Write(IntConverter.ToUInt32(this.DownSamplingRatio * 65536));
            writer.Write(this.NumSteps);
            // The four pairs are written raw, each as start then end: Rf and Dc as unsigned, Rod
            // and Pref as signed 16-bit.
            writer.Write(this.StartRf);
            writer.Write(this.EndRf);
            writer.Write(this.StartDc);
            writer.Write(this.EndDc);
            writer.Write(this.StartRod);
            writer.Write(this.EndRod);
            writer.Write(this.StartPref);
            writer.Write(this.EndPref);
        }

        public double ElecLens { get; set; }

        public bool NegativeIons { get; set; }

        public double ElEnergy { get; set; }

        public double Lens1 { get; set; }

        public double Lens2 { get; set; }

        public double Lens3 { get; set; }

        public double DownSamplingRatio { get; set; }

        public uint NumSteps { get; set; }

        public ushort StartRf { get; set; }

        public ushort EndRf { get; set; }

        public ushort StartDc { get; set; }

        public ushort EndDc { get; set; }

        public short StartRod { get; set; }

        public short EndRod { get; set; }

        public short StartPref { get; set; }

        public short EndPref { get; set; }

        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append("    ElecLens          = ").Append(this.ElecLens).AppendLine();
            sb.Append("    NegativeIons      = ").Append(this.NegativeIons).AppendLine();
            sb.Append("    ElEnergy          = ").Append(this.ElEnergy).AppendLine();
            sb.Append("    Lens1             = ").Append(this.Lens1).AppendLine();
            sb.Append("    Lens2             = ").Append(this.Lens2).AppendLine();
            sb.Append("    Lens3             = ").Append(this.Lens3).AppendLine();
            sb.Append("    DownSamplingRatio = ").Append(this.DownSamplingRatio).AppendLine();
            sb.Append("    NumSteps          = ").Append(this.NumSteps).AppendLine();
            sb.Append("    StartRf           = ").Append(this.StartRf).AppendLine();
            sb.Append("    EndRf             = ").Append(this.EndRf).AppendLine();
            sb.Append("    StartDc           = ").Append(this.StartDc).AppendLine();
            sb.Append("    EndDc             = ").Append(this.EndDc).AppendLine();
            sb.Append("    StartRod          = ").Append(this.StartRod).AppendLine();
            sb.Append("    EndRod            = ").Append(this.EndRod).AppendLine();
            sb.Append("    StartPref         = ").Append(this.StartPref).AppendLine();
            sb.Append("    EndPref           = ").Append(this.EndPref).AppendLine();
            return sb.ToString();
        }
    }
}
