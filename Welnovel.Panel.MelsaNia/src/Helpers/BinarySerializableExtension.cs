/*
 * Measures a packet's serialized size by writing it to a throwaway memory stream and casting the
 * byte count to byte.
 */
using System.IO;

namespace Welnovel.Panel.MelsaNia.Helpers
{
    internal static class BinarySerializableExtension
    {
        public static byte Length(this IBinarySerializable packet)
        {
            using (var stream = new MemoryStream())
            {
                packet.Serialize(new WriterWrapper(stream));
                return (byte) stream.Length;
            }
        }
    }
}
