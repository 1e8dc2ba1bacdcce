/*
 * One graph series passed to IEvent.UpdateGraph: coordinates, labels, style, a point-marker switch
 * and a color.
 */
namespace Welnovel.Msd.Communication.Web
{
    public struct GraphSeq
    {
        public double[] Xs;

        public double[] Ys;

        public string[] Labels;

        public GraphSeqStyle Style;

        public bool MarkPoints;

        public uint Color;
    }
}
