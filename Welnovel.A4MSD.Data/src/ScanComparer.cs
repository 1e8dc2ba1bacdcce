/*
 * Orders scans by their first ArX value. Empty scans (Count 0) sort before all non-empty ones, and
 * two empty scans compare as equal.
 */
using System.Collections;
using Welnovel.A4MSD.Data.Scans;

namespace Welnovel.A4MSD.Data
{
	internal class ScanComparer : IComparer
	{
		public int Compare(object x, object y)
		{
			var xScan = (IScan)x;
			var yScan = (IScan)y;

            if (xScan.Count == 0)
            {
                return yScan.Count == 0 ? 0 : -1;
            }
            
            if (yScan.Count == 0)
                return 1;

            return xScan.ArX[0].CompareTo(yScan.ArX[0]);
		}
	}
}
