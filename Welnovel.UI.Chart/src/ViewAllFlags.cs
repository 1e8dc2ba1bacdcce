/*
 * Combinable bits; AllPeaks includes the PermanentPeaks bit, and All sets every bit.
 */
using System;

namespace Welnovel.UI.Chart
{
    [Flags]
    public enum ViewAllFlags
    {
        Samples = 1,
        PermanentPeaks = 2,
        AllPeaks = 6,
        TimeLabels = 8,
        All = 15
    }
}
