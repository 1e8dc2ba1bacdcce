/*
 * A plain point with X and Y coordinates and no behaviour.
 */
namespace Welnovel.Converter.CommonTypes
{
    public class GraphPoint
    {
        public double X { get; set; }
        public double Y { get; set; }
    }
}
