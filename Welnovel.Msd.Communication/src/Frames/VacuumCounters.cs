/*
 * Plain holder for vacuum unit counters: a raw power count and seven durations. VacuumReadable
 * fills it, and VacuumWritable.ResetCounters treats its nonzero durations as reset flags.
 */
using System;

namespace Welnovel.Msd.Communication.Frames
{
	public class VacuumCounters
	{
		public UInt32 Power { get; set; }
		public TimeSpan All { get; set; }
		public TimeSpan Pump { get; set; }
		public TimeSpan Mult { get; set; }
		public TimeSpan Fil1 { get; set; }
		public TimeSpan Fil2 { get; set; }
		public TimeSpan Oil { get; set; }
		public TimeSpan Ion { get; set; }
	}

}
