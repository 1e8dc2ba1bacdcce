/*
 * Defines the scan-control command frames. Stop (17) and soft start (18) have empty bodies, while
 * the retransmit request (19) and the spectrum acknowledgement (20) each carry a single 32-bit
 * spectrum counter.
 */
using System.IO;
using System.Text;

namespace Welnovel.Msd.Communication.Frames
{
    /// <summary>
    /// 停止扫描命令
    /// </summary>
    internal class StopMethodWritable : IWritableFrame
    {
        public const byte Id = 17;

        byte IWritableFrame.Id
        {
            get { return Id; }
        }

        /// <summary>
        /// The body is empty, so the ID alone is the command.
        /// </summary>
        void IWritableFrame.Write(BinaryWriter writer, FrameContext context)
        {
        }
    }

    /// <summary>
    /// 软启动命令
    /// </summary>
    internal class SoftStartWritable : IWritableFrame
    {
        public const byte Id = 18;

        byte IWritableFrame.Id
        {
            get { return Id; }
        }

        /// <summary>
        /// Also empty-bodied; it differs from StopMethodWritable only in its ID.
        /// </summary>
        void IWritableFrame.Write(BinaryWriter writer, FrameContext context)
        {
        }
    }

    /// <summary>
    /// 要求重传谱图命令
    /// </summary>
    internal class RepeatElectDataWritable : IWritableFrame
    {
        public const byte Id = 19;

        byte IWritableFrame.Id
        {
            get { return Id; }
        }

        void IWritableFrame.Write(BinaryWriter writer, FrameContext context)
        {
            // The counter is written as a 4-byte little-endian uint, so the body is exactly four
            // bytes.
            writer.Write(AnalyseFrameCounter);
        }

        /// <summary>
        /// 需要重传的谱图编号
        /// </summary>
        public uint AnalyseFrameCounter { get; set; }

        public override string ToString()
        {
            var builder = new StringBuilder();
            builder.Append("AnalyseFrameCounter = ").Append(AnalyseFrameCounter).AppendLine();
            return builder.ToString();
        }
    }

    /// <summary>
    /// 应答接收谱图命令
    /// </summary>
    internal class AckElectDataWritable : IWritableFrame
    {
        public const byte Id = 20;

        byte IWritableFrame.Id
        {
            get { return Id; }
        }

        void IWritableFrame.Write(BinaryWriter writer, FrameContext context)
        {
            // Uses the same 4-byte layout as RepeatElectDataWritable, so only the ID tells a
            // receiver whether the spectrum is being acknowledged or requested again.
            writer.Write(AnalyseFrameCounter);
        }

        /// <summary>
        /// 应答的谱图编号
        /// </summary>
        public uint AnalyseFrameCounter { get; set; }

        public override string ToString()
        {
            var builder = new StringBuilder();
            builder.Append("AnalyseFrameCounter = ").Append(AnalyseFrameCounter).AppendLine();
            return builder.ToString();
        }
    }
}
