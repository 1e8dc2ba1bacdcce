/*
 * Frame 0xfc with an empty payload, so only its id goes on the wire.
 */
using System.IO;

namespace Welnovel.Msd.Communication.Frames
{
    internal class ExitRomWritable : IWritableFrame
    {
        public const byte Id = 0xfc;

        byte IWritableFrame.Id
        {
            get { return ExitRomWritable.Id; }
        }

        void IWritableFrame.Write(BinaryWriter writer, FrameContext context)
        {
        }
    }
}
