/*
 * Identify request with an empty payload; it shares id 0x02 with IdentifyReadable.
 */
using System.IO;

namespace Welnovel.Msd.Communication.Frames
{
    internal class IdentifyWritable : IWritableFrame
    {
        public const byte Id = 0x02;

        byte IWritableFrame.Id
        {
            get { return IdentifyWritable.Id; }
        }

        void IWritableFrame.Write(BinaryWriter writer, FrameContext context)
        {
        }
    }
}
