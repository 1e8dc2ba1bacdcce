/*
 * Statistics over collections of doubles: sample standard deviation, that deviation as a
 * percentage of the mean, and the median. Empty input gives 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Welnovel.Msd.AutoTune.Helpers
{
	public static class CollectionExtension
	{
		/// <summary>
		/// Sample standard deviation: the squared deviations are divided by Count - 1, and the mean
		/// comes back through average.
		/// </summary>
		public static double Sd(this ICollection<double> values, out double average)
		{
			if (values.Count <= 0)
				return average = 0.0;

			average = values.Average();

			var acc = 0.0;
			foreach (var value in values)
			{
				var diff = value - average;
				acc += diff*diff;
			}

			return Math.Sqrt(acc/(values.Count - 1));
		}

		public static double Sd(this ICollection<double> values)
		{
			double average;
			return Sd(values, out average);
		}

		public static double Rsd(this ICollection<double> values)
		{
			double average;
			// Relative standard deviation in percent: Sd divided by the mean, times 100.
			return Sd(values, out average)/average*100;
		}

		public static double Median(this ICollection<double> values)
		{
			if (values.Count <= 0)
				return 0.0;

			// Sorts a copy, so the caller's collection keeps its order; for 1, 4, 2, 3 the sorted
			// middle pair 2 and 3 gives 2.5.
			var ary = new double[values.Count];
			values.CopyTo(ary, 0);

			Array.Sort(ary);

			var mid = ary.Length/2;
			return ary.Length%2 == 0
				? (ary[mid - 1] + ary[mid])/2
				: ary[mid];
		}
	}
}
