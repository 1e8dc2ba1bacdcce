/*
 * Element-wise arithmetic that changes the given list in place and returns it for chaining.
 */
using System.Collections.Generic;

namespace Welnovel.Msd.AutoTune.Helpers
{
	public static class ListExtension
	{
		public static IList<double> SumEach(this IList<double> values, IList<double> addend)
		{
			if (addend == null || addend.Count <= 0)
				return values;

			if (values.Count <= 0)
			{
				foreach (var value in addend)
				{
					values.Add(value);
				}

				return values;
			}

			// Truncates values to the length of addend so indexing stays in range; [1, 2, 3] plus
			// [10, 20] becomes [11, 22].
			while (values.Count > addend.Count)
			{
				values.RemoveAt(values.Count - 1);
			}

			for (var i = 0; i < values.Count; i++)
			{
				values[i] += addend[i];
			}

			return values;
		}

		public static IList<double> DivideEach(this IList<double> values, double divisor)
		{
			for (var i = 0; i < values.Count; i++)
			{
				values[i] /= divisor;
			}

			return values;
		}
	}
}
