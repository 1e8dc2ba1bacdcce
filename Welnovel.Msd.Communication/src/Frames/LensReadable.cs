/*
 * Decodes frame 0x22 into raw signed 16-bit readings until the stream ends. Convert turns a
 * reading into a scaled value per channel, using scale factors that depend on the hardware
 * version.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Welnovel.Msd.Communication.Frames
{
    internal class LensReadable : IReadableFrame
    {
        public const byte Id = 0x22;

        byte IReadableFrame.Id
        {
            get { return LensReadable.Id; }
        }

        void IReadableFrame.Read(BinaryReader reader, FrameContext context)
        {
            this.Values.Clear();
            while (reader.PeekChar() >= 0)
            {
                this.Values.Add(reader.ReadInt16());
            }
        }

        internal static double Convert(LensChannel channel, short value, IdentifyReadable identify)
        {
            // This is the same ±10 normalisation that FreqItem uses: 32768 counts map to 10.
            var normValue = (double)value * 10 / 32768;
            if (channel == LensChannel.ElEnergy)
            {
                // The scale is 15.5 on hardware 1 and 30 otherwise, plus an offset of 1.5. For
                // example, 16384 on hardware 2 gives 5 × 30 + 1.5 = 151.5.
                return normValue * identify.OnHardVersion(30, 15.5) + 1.5;
            }
            else
            {
                // The scale is 13 on hardware 3 and 15.5 on every other version.
                return normValue * identify.OnHardVersion(15.5, Double.NaN, Double.NaN, 13);
            }
        }

        private readonly List<short> _values = new List<short>(2048);
        public IList<short> Values
        {
            get { return this._values; }
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append("Values.Count = ").Append(this.Values.Count).AppendLine();
            return sb.ToString();
        }
    }
}
