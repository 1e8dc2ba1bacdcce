/*
 * Creates and finds timestamps of the form yyyy-MM-dd HH-mm-ss inside strings, and orders strings
 * by them.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Welnovel.Msd.Communication.Helpers
{
    public class Timestamp : IComparer<string>
    {
        private static readonly Regex Pattern = new Regex(@"\d{4}-\d{2}-\d{2} \d{2}-\d{2}-\d{2}");

        public static string Create(DateTime moment)
        {
            return moment.ToString(@"yyyy-MM-dd HH-mm-ss");
        }

        public static string Extract(string s)
        {
            // Returns the first match anywhere in s, or null when there is none.
            var match = Pattern.Match(s);
            if (!match.Success)
            {
                return null;
            }
            return match.Value;
        }
		
		/// <summary>
		/// When either string holds a timestamp, y's is compared with x's, so newer timestamps sort
		/// first; a string without one takes part whole. When neither has a timestamp, plain
		/// ascending order applies.
		/// </summary>
		int IComparer<string>.Compare(string x, string y) 
		{
			var timestampX = Extract(x); 
			var timestampY = Extract(y); 
			var comparer = StringComparer.InvariantCulture;
			if (!string.IsNullOrEmpty(timestampX) || !string.IsNullOrEmpty(timestampY))
			{
				return comparer.Compare(timestampY ?? y, timestampX ?? x);
			}		
			return comparer.Compare(x, y);
		}
    }
}
