/*
 * Carries calibration data under ID 36 in both directions. GainWritable sends an amplitude and an
 * item count as two 16-bit words. GainReadable decodes a frame into GainItem pairs of signed
 * voltage and amplitude, reusing one list across reads.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using Welnovel.Msd.Communication.Helpers;

namespace Welnovel.Msd.Communication.Frames
{
    /// <summary>
    /// 校准项
    /// </summary>
    public struct GainItem
    {
        public readonly short Voltage;
        public readonly short Amplitude;

        internal GainItem(short voltage, short amplitude)
        {
            Voltage = voltage;
            Amplitude = amplitude;
        }
    }

    /// <summary>
    /// 校准表
    /// </summary>
    internal class GainReadable : IReadableFrame
    {
        public const byte Id = 36;

        byte IReadableFrame.Id
        {
            get { return Id; }
        }

        void IReadableFrame.Read(BinaryReader reader, FrameContext context)
        {
            // Clearing first keeps entries from an earlier frame out of the new table. Each entry
            // is four bytes, voltage then amplitude, and reading continues until PeekChar reports
            // the end of the stream.
            Values.Clear();
            while (reader.PeekChar() >= 0) Values.Add(new GainItem(reader.ReadInt16(), reader.ReadInt16()));
        }

        /// <summary>
        /// The starting capacity of 1024 avoids regrowth for tables up to that many entries.
        /// </summary>
        private readonly List<GainItem> _values = new List<GainItem>(1024);

        /// <summary>
        /// 校准表
        /// </summary>
        public IList<GainItem> Values
        {
            get { return _values; }
        }

        public override string ToString()
        {
            var builder = new StringBuilder();
            builder.Append("Values.Count = ").Append(Values.Count).AppendLine();
            return builder.ToString();
        }
    }

    /// <summary>
    /// 校准
    /// </summary>
    internal class GainWritable : IWritableFrame
    {
        public const byte Id = 36;

        byte IWritableFrame.Id
        {
            get { return Id; }
        }

        void IWritableFrame.Write(BinaryWriter writer, FrameContext context)
        {
            // Amplitude comes first, then Count, each as a little-endian ushort, for a 4-byte
            // body.
            writer.Write(Amplitude);
            writer.Write(Count);
        }

        /// <summary>
        /// 校准幅度
        /// </summary>
        public ushort Amplitude { get; set; }

        /// <summary>
        /// 校准项数量
        /// </summary>
        public ushort Count { get; set; }

        public override string ToString()
        {
            var builder = new StringBuilder();
            builder.Append("Amplitude = ").Append(Amplitude).AppendLine();
            builder.Append("Count     = ").Append(Count).AppendLine();
            return builder.ToString();
        }
    }
}
