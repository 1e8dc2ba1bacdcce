/*
 * Plain data holders tying a chromatogram channel to one integer mass or a mass range, with id,
 * scan id and end time.
 */
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.MSD
{
	public class IonoChannel
	{
		public int Mass;
		public long Id;
		public uint ScanId;
		public double EndTime;
		public Channel Channel;
	}

	public class RangeIonoChannel
	{
		public double StartMass;
		public double EndMass;
		public long Id;
		public uint ScanId;
		public double EndTime;
		public Channel Channel;

	}
}
