/*
 * Decodes data frame 0x10: a fixed header of counters, indexes and a time stamp, then sample
 * values that fill the rest of the stream. The scan word carries two things, a 15-bit counter and
 * a last-frame flag in bit 15, which are split apart here. The identify flags held in the frame
 * context set the sample width: 32-bit signed when ElectDataInt32 is set, otherwise 16-bit
 * unsigned. One instance is reused for every frame, so each Read replaces the previous header and
 * samples.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Welnovel.Msd.Communication.Helpers;

namespace Welnovel.Msd.Communication.Frames
{
    internal class ElectDataReadable : IReadableFrame
    {
        public const byte Id = 0x10;

        byte IReadableFrame.Id
        {
            get { return ElectDataReadable.Id; }
        }

        void IReadableFrame.Read(BinaryReader reader, FrameContext context)
        {
            this.AnalyseFrameCounter = reader.ReadUInt32();
            var scan = reader.ReadUInt16();
            // Bit 15 is removed to leave the counter and read again as the flag, so 0x8005 gives
            // ScanFrameCounter 5 and IsLastScanFrame true.
            this.ScanFrameCounter = (ushort)BitsExtension.Clear(Bits.Bit15, scan);
            this.IsLastScanFrame = BitsExtension.IsSetAny(Bits.Bit15, scan);
            this.Counter = reader.ReadUInt16();
            this.SegmentIndex = reader.ReadUInt16();
            this.SegmentCounter = reader.ReadUInt32();
            this.ScanIndex = reader.ReadUInt16();
            this.Time = reader.ReadUInt32();
            // The list is cleared first because this instance is reused; without it, samples from
            // earlier frames would pile up.
            this.Values.Clear();
            // Samples are read until PeekChar reports end of input, so the payload length alone
            // decides how many values there are.
            while (reader.PeekChar() >= 0)
            {
                // The width is chosen per sample from the context flag. In 16-bit mode the bytes
                // FF FF become 65535, widened to int without sign.
                this.Values.Add(context.Identify.Flags.HasFlag(IdentifyFlags.ElectDataInt32) ? (int)reader.ReadInt32() : reader.ReadUInt16());
            }
        }

        public uint AnalyseFrameCounter { get; private set; }

        public ushort ScanFrameCounter { get; private set; }

        public bool IsLastScanFrame { get; private set; }

        public ushort Counter { get; private set; }

        public ushort SegmentIndex { get; private set; }

        public uint SegmentCounter { get; private set; }

        public ushort ScanIndex { get; private set; }

        public uint Time { get; private set; }

        /// <summary>
        /// The capacity of 2048 only presizes the list, which still grows past it.
        /// </summary>
        private readonly List<int> _values = new List<int>(2048);
        internal IList<int> Values
        {
            get { return this._values; }
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append("AnalyseFrameCounter = ").Append(this.AnalyseFrameCounter).AppendLine();
            sb.Append("ScanFrameCounter    = ").Append(this.ScanFrameCounter).AppendLine();
            sb.Append("IsLastScanFrame     = ").Append(this.IsLastScanFrame).AppendLine();
            sb.Append("Counter             = ").Append(this.Counter).AppendLine();
            sb.Append("SegmentIndex        = ").Append(this.SegmentIndex).AppendLine();
            sb.Append("SegmentCounter      = ").Append(this.SegmentCounter).AppendLine();
            sb.Append("ScanIndex           = ").Append(this.ScanIndex).AppendLine();
            sb.Append("Time                = ").Append(this.Time).AppendLine();
            sb.Append("Values.Count        = ").Append(this.Values.Count).AppendLine();
            return sb.ToString();
        }
    }
}
