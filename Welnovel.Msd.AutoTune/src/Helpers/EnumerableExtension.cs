/*
 * Sequence helpers: the index of the largest or smallest element, the differences between
 * neighbours, and a sliding window that also flushes its contents at the end.
 */
using System;
using System.Collections.Generic;

namespace Welnovel.Msd.AutoTune.Helpers
{
	public static class EnumerableExtension
	{
		private const int InvalidIndex = -1;

		/// <summary>
		/// Returns -1 for an empty sequence. The first element is always taken, and on ties the
		/// earliest index wins, because only a strictly greater value replaces it.
		/// </summary>
		public static int IndexMax<T>(this IEnumerable<T> values)
			where T : IComparable<T>
		{
			var maxIndex = InvalidIndex;
			var max = default(T);
			var index = 0;

			foreach (var value in values)
			{
				if (value.CompareTo(max) > 0 || maxIndex == InvalidIndex)
				{
					maxIndex = index;
					max = value;
				}
				index++;
			}
			return maxIndex;
		}

		public static int IndexMin<T>(this IEnumerable<T> values)
			where T : IComparable<T>
		{
			var maxIndex = InvalidIndex;
			var max = default(T);
			var index = 0;

			foreach (var value in values)
			{
				if (value.CompareTo(max) < 0 || maxIndex == InvalidIndex)
				{
					maxIndex = index;
					max = value;
				}
				index++;
			}
			return maxIndex;
		}

		/// <summary>
		/// Yields each element minus its predecessor, one fewer than the input: 1, 4, 9 gives 3, 5.
		/// Empty or single-element input yields nothing.
		/// </summary>
		public static IEnumerable<double> Diff(this IEnumerable<double> values)
		{
			using (var enumerator = values.GetEnumerator())
			{
				if (!enumerator.MoveNext())
					yield break;

				var previous = enumerator.Current;
				while (enumerator.MoveNext())
				{
					var value = enumerator.Current;
					var diff = value - previous;
					yield return diff;
					previous = value;
				}
			}
		}

		/// <summary>
		/// Shifts every element one slot left, dropping the first, and stores value in the last
		/// slot.
		/// </summary>
		private static void Push<T>(this T[] array, T value)
		{
			var width = array.Length - 1;
			Array.Copy(array, 1, array, 0, width);
			array[width] = value;
		}

		/// <summary>
		/// Yields the same array each time, so a caller must copy it to keep it. Width 3 over 1, 2
		/// yields [0,0,1] and [0,1,2], then trailing defaults push it out as [1,2,0] and [2,0,0].
		/// </summary>
		public static IEnumerable<T[]> Window<T>(this IEnumerable<T> values, int width)
		{
			var window = new T[width];
			foreach (var value in values)
			{
				window.Push(value);
				yield return window;
			}

			while (--width > 0)
			{
				window.Push(default(T));
				yield return window;
			}
		}
	}
}
