/*
 * Copies the strings into a new list and returns it sorted, with relative names before rooted
 * paths and a case-insensitive order within each group.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Welnovel.Panel.Profile.Helpers
{
	public static class MethodSorter
	{
		public static IEnumerable<string> Sort(this IEnumerable<string> source)
		{
			var result = source.ToList();
			// Relative names sort before rooted paths, and case-insensitively within each group.
			result.Sort((s, s1) =>
				{
					if(string.Equals(s , s1)) return 0;
				    // For example, "z.txt" sorts before "/a.txt" because only the second is
				    // rooted, while "a" precedes "B".
				    return Path.IsPathRooted(s) != Path.IsPathRooted(s1)? Path.IsPathRooted(s)? 1 : -1 : string.Compare(s , s1 , StringComparison.InvariantCultureIgnoreCase);
				});
			return result;
		}
	}
}
