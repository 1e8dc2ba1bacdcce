/*
 * Extension helpers. Clone copies an element while keeping its EnterProbe type, and SetPositions
 * and GetPositions pack up to four 16-bit positions into a long and back.
 */
using System.Collections.Generic;
using System.Linq;

namespace Welnovel.Periphery.SequencePlayer
{
    internal static class SCUtils
    {
        public static ProgramElement Clone(this ProgramElement pg)
        {
            return pg is EnterProbe ? new EnterProbe((EnterProbe)pg) : new ProgramElement(pg);
        }

        /// <summary>
        /// Reads the low field first and skips zeros, so SetPositions([3, 7]) = 196615 reads back
        /// as [7, 3]. Position 0 can't be carried.
        /// </summary>
        public static ushort[] GetPositions(this long options)
        {
            var ret = new List<ushort>();
            for (int i = 4; i > 0; i--)
            {
                var sss = (ushort)options;
                if (sss > 0)
                    ret.Add(sss);
                options = options >> 16;
            }
            return ret.ToArray();
        }

        /// <summary>
        /// Each position shifts the earlier ones up 16 bits, so only the last four survive.
        /// </summary>
        public static long SetPositions(this ushort[] positions)
        {
            long res = 0;
            foreach (var position in positions)
            {
                res <<= 16;
                res |= position;
            }
            return res;
        }
    }
}
