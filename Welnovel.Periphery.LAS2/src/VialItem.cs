/*
 * Models a list of vials as single vials and inclusive ranges, read from and written back to
 * semicolon-separated text such as "1;3-5". Each item expands to its vial numbers through Vials,
 * and the helper turns text into items and items back into text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Welnovel.Periphery.LAS2
{
	[Serializable]
	public abstract class VialItem
	{
		public abstract IEnumerable<int> Vials { get; }

		protected abstract string ToString();
	}

	[Serializable]
	public class ConcreteVial : VialItem
	{
		public int Number { get; set; }

		public override IEnumerable<int> Vials
		{
			get { yield return Number; }
		}

		protected override string ToString()
		{
			return Number.ToString();
		}
	}

	[Serializable]
	public class DiapasonVial : VialItem
	{
		public int StartVial { get; set; }
		public int EndVial { get; set; }

		public override IEnumerable<int> Vials
		{
			get
			{
				// Counts down when the start is above the end, so 5-3 yields 5, 4, 3 and 3-3
				// yields just 3.
				bool isRevers = StartVial > EndVial;
				int i = StartVial;
				while (isRevers ? i >= EndVial : i <= EndVial)
				{
					yield return i;
					i += isRevers ? -1 : 1;
				}
			}
		}

		protected override string ToString()
		{
			return string.Format("{0}-{1}", StartVial, EndVial);
		}
	}

	public static class VialItemsHelper
	{
		private const string Separator = ";";
		public static IList<VialItem> ConstructFromString(string source)
		{
			var result = new List<VialItem>();
			if (string.IsNullOrEmpty(source))
			{
				return result;
			}

			// A match is digits, then optional dashes and more digits. Text that fits no match is
			// skipped, so "1;3-5" gives the matches "1;" and "3-5".
			var regex = new Regex(@"(([0-9]+)[-]*([0-9]*))[;]*");
			var matches = regex.Matches(source);
			
			if (matches.Count == 0)
			{
				return null;
			}

			foreach (Match match in matches)
			{
				if (match == null || ! match.Success)
				{
					return result;
				}
				// Skipping groups 0 and 1 leaves the start and end digits, and an empty end group
				// is dropped. One number makes a ConcreteVial and two make a DiapasonVial.
				var numbers =
					match.Groups.OfType<Group>().ToArray().
					Skip(2).Where(gr => !String.IsNullOrEmpty(gr.Value)).
					Select(g => Convert.ToInt32(g.Value)).
					ToArray();

				if (numbers.Length == 1)
				{
					result.Add(new ConcreteVial{ Number = numbers[0] });
				}
				if (numbers.Length == 2)
				{
					result.Add(new DiapasonVial { StartVial = numbers[0], EndVial = numbers[1] });
				}
			}

			return result.ToArray();
		}

		public static string ToVialsString(this IList<VialItem> vials)
		{
			string result = "";
			foreach (var item in vials)
			{
				var concreteVial = item as ConcreteVial;
				if (concreteVial != null)
				{
					result += concreteVial.Number + Separator;
				}
				else
				{
					var diapasonVial = item as DiapasonVial;
					if (diapasonVial != null)
					{
						result += diapasonVial.StartVial + "-" + diapasonVial.EndVial + Separator;
					}
				}
			}
			// Drops the trailing separator, so items 1 and 3-5 become "1;3-5". Items of any other
			// VialItem type add nothing.
			return result.EndsWith(Separator) ? result.Substring(0, result.Length - 1) : result;
		}
	}

}
