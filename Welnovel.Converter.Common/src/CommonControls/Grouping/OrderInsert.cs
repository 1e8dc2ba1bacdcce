/*
 * Inserts an item into an ObservableCollection at the position its IComparable order gives it.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace Welnovel.Converter.Common.CommonControls.Grouping
{
	internal static class OrderInsert
	{
		public static void InsertOrdered< T >(this ObservableCollection< T > collection, T item)
		{
			// Sorts a copy with the new item appended and inserts at the item's place in it. For
			// example, with years 2019 and 2021 present, adding 2020 gives index 1.
			var index = collection.Concat(new[] {item}).OrderBy(i => i).ToList().IndexOf(item);
			collection.Insert(index, item);
		}
	}
}
