/*
 * Cuts a sampled profile into peak intervals. Each interval runs from the sample where a rise
 * begins to the last sample where the values fell before the next rise.
 */
using System;
using System.Collections.Generic;

namespace Welnovel.Msd.Communication.Scanning
{
    public struct CentroidInterval
    {
        public readonly int Index1;
        public readonly int Index2;

        /// <summary>
        /// Fewer than two values yield nothing, and flat steps within double.Epsilon change
        /// nothing. A peak already rising at index 0, or still open at the last sample, is closed
        /// at that end. Example: 0,2,5,1,0,3,0 yields (0,4) and (4,6), which share the valley at
        /// index 4.
        /// </summary>
        public static IEnumerable<CentroidInterval> Split(IList<double> values)
        {
            if (values.Count <= 1) yield break;
            var index1 = values[0] > 0 ? 0 : -1;
            var index2 = -1;
            for (var index = 1; index < values.Count; index++)
            {
                var delta = values[index] - values[index - 1];
                if (delta > double.Epsilon)
                {
                    if (index1 != -1 && index1 < index2)
                    {
                        yield return new CentroidInterval(index1, index2);
                        index1 = index2 = -1;
                    }
                    if (index1 == -1) index1 = index - 1;
                }
                else if (delta < -double.Epsilon)
                {
                    index2 = index;
                }
            }
            var last = values.Count - 1;
            if (values[last] > 0) index2 = last;
            if (index1 != -1 && index1 < index2) yield return new CentroidInterval(index1, index2);
        }

        private CentroidInterval(int index1, int index2)
        {
            Index1 = index1;
            Index2 = index2;
        }
    }
}
