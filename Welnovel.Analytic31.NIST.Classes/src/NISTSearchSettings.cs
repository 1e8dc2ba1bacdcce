/*
 * Default buffer sizes: 100 hits with presearch, 400 without, 6000 spectrum locations and
 * 200-character names.
 */
namespace Welnovel.Analytic31.NIST.Classes
{
	public class NISTSearchSettings
	{
		public NISTSearchSettings()
		{
			MaxPresearchHit = 100;
			MaxNoPresearchHit = 400;
			SpecLocs = 6000;
			MaxNameLength = 200;
		}

		public int MaxPresearchHit { get; set; }
		public int MaxNoPresearchHit { get; set; }
		public int MaxNameLength { get; set; }
		public uint SpecLocs { get; set; }
	}
}
