/*
 * One spectrum peak as a rounded integer mass and intensity relative to the strongest peak.
 */
namespace Welnovel.Analytic31.RAC.Process
{
	public class RACPoint
	{
		public int Mass { get; set; }
		public double RelIntensity { get; set; }
	}
}
