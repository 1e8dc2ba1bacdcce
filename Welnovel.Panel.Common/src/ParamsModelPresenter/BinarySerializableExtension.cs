/*
 * Measures a serializable object by writing it into a scratch memory stream, and serializes
 * objects that may be null by skipping the null ones.
 */
using System.IO;

namespace Welnovel.Panel.Common.ParamsModelPresenter
{
    public static class BinarySerializableExtension
    {
        public static byte Length(this IBinarySerializable packet)
        {
            using (var s = new MemoryStream())
            {
                packet.Serialize(new WriterWrapper(s, ""));
                // The cast keeps only the low 8 bits, so a 300-byte result reports 44.
                return (byte)s.Length;
            }
        }

        public static void Serialize(this IBinarySerializable s, Wrapper wrapper)
        {
            if (s == null)
                return;
            s.Serialize(wrapper);
        }

    }
}
