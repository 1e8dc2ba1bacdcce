/*
 * Serializable PeakWrapperBase subclass that adds a settable AnormalPeaks list. Construction is
 * passed unchanged to the base, and the debugger shows Name.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using Welnovel.Chromatogram.Checkup.Process;
using Welnovel.Chromatogram.Model;
using Welnovel.Reference;

namespace Welnovel.Chromatogram.Checkup.Process
{
    [Serializable]
    [DebuggerDisplay("{Name}")]
    public class PeakWrapper : PeakWrapperBase
    {
        public List<PeakWrapperBase> AnormalPeaks { get; set; }

        public PeakWrapper(Peak peak, ChannelWrapper channel, Component component, ChromatogramWrapper chromatogram)
            : base(peak, channel, component, chromatogram)
        {
        }
    }
}
