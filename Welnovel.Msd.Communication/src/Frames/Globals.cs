/*
 * Shared frame helpers: a Latin-1 encoding and an extension that packs bytes into a long in
 * little-endian order.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Welnovel.Msd.Communication.Frames
{
    static class Globals
    {
        public static readonly Encoding Encoding = Encoding.GetEncoding("iso-8859-1");

        public static long ToInt64(this IEnumerable<byte> bytes)
        {
            long res = 0;
            var shift = 0;
            foreach (var b in bytes)
            {
                // The first byte lands lowest, so {0x01, 0x02} gives 0x0201, which is 513.
                res |= (long)b << shift;
                shift += 8;
            }
            return res;
        }
    }
}
