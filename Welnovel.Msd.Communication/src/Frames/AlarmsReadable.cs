/*
 * Decodes the alarm status frame with ID 4. Its body is one little-endian 16-bit word cast
 * directly to the AlarmsState enum, and ToString prints the enum's text for logging.
 */
using System.IO;
using System.Text;

namespace Welnovel.Msd.Communication.Frames
{
    /// <summary>
    /// 报警状态
    /// </summary>
    public class AlarmsReadable : IReadableFrame
    {
        public const byte Id = 4;

        byte IReadableFrame.Id
        {
            get { return Id; }
        }

        void IReadableFrame.Read(BinaryReader reader, FrameContext context)
        {
            // Any bit pattern is accepted, so bits with no named AlarmsState member survive the
            // cast and appear numerically in ToString.
            State = (AlarmsState)reader.ReadUInt16();
        }

        /// <summary>
        /// 仪器状态
        /// </summary>
        public AlarmsState State { get; internal set; }

        public override string ToString()
        {
            var builder = new StringBuilder();
            builder.Append("State = ").Append(State).AppendLine();
            return builder.ToString();
        }
    }
}
