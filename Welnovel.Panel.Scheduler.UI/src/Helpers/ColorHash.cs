/*
 * Turns a GUID string into a repeatable, partly transparent color. The parsed GUID's bytes 0–4,
 * 5–9 and 10–15 are each folded by XOR into red, green and blue, and alpha is fixed at 0x9F.
 * Guid.Parse throws for text that is not a GUID.
 */
using System.Linq;
using System.Windows.Media;

namespace Welnovel.Panel.Scheduler.UI.Helpers
{
    public static  class ColorHash{
        public static Color ToColor(this string source)
        {
            var guid = System.Guid.Parse(source);
            var bytes = guid.ToByteArray();
            var r = bytes.Take(5).GetByte();
            var g = bytes.Skip(5).Take(5).GetByte();
            var b = bytes.Skip(10).Take(6).GetByte();
            return Color.FromArgb(0x9F, r, g, b);
        }
        private static byte GetByte(this System.Collections.Generic.IEnumerable<byte> source)
        {
            return source.Aggregate<byte, byte>(0, MergeBytes);
        }
        private static byte MergeBytes(byte b1, byte b2)
        {
            return (byte)(b1 ^ b2);
        }
    }
}
