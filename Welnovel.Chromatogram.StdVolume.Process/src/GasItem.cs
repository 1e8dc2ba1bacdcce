/*
 * Pairs a display name with the pressure value read for one gas.
 */
namespace Welnovel.Chromatogram.StdVolume.Process
{
	public class GasItem
	{
		public string Name { get; set; }
		public double Pressure { get; set; }
	}
}
