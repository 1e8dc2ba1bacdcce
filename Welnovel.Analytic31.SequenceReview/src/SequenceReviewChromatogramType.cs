/*
 * Declares an enumeration of chromatogram types holding a single member, Calc.
 */
namespace Welnovel.Analytic31.SequenceReview
{
    public enum SequenceReviewChromatogramType
    {
        Calc
    }
}
