/*
 * Ties the SequenceReview calculation id to one report control that shows the result view.
 */
using Welnovel.Analytic31.Calculation.Classes;

namespace Welnovel.Analytic31.SequenceReview.UI
{
    public class SequenceReviewReport : BaseReportTemplate
    {
        public override string IdCalculation => "Welnovel.Analytic31.SequenceReview";
        /// <summary>
        /// A static cache shared by all instances: the control and its Extension come from the
        /// first call's calculation, and later calculations are ignored.
        /// </summary>
        private static IReportControl _reportControl;
        public override IReportControl GetReportControl(ICalculation calculation)
        {
            return _reportControl ?? (_reportControl = new DefaultReportControl{ Control = new SequenceReviewResultViewControl {Extension = calculation as SequenceReviewExtension}});
        }
    }
}
