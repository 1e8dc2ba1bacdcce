/*
 * SpectrBundle collects spectrum points for one range marker, with inclusive bounds. SpectrMidle
 * accumulates a response-weighted mean mass: X = Σ(x·y)/Σy and Y = Σy/count.
 */
using System.Collections.Generic;
using Welnovel.A4MSD.SearchResult.Common;

namespace Welnovel.Analytic31.MSD
{
	class SpectrBundle
	{
		public SpectrBundle(SpectrRangeMarker marker)
		{
			Dic = new Dictionary<int,List<SpectrPoint>>();
			DicEx = new Dictionary<int, SpectrMidle>();
			Marker = marker;
		}
		public SpectrRangeMarker Marker { get; private set; }
		public Dictionary<int, List<SpectrPoint>> Dic { get; private set; }
		public Dictionary<int, SpectrMidle> DicEx { get; private set; }
		public bool IsUsed { get; set; }
		public int Count { get; set; }
		public bool InRange(double value)
		{
			return Marker.Value <= value && value <= Marker.Value2;
		}

		public bool IsBiggerStart(double value)
		{
			return Marker.Value <= value;
		}

		public bool IsLessEnd(double value)
		{
			return value <= Marker.Value2;
		}
	}

	public class SpectrMidle
	{
		readonly double _originalMass;
		private double _sumMuss;
		private double _sumResponce;
		private int _count;
		/// <summary>
		/// For points (100, 2) and (101, 6), X = (200 + 606) / 8 = 100.75 and Y = 8 / 2 = 4.
		/// </summary>
		public SpectrMidle(double originalMass)
		{
			_originalMass = originalMass;
		}

		public void AddPoint(double x, double y)
		{
			_sumMuss += x * y;
			_sumResponce += y;
			_count++;
		}

		public double OriginalMass
		{
			get { return _originalMass; }
		}

		public double X
		{
			// Before any point is added this is 0/0, which is NaN; Y behaves the same way.
			get { return _sumMuss/_sumResponce; }
		}

		public double Y
		{
			get { return _sumResponce/_count; }
		}

		public double SumResponce
		{
			get { return _sumResponce; }
		}
	}
}
