/*
 * Spectrum markers holding a position plus an attached result and tag; the range form adds an end
 * value fixed at construction.
 */
using System.ComponentModel;
using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.Analytic31.MSD
{
	public class SpectrSingleMarker
	{
		public SpectrSingleMarker(double value)
		{
			Value = value;
		}

		public double Value { get; set; }
		public SpectrResult SpectrResult { get; set; }
		public object Tag { get; set; }
	}
	[Localizable(false)]
	public class SpectrRangeMarker : SpectrSingleMarker
	{
		public SpectrRangeMarker(double value, double value2) : base(value)
		{
			Value2 = value2;
		}
		public double Value2 { get; private set; }

		public override string ToString()
		{
			// Renders as "start - end".
			return string.Format("{0} - {1}",Value,Value2);
		}
	}
}
