/*
 * Models the criteria that a RAC set checks against a normalized spectrum. Each element is tied to
 * one Mass, and Check reports both pass or fail and the number it judged. That number is the
 * mass's intensity as a percent of the base peak, or, for the relative kinds, as a percent of
 * another mass, RelMass. Range, less and bigger tests exist in both forms, along with base-peak
 * and presence tests, and RACLogic joins two elements with and/or. TextRAC produces the criterion
 * text that the parser reads back.
 */
using System.Linq;
using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.Analytic31.RAC.Process
{
	public abstract class RACElementBase
	{
		public abstract bool Check(RACPoint[] points, out double result);
		public int Mass { get; set; }

		public double GetBaseRatio(RACPoint[] points)
		{
			return 100.0 * GetRelIntensity(points);
		}

		private double GetRelIntensity(RACPoint[] points)
		{
			return GetRelIntensity(points, Mass);
		}

		/// <summary>
		/// A mass absent from the points counts as intensity 0.
		/// </summary>
		public static double GetRelIntensity(RACPoint[] points, int mass)
		{
			var v = points.FirstOrDefault(a => a.Mass == mass);
			if (v != null) return v.RelIntensity;
			return 0;
		}

		public abstract string TextRAC { get; }

		public override string ToString()
		{
			return string.Format("{0}\t\t{1}", Mass, TextRAC);
		}
	}

	public abstract class RACRealtiveBase : RACElementBase
	{
		public int RelMass { get; set; }

		/// <summary>
		/// Example: mass 43 at 0.05 and RelMass 41 at 0.25 give 100 * 0.05 / 0.25 = 20. A missing
		/// RelMass divides by zero, which gives NaN when the mass is missing too and positive
		/// infinity otherwise.
		/// </summary>
		protected double GetRatio(RACPoint[] points)
		{
			return this.GetBaseRatio(points)/GetRelIntensity(points, RelMass);
		}
	}

	// 10-20% of m/z 41
	public class RACRange : RACRealtiveBase
	{
		public double MinIntensityPercent { get; set; }
		public double MaxIntensityPercent { get; set; }

		public override bool Check(RACPoint[] points, out double result)
		{
			var ratio = GetRatio(points);
			result = ratio;
			if (double.IsNaN(ratio)) return false;
			// Both bounds are inclusive, so a ratio of 20 passes 10-20%.
			return MinIntensityPercent <= ratio && ratio <= MaxIntensityPercent;
		}

		public override string TextRAC
		{
			get
			{
				return string.Format("{0}-{1}% of m/z {2}", MinIntensityPercent, MaxIntensityPercent, RelMass);
			}
		}
	}

	// < 15% of m/z 36
	public class RACLess : RACRealtiveBase
	{
		public double MaxIntensityPercent { get; set; }
		
		public override bool Check(RACPoint[] points, out double result)
		{
			var ratio = GetRatio(points);
			result = ratio;
			if (double.IsNaN(ratio)) return false;
			return ratio < MaxIntensityPercent;
		}

		public override string TextRAC
		{
			get
			{
				// A limit of 100 is written with no number, as "< of m/z 36", which the parser
				// reads back as 100; a limit of 15 gives "< 15% of m/z 36".
				var l = Utils.IsSame(MaxIntensityPercent, 100, double.Epsilon) ? string.Empty : string.Format(" {0}%", MaxIntensityPercent);
				return string.Format("<{0} of m/z {1}", l, RelMass);
			}
		}
	}

	// > 7% of m/z 37
	public class RACBigger : RACRealtiveBase
	{
		public double MinIntensityPercent { get; set; }

		public override bool Check(RACPoint[] points, out double result)
		{
			var ratio = GetRatio(points);
			result = ratio;
			if (double.IsNaN(ratio)) return false;
			// The test is strict, so a ratio equal to the limit fails.
			return MinIntensityPercent < ratio;
		}

		public override string TextRAC
		{
			get
			{
				var b = Utils.IsSame(MinIntensityPercent, 100, double.Epsilon) ? string.Empty : string.Format(" {0}%", MinIntensityPercent);
				return string.Format(">{0} of m/z {1}", b, RelMass);
			}
		}
	}

	// base peak
	public class RACBasePeak : RACElementBase
	{
		public override bool Check(RACPoint[] points, out double result)
		{
			result = GetBaseRatio(points);
			// Passes only for the mass whose relative intensity is 1, the strongest peak, which
			// gives exactly 100.
			return Utils.IsSame(result, 100, double.Epsilon);
		}

		public override string TextRAC
		{
			get
			{
				return string.Format("base peak");
			}
		}
	}

	// 15-100% of base peak
	public class RACBasePeakRange : RACRange
	{
		/// <summary>
		/// Judges the mass's percent of the base peak directly; RelMass plays no part.
		/// </summary>
		public override bool Check(RACPoint[] points, out double result)
		{
			var ratio = GetBaseRatio(points);
			result = ratio;
			return MinIntensityPercent <= ratio && ratio <= MaxIntensityPercent;
		}

		public override string TextRAC
		{
			get
			{
				return string.Format("{0}-{1}% of base peak", MinIntensityPercent, MaxIntensityPercent);
			}
		}
	}

	// < 50% of base peak
	public class RACLessBasePeak : RACLess
	{
		/// <summary>
		/// Base-peak form of the less test: RelMass plays no part and the limit stays strict.
		/// </summary>
		public override bool Check(RACPoint[] points, out double result)
		{
			result = GetBaseRatio(points);
			return GetBaseRatio(points) < MaxIntensityPercent;
		}

		public override string TextRAC
		{
			get
			{
				return string.Format("< {0}% of base peak", MaxIntensityPercent);
			}
		}
	}

	// > 4% of base peak
	public class RACBiggerBasePeak : RACBigger
	{
		/// <summary>
		/// Base-peak form of the bigger test: RelMass plays no part and the limit stays strict.
		/// </summary>
		public override bool Check(RACPoint[] points, out double result)
		{
			result = GetBaseRatio(points);
			return MinIntensityPercent < result;
		}

		public override string TextRAC
		{
			get
			{
				return string.Format("> {0}% of base peak", MinIntensityPercent);
			}
		}
	}


	// masses present
	public class RACPresent : RACElementBase
	{
		/// <summary>
		/// Passes when the mass has any intensity above zero in the points.
		/// </summary>
		public override bool Check(RACPoint[] points, out double result)
		{
			result = GetBaseRatio(points);
			return result > 0;
		}

		public override string TextRAC
		{
			get
			{
				return "present";
			}
		}
	}

	/// <summary>
	/// Wraps two elements that are built without a mass; Check copies its own Mass into both before
	/// testing them.
	/// </summary>
	public class RACLogic : RACElementBase
	{
		public RACElementBase Element1 { get; set; }
		public RACElementBase Element2 { get; set; }
		public  bool IsAnd { get; set; }

		public override bool Check(RACPoint[] points, out double result)
		{
			Element1.Mass = Mass;
			Element2.Mass = Mass;
			// The reported result is this mass's base-peak percent, not either sub-result. && and
			// || stop early, so the second element may not be evaluated.
			result = GetBaseRatio(points);
			double elementResult;
			if(IsAnd)
				return Element1.Check(points, out elementResult) && Element2.Check(points, out elementResult);
			else
				return Element1.Check(points, out elementResult) || Element2.Check(points, out elementResult);
		}

		public override string TextRAC
		{
			get
			{
				return string.Format("{0} {1} {2}", Element1.TextRAC, IsAnd ? "and" : "or", Element2.TextRAC);
			}
		}
	}
}
