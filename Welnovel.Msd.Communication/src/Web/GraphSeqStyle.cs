/*
 * Drawing styles for a GraphSeq, with Polyline as the zero default.
 */
namespace Welnovel.Msd.Communication.Web
{
    public enum GraphSeqStyle
    {
        Polyline = 0,
        Spectrum,
        PointsOnly,
    }
}
