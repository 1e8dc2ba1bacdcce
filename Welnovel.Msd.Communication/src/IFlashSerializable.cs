/*
 * Lets a type read and write its own state with a binary reader and writer.
 */
namespace Welnovel.Msd.Communication
{
    using System.IO;

    internal interface IFlashSerializable
    {
        void Read(BinaryReader reader);

        void Write(BinaryWriter writer);
    }
}
