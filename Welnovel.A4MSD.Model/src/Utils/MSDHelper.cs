/*
 * Turns setup scans into device scans and scan-conversion parameters, builds scan IDs, and finds a
 * function's extremum by golden-section search. ToDeviceScans and Convert share one numScanInGroup
 * counter passed by ref. Both conversion paths set mass bounds through SetupMinMaxMass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.A4MSD.Model.Classes;
using Welnovel.A4MSD.Model.Classes.Modes;


namespace Welnovel.A4MSD.Model.Utils {
	public static class MSDHelper {
		public const double FI = 1.618;

		public static uint GetScanId( this IScanDescription desc ) {
			return GetScanId( (uint)desc.NumSegment, (uint)desc.NumScanInGroup );
		}

		/// <summary>
		/// The segment number goes in the upper 16 bits and the scan number in the lower 16:
		/// segment 2, scan 5 gives 0x20005 = 131077.
		/// </summary>
		public static uint GetScanId( uint numSegment, uint numScanInGroup ) {
			return ( numSegment << 16 ) | numScanInGroup;
		}

		/// <summary>
		/// Recursively narrows [a,b] and returns the midpoint once the width is under eps, so eps
		/// must be positive for the recursion to stop. For a=0, b=1, c≈0.382 and d≈0.618; when
		/// minimizing with f(c) ≥ f(d), the search keeps [0.382, 1].
		/// </summary>
		public static double GoldenRatio( Func<double, double> func, double a, double b, double eps, bool max = false ) {
			if ( Math.Abs( a - b ) < eps )
				return ( a + b ) / 2;
			double c = b - ( b - a ) / FI;
			double d = a + ( b - a ) / FI;
			double fc = func( c );
			double fd = func( d );
			if ( max && fc <= fd || !max && fc >= fd ) {
				a = c;
			} else {
				b = d;
			}
			return GoldenRatio( func, a, b, eps, max );
		}

		public static int GetPolarityType( this int ionizationType, int polarityType ) {
			return polarityType;
		}

		/// <summary>
		/// This is lazy and runs only when enumerated. Every scan type except 2 is treated as SIM.
		/// </summary>
		internal static IEnumerable<ScanConvertParam> ToScanConvertParam( SetupScan scan, bool isFastScan ) {
			bool isSim = scan.Type != 2;
			foreach ( var item in scan.ElementaryScans ) {
				ScanConvertParam cp = ToScanConvertParam( item, isSim );
				cp.FastScan = isFastScan;
				yield return cp;
			}
		}

		public static ScanConvertParam ToScanConvertParam( this ElementaryScan elScan, bool isSim ) {
			ScanConvertParam sp = new ScanConvertParam();
			sp.ScanLength = elScan.ScanLength;
			SetupMinMaxMass( elScan, sp, isSim );
			return sp;
		}

		/// <summary>
		/// Each elementary scan takes the next counter value before the list is sorted by MinMass,
		/// so NumScanInGroup need not ascend afterwards. A scan that is not a SetupScanEx throws
		/// InvalidCastException.
		/// </summary>
		internal static DeviceScan[] ToDeviceScans( SetupScan scan, ushort numSegment, ushort numScanInClassicMode, ref int numScanInGroup ) {
			List<DeviceScan> list = new List<DeviceScan>( scan.ElementaryScans.Length );
			foreach ( ElementaryScan item in scan.ElementaryScans ) {
				list.Add( Convert( (SetupScanEx)scan, item, numSegment, numScanInClassicMode, ref numScanInGroup ) );
			}
			return list.OrderBy( a => a.MinMass ).ToArray();
		}

		private static DeviceScan Convert( SetupScanEx scan, ElementaryScan elScan, ushort numSegment, ushort numScanInClassicMode, ref int numScanInGroup ) {
			bool isSim = scan.Type != 2;
			DeviceScan result = new DeviceScan() {
				IsSim = isSim,
				NumSegment = numSegment,
				NumScanInGroup = (ushort)numScanInGroup++,
				NumScanInClassicMode = numScanInClassicMode,
				ScanLength = elScan.ScanLength,
				IsNegativeIons = scan.PolarityType == 2,
				SettingsId = scan.SettingsId,
				OriginalScanIndexes = scan.OriginalScanIndexes.ToArray()
			};
			SetupMinMaxMass( elScan, result, isSim );
			return result;
		}

		/// <summary>
		/// For SIM the bounds are Mass plus or minus half the absolute width, so 100 and 1 give
		/// 99.5–100.5. Otherwise the two values are bounds in either order, so 300 and 50 give
		/// 50–300.
		/// </summary>
		private static void SetupMinMaxMass( ElementaryScan elScan, IMinMaxMass minMax, bool isSim ) {
			if ( isSim ) {
				double hsw = Math.Abs( elScan.MassOrSimWidth / 2 );
				minMax.MinMass = elScan.Mass - hsw;
				minMax.MaxMass = elScan.Mass + hsw;
			} else {
				minMax.MinMass = Math.Min( elScan.Mass, elScan.MassOrSimWidth );
				minMax.MaxMass = Math.Max( elScan.Mass, elScan.MassOrSimWidth );
			}
		}
	}
}
