/*
 * Leaf node of the date tree for one calendar day. It matches non-method chromatograms with that
 * exact year, month and day, and is drawn with the DayTemplateDetailed template.
 */
using System;
using System.Windows;
using Welnovel.Converter.CommonTypes;

namespace Welnovel.Converter.Common.CommonControls.Grouping
{
	internal class DayGroupingRule : IComparable, IGroupingRule
	{
		public DayGroupingRule(int year, int month, int day)
		{
			Year = year;
			Month = month;
			Day = day;
		}

		public int Year { get; private set; }

		public int Month { get; private set; }

		public int Day { get; private set; }
		#region IComparable Members

		public int CompareTo(object obj)
		{
			var g = obj as DayGroupingRule;
			if (g == null)
				return 0;

			// Orders by Day only; equal days give 1, and an object of another type gives 0.
			return Day >= g.Day ? 1 : -1;
		}

		#endregion

		#region IGroupingRule Members

		public bool IsInGroup(ChromatogramBase chromatogram)
		{
			return chromatogram.IsMethod == false
			       && chromatogram.Date.Year == Year
			       && chromatogram.Date.Month == Month
			       && chromatogram.Date.Day == Day;
		}

		public DataTemplate Template
		{
			get { return TemplateControl.Instance[ "DayTemplateDetailed" ]; }
		}

		#endregion
	}
}
