/*
 * Plain mutable X and Y pair that satisfies IPointD.
 */
using Welnovel.A4MSD.SearchResult.Common;

namespace Welnovel.Analytic31.RAC.Process
{
	public class PointF : IPointD
	{
		public double X { get; set; }
		public double Y { get; set; }
	}
}
