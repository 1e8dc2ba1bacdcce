/*
 * A read-only view of a TSimChinaScan that also records its index, for use as an ISimScan.
 */
using System;
using Welnovel.A4MSD.Model.Classes;
using Welnovel.A4MSD.Model.Classes.Modes;


namespace Welnovel.A4MSD.Model.Utils {
	public class TSimChinaScanEx : Classes.Modes.ISimScan {
		TSimChinaScan _;
		public TSimChinaScanEx( TSimChinaScan scan, int scanIndex ) {
			_ = scan;
			ScanIndex = scanIndex;
		}

		public int ScanIndex { get; private set; }

		public double[] Masses { get { return _.Masses; } }

		public double RetentionTime {
			get { return _.RetentionTime; }
			// Assigning RetentionTime or WindowWidth throws NotSupportedException.
			set { throw new NotSupportedException(); }
		}

		public double WindowWidth {
			get { return _.WindowWidth; }
			set { throw new NotSupportedException(); }
		}
	}
}
