/*
 * Bundles a list of chromatogram strings with an IAnalytic31View instance, with no logic of its
 * own.
 */
using System.Collections.Generic;
using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.Analytic31.SequenceReview
{
    public class ChromatogramsWrapper
    {
        public List<string> Chromatograms { get; set; }

        public IAnalytic31View View { get; set; }
    }
}
