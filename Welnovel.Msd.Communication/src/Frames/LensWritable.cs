/*
 * Encodes frame 0x22 as a channel byte, the start and end values as 16-bit DAC codes, and a 16-bit
 * step count. Each value is converted by DacWritable.Convert with the matching DacChannel, and the
 * context passed to Write goes along with it, so the codes are worked out when the frame is
 * written rather than when the values are set.
 */
using System;
using System.IO;
using System.Text;

namespace Welnovel.Msd.Communication.Frames
{
    internal class LensWritable : IWritableFrame
    {
        public const byte Id = 0x22;

        byte IWritableFrame.Id
        {
            get { return LensWritable.Id; }
        }

        void IWritableFrame.Write(BinaryWriter writer, FrameContext context)
        {
            writer.Write((byte)this.Channel);
            // Start is written before End, matching the order the fields are declared in.
            writer.Write(Convert(this.Channel, this.StartValue, context));
            writer.Write(Convert(this.Channel, this.EndValue, context));
            writer.Write(this.NumSteps);
        }

        internal static short Convert(LensChannel channel, double value, FrameContext context)
        {
            switch(channel)
            {
                case LensChannel.ElecLens: return DacWritable.Convert(DacChannel.ElecLens, value, context);
                case LensChannel.Lens1: return DacWritable.Convert(DacChannel.Lens1, value, context);
                case LensChannel.Lens2Gate: return DacWritable.Convert(DacChannel.Lens2Gate, value, context);
                case LensChannel.Lens3: return DacWritable.Convert(DacChannel.Lens3, value, context);
                case LensChannel.PrefOffset: return DacWritable.Convert(DacChannel.PrefOffset, value, context);
                // Only the ElEnergy value is negated before conversion; MethodWritableScan
                // converts ElEnergy without negating it.
                case LensChannel.ElEnergy: return DacWritable.Convert(DacChannel.ElEnergy, -value, context);
                // A channel not listed here is sent as code 0.
                default: return 0;
            }
        }

        public LensChannel Channel { get; set; }

        public double StartValue { get; set; }

        public double EndValue { get; set; }

        public ushort NumSteps { get; set; }

        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append("Channel    = ").Append(this.Channel).AppendLine();
            sb.Append("StartValue = ").Append(this.StartValue).AppendLine();
            sb.Append("EndValue   = ").Append(this.EndValue).AppendLine();
            sb.Append("NumSteps   = ").Append(this.NumSteps).AppendLine();
            return sb.ToString();
        }
    }
}
