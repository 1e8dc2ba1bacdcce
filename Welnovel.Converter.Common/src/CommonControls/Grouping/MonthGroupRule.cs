/*
 * Middle node of the date tree for one month of a year. It holds its day nodes in Days, matches
 * non-method chromatograms from that month and is drawn with the MonthTemplateDetailed template.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using Welnovel.Converter.CommonTypes;

namespace Welnovel.Converter.Common.CommonControls.Grouping
{
	internal class MonthGroupRule : IComparable, IGroupingRule
	{
		public MonthGroupRule(int year, int month)
		{
			Month = month;
			Year = year;
			Days = new ObservableCollection< DayGroupingRule >();
		}

		public int Year { get; private set; }

		public int Month { get; private set; }
		#region IComparable Members

		public int CompareTo(object obj)
		{
			var g = obj as MonthGroupRule;
			if (g == null)
				return 0;

			// Compares Month only, since the months placed under one YearGroupRule all share its
			// year; ties return 1 and other types 0.
			return Month >= g.Month ? 1 : -1;
		}

		#endregion

		#region IGroupingRule Members

		public bool IsInGroup(ChromatogramBase chromatogram)
		{
			return chromatogram.IsMethod == false
			       && chromatogram.Date.Year == Year
			       && chromatogram.Date.Month == Month;
		}

		public DataTemplate Template
		{
			get { return TemplateControl.Instance[ "MonthTemplateDetailed" ]; }
		}

		#endregion

		public ObservableCollection< DayGroupingRule > Days { get; private set; }
	}
}
