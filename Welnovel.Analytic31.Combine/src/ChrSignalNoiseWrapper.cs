/*
 * Two data holders group PeakWrapper lists: one by a chromatogram id, the other by a name together
 * with signal-noise and CminRDI values.
 */
using System.Collections.Generic;
using Welnovel.Analytic31.Combine.Base;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public class ChrSignalNoiseWrapper_1
    {
        public string ChromId { get; set; }
        public List<PeakWrapper> Peaks { get; set; }
    }

    public class PeakSignalNoiseWrapper_1
    {
        public string Name { get; set; }
        public List<PeakWrapper> Peaks { get; set; }
        public double SignalNoise { get; set; }
        public double CminRDI { get; set; }
    }
}
