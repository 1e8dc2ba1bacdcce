/*
 * A frame that reads itself from a binary stream, identified by its byte Id.
 */
namespace Welnovel.Msd.Communication.Frames
{
    using System.IO;

    public interface IReadableFrame
    {
        byte Id { get; }

        void Read(BinaryReader reader, FrameContext context);
    }
}
