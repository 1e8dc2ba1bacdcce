/*
 * Top node of the date tree for one year. It holds its month nodes in Months, matches every
 * non-method chromatogram dated in that year and is drawn with the YearTemplate template.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using Welnovel.Converter.CommonTypes;

namespace Welnovel.Converter.Common.CommonControls.Grouping
{
	internal class YearGroupRule : IComparable, IGroupingRule
	{
		public YearGroupRule(int year)
		{
			Year = year;
			Months = new ObservableCollection< MonthGroupRule >();
		}

		public int Year { get; private set; }

		public ObservableCollection< MonthGroupRule > Months { get; private set; }
		#region IComparable Members

		public int CompareTo(object obj)
		{
			var g = obj as YearGroupRule;
			if (g == null)
				return 0;

			// Compares by Year; equal years give 1 and other types 0.
			return Year >= g.Year ? 1 : -1;
		}

		#endregion

		#region IGroupingRule Members

		public bool IsInGroup(ChromatogramBase chromatogram)
		{
			return chromatogram.IsMethod == false && chromatogram.Date.Year == Year;
		}

		public DataTemplate Template
		{
			get { return TemplateControl.Instance[ "YearTemplate" ]; }
		}

		#endregion
	}
}
