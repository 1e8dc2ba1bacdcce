/*
 * A frame that writes itself to a binary stream, identified by its byte Id.
 */
namespace Welnovel.Msd.Communication.Frames
{
    using System.IO;

    public interface IWritableFrame
    {
        byte Id { get; }

        void Write(BinaryWriter writer, FrameContext context);
    }
}
