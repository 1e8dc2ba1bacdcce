/*
 * Output of Calculate: the chromatogram packages that were reviewed and the components built from
 * them, ordered by time.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Welnovel.Analytic31.Calculation.Classes;
using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.Analytic31.SequenceReview
{
    public class SequenceReviewResult
    {
        public List<ChromatogramPackageEx> PackagesEx { get; set; }

        public ObservableCollection<Component> Components { get; set; }
    }
}
