/*
 * Compares keys by CompareTo but never returns 0, so equal keys count as greater and sorted
 * collections keep duplicates.
 */
using System;
using System.Collections.Generic;

namespace Welnovel.Analytic31.MSD
{
	public class DuplicateKeyComparer<TKey> : IComparer<TKey> where TKey:IComparable
	{
		public int Compare(TKey x, TKey y)
		{
			var result = x.CompareTo(y);
			if (result == 0) return 1;
			return result;
		}
	}
}
