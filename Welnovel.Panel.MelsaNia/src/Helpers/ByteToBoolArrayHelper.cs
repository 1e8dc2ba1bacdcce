/*
 * Converts between a byte and a bool array, with index i holding bit i, so 0x05 gives true, false,
 * true and then five false. ToByte drops any element past index 7.
 */
namespace Welnovel.Panel.MelsaNia.Helpers
{
    internal static class ByteToBoolArrayHelper
    {
        public static bool[] ToBoolArray(this byte source)
        {
            var r = new bool[8];
            for (int i = 0; i < r.Length; i++)
            {
                r[i] = 0 < (source & (1 << i));
            }
            return r;
        }

        public static byte ToByte(this bool[] source)
        {
            byte r = 0;
            for (int i = 0; i < source.Length; i++)
            {
                r |= (byte)((source[i] ? 1 : 0) << i);
            }
            return r;
        }
    }
}
