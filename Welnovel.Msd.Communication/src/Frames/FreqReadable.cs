/*
 * Decodes frame 0x23 into 16-bit samples. In each sample, bit 0 is split off as an overload flag
 * and the rest is kept as a signed value, which FreqItem can scale to a voltage. The list is
 * cleared and refilled on each read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Welnovel.Msd.Communication.Helpers;

namespace Welnovel.Msd.Communication.Frames
{
    public struct FreqItem
    {
        public readonly short Value;
        public readonly bool IsOverload;

        public double Voltage
        {
            // 32768 counts map to 10, so 16384 gives 5.0 and -32768 gives -10.0.
            get { return (double)this.Value * 10 / 32768; }
        }

        public FreqItem(short value, bool isOverload)
        {
            this.Value = value;
            this.IsOverload = isOverload;
        }
    }

    internal class FreqReadable : IReadableFrame
    {
        public const byte Id = 0x23;

        byte IReadableFrame.Id
        {
            get { return FreqReadable.Id; }
        }

        void IReadableFrame.Read(BinaryReader reader, FrameContext context)
        {
            this.Values.Clear();
            while (reader.PeekChar() >= 0)
            {
                var value = reader.ReadInt16();
                // Bit 0 is cleared in the stored value, so the raw 257 (0x0101) becomes Value 256
                // with IsOverload true.
                this.Values.Add(new FreqItem((short)BitsExtension.Clear(Bits.Bit0, value), BitsExtension.IsSetAny(Bits.Bit0, value)));
            }
        }

        /// <summary>
        /// The capacity of 32768 only presizes the list.
        /// </summary>
        private readonly List<FreqItem> _values = new List<FreqItem>(32768);
        public IList<FreqItem> Values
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
