/*
 * A retention-time window that collects SIM scans. Overlapping windows can be merged with Combine.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace Welnovel.A4MSD.Model.Utils {
	internal class RangeSim<T> where T : Classes.Modes.ISimScan {
		public RangeSim( T scan ) {
			Scans = new List<T>() { scan };
			// The window is clamped at zero: retention time 0.2 with width 1 gives 0–0.7.
			double hww = Math.Abs( scan.WindowWidth / 2 );
			Min = scan.RetentionTime - hww;
			if ( Min < 0 )
				Min = 0;
			Max = scan.RetentionTime + hww;
		}

		public double Min { get; private set; }
		public double Max { get; private set; }
		public List<T> Scans { get; private set; }

		public bool IsIntersect( RangeSim<T> rangeSim ) {
			return IsIntersect( rangeSim.Min, rangeSim.Max );
		}

		public bool IsIntersect( double min, double max ) {
			// These three checks cover partial overlap and either window containing the other.
			// Touching ends count as intersecting.
			return In( min, Min, Max ) || In( max, Min, Max ) || In( Min, min, max );
		}

		public static bool In( double value, double min, double max ) {
			return min <= value && value <= max;
		}

		public void Combine( RangeSim<T> rangeSim ) {
			Min = Math.Min( rangeSim.Min, Min );
			Max = Math.Max( rangeSim.Max, Max );
			Scans.AddRange( rangeSim.Scans );
		}
	}
}
