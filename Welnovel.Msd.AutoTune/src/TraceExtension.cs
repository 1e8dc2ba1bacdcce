/*
 * Measures a scan's main peak as apex mass, height and widths at half and a tenth of the height,
 * and splits a scan into sub-scans over the intervals CentroidInterval finds. Widths come from
 * walking outward from the maximum sample to where the values fall to the given level.
 */
using Welnovel.Msd.AutoTune.Helpers;
using Welnovel.Msd.Communication;
using Welnovel.Msd.Communication.Helpers;
using Welnovel.Msd.Communication.Scanning;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Welnovel.Msd.AutoTune
{
	public struct PeakInfo
	{
		public readonly double Mass, Height, Width50, Width10;

		/// <summary>
		/// A default PeakInfo has mass zero and so marks "no peak".
		/// </summary>
		public bool IsValid { get { return Mass > 0; } }

		public string ToString(bool isExpert)
		{
			// Infinities and NaN show as "∞", "-∞" and "?" in the labels; W₁₀ is included only for
			// expert users.
			var nfi = (System.Globalization.NumberFormatInfo)System.Globalization.NumberFormatInfo.CurrentInfo.Clone();
			nfi.NegativeInfinitySymbol = "-∞";
			nfi.PositiveInfinitySymbol = "∞";
			nfi.NaNSymbol = "?";
			var sb = new System.Text.StringBuilder();
			sb.AppendFormat(nfi, "m/z = {0:f2}", Mass).AppendLine();
			sb.AppendFormat(nfi, "h = {0:g3}", Height).AppendLine();
			sb.AppendFormat(nfi, "W₅₀ = {0:f2}", Width50).AppendLine();
			if (isExpert)
				sb.AppendFormat(nfi, "W₁₀ = {0:f2}", Width10).AppendLine();
			return sb.ToString();
		}

		public override string ToString()
		{ return ToString(true); }

		public PeakInfo(double mass, double height, double width50, double width10)
		{
			Mass = mass;
			Height = height;
			Width50 = width50;
			Width10 = width10;
		}
	}

	public static class CalcExtension
	{
		/// <summary>
		/// The first value is the peak itself; the result is the offset at which the values first
		/// fall to level or below, found by Line.Y2X between the last sample above and the first
		/// one at or below, -1 if the first value is already there, and the last index if they
		/// never fall.
		/// </summary>
		private static double CalcIntersectionIndex(this IEnumerable<double> values, double level)
		{
			int index = -1;
			double lastValue = double.NaN;
			foreach (var value in values)
			{
				if (value <= level)
					return index == -1 ? -1 : Line.Y2X(index, lastValue, index + 1, value, level);
				++index;
				lastValue = value;
			}
			return index;
		}

		private static double CalcWidth(this IList<double> values, int indexMax, double level)
		{
			// Both walks start at the maximum, the left one reversed, so the two offsets add up to
			// the full width in index units.
			var i1 = values.Take(indexMax + 1).Reverse().CalcIntersectionIndex(level);
			var i2 = values.Skip(indexMax).CalcIntersectionIndex(level);
			if (i1 < 0 && i2 < 0)
				return 0;
			if (i1 < 0)
				return double.NegativeInfinity;
			if (i2 < 0)
				return double.PositiveInfinity;
			return i1 + i2;
		}

		public static PeakInfo CalcPeakInfo(this ScanBuilded scan)
		{
			if (scan == null)
				return new PeakInfo();

			var values = scan.Values;
			var i = values.IndexMax();

			if (i < 0 || i >= values.Count)
				return new PeakInfo();

			var indexToMassCalc = scan.ValuesIndexToMass;

			var massMax = indexToMassCalc(i);
			var height = values[i];

			// SIM scans take their first centroid; other scans take the centroid within 1 of the
			// apex mass that lies nearest to it.
			var mass = (scan.IsSim ? scan.Centroids : scan.Centroids
				.Where(centroid => Math.Abs(centroid.Mass - massMax) < 1)
				.OrderBy(centroid => Math.Abs(centroid.Mass - massMax)))
				.FirstOrDefault().Mass;

			// The index-unit widths are mapped through the index-to-mass function with MinMass
			// subtracted, giving them as mass spans.
			return new PeakInfo(mass, height,
				indexToMassCalc(values.CalcWidth(i, height / 2)) - scan.MinMass,
				indexToMassCalc(values.CalcWidth(i, height / 10)) - scan.MinMass);
		}

		public static IEnumerable<ScanBuilded> Split(this ScanBuilded scanBuilded)
		{
			if (scanBuilded == null)
				return new ScanBuilded[0];

			var indexToMass = scanBuilded.ValuesIndexToMass;
			// Each interval covers indices Index1 to Index2 inclusive, so its sub-scan ends at the
			// mass of Index2 + 1; the sequence is lazy and is rebuilt on each enumeration.
			return CentroidInterval.Split(scanBuilded.Values).Select(interval =>
			{
				var result = new ScanBuilded(indexToMass(interval.Index1), indexToMass(interval.Index2 + 1), true);
				result.Values.AddRange(scanBuilded.Values.Where((value, index) => interval.Index1 <= index && index <= interval.Index2));
				return result;
			});
		}
	}
}
