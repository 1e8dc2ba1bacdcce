/*
 * Builds the frame that sets one DAC output. The body is a fixed 32-bit constant, the channel as
 * one byte, and then a 16-bit raw value that Convert computes from a physical value. Convert
 * scales differently per channel and, for several channels, passes candidate expressions to
 * context.Identify.OnHardVersion or reads context.Configuration, so the context must be populated
 * before writing.
 */
using System.IO;
using System.Text;
using Welnovel.Msd.Communication.Helpers;

namespace Welnovel.Msd.Communication.Frames
{
    /// <summary>
    /// 设置DAC
    /// </summary>
    internal class DacWritable : IWritableFrame
    {
        public const byte Id = 40;

        byte IWritableFrame.Id
        {
            get { return Id; }
        }

        void IWritableFrame.Write(BinaryWriter writer, FrameContext context)
        {
            writer.Write(3661702568U);
            writer.Write((byte)Channel);
            writer.Write(Convert(Channel, Value, context));
        }

        /// <summary>
        /// Unsigned channels are computed through ToUInt16 and then reinterpreted by the final
        /// short cast, so raw 0xC000 is sent with the same bits as -16384. A channel without a case
        /// leaves the result at 0.
        /// </summary>
        internal static short Convert(DacChannel channel, double value, FrameContext context)
        {
            int result = 0;
            switch (channel)
            {
                case DacChannel.Multiplier:
                    // Full scale is 0x10000 at MaxMultiplierVoltage, trimmed by 38.1/38. For
                    // example, half the maximum gives 32768*38.1/38 ≈ 32854.
                    result = IntConverter.ToUInt16(value / context.Configuration.MaxMultiplierVoltage * 0x10000 * 38.1 / 38);
                    break;
                case DacChannel.ElecLens:
                    // Hardware version 3 uses the signed formula below. Other versions pass four
                    // candidate expressions to OnHardVersion.
                    if (context.Identify.HardVersion != 3)
                    {
                        result = IntConverter.ToUInt16(context.Identify.OnHardVersion(
                            150 * (value / 2000 - 0.0005) / 10 * 0x10000,
                            double.NaN,
                            -value / 130 * 32768 + 32768,
                            double.NaN));
                    }
                    else
                    {
                        // For example, a value of 65 gives 65/130*32768 = 16384.
                        result = IntConverter.ToInt16(value / 130 * 32768);
                    }
                    break;
                case DacChannel.ElEnergy:
                    // OnHardVersion supplies a factor (75 or 150 among its candidates) that scales
                    // the offset-corrected value. For example, with factor 75 a value of 18.5
                    // gives (20/2000-0.0005)/10*65536*75 ≈ 4669.
                    result = IntConverter.ToUInt16(context.Identify.OnHardVersion(
                        75, 150,
                        double.NaN,
                        double.NaN)
                        * ((value + 1.5) / 2000 - 0.0005) / 10 * 0x10000);
                    break;
                case DacChannel.EmCurrent:
                    // 500 is full scale 0x10000, so 250 gives 32768.
                    result = IntConverter.ToUInt16(value / 500 * 0x10000);
                    break;
                case DacChannel.Aux1:
                    result = IntConverter.ToInt16(context.Identify.OnHardVersion(
                        value / 10 * 32768,
                        double.NaN,
                        -value / 130 * 32768,
                        value / 130 * 32768));
                    break;
                case DacChannel.Bender:
                    result = IntConverter.ToInt16(value / 500 * 32768 * 1.02);
                    break;
                case DacChannel.PrefOffset:
                case DacChannel.Lens1:
                case DacChannel.Lens3:
                case DacChannel.Lens2Gate:
                    // The four lens-type channels share one formula whose sign comes from the -1
                    // or 1 candidate. For example, factor -1 and a value of 65 give -16384.
                    result = IntConverter.ToInt16(context.Identify.OnHardVersion(
                        -1,
                        double.NaN,
                        double.NaN,
                        1)
                        * value / 130 * 32768);
                    break;
                case DacChannel.CiFlow:
                    // 5 maps to 0x10000 with a 1.01 trim, so 2.5 gives about 33096.
                    result = IntConverter.ToUInt16(value / 5 * 0x10000 * 1.01);
                    break;
                case DacChannel.RodOffset:
                    // ±100 is full scale with the 1.02 factor, so 50 gives about 16712.
                    result = IntConverter.ToInt16(value / 100 * 32768 * 1.02);
                    break;
            }
            return (short)result;
        }

        /// <summary>
        /// DAC通道
        /// </summary>
        public DacChannel Channel { get; set; }

        /// <summary>
        /// DAC值
        /// </summary>
        public double Value { get; set; }

        public override string ToString()
        {
            var builder = new StringBuilder();
            builder.Append("Channel = ").Append(Channel).AppendLine();
            builder.Append("Value   = ").Append(Value).AppendLine();
            return builder.ToString();
        }
    }
}
