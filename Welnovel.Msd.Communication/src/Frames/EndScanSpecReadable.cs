/*
 * Recognises the incoming frame with ID 17, which has no body; Read consumes no bytes.
 */
using System.IO;

namespace Welnovel.Msd.Communication.Frames
{
    internal class EndScanSpecReadable : IReadableFrame
    {
        public const byte Id = 17;

        byte IReadableFrame.Id
        {
            get { return Id; }
        }

        void IReadableFrame.Read(BinaryReader reader, FrameContext context)
        {
        }
    }
}
