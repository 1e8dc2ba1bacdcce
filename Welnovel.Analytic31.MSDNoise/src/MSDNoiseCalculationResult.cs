/*
 * Carries the output of an MSD noise calculation: the chromatogram package, a main ISQResult plus
 * a list of further results, and two IReportRender items for the channel and the spectrum.
 */
using Welnovel.Analytic31.Calculation.Classes;
using Welnovel.Chromatogram.Model;
using System.Collections.Generic;

namespace Welnovel.Analytic31.MSDNoise
{
    public class MSDNoiseCalculationResult:IPackage
    {
        /// <summary>
        /// Results starts as an empty list, so entries can be added at once; the other properties
        /// stay null until they are assigned.
        /// </summary>
        public MSDNoiseCalculationResult()
        {
            this.Results = new List<ISQResult>();
        }
        public ChromatogramPackage Package { get; set; }
        public ISQResult MainResult { get; set; }
        public IReportRender Channel { get; set; }
        public IReportRender Spectr { get; set; }
        public List<ISQResult> Results { get; set; }
    }
}
