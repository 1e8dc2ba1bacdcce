/*
 * Builds and maintains a year, month and day tree of the dates of chromatograms that are not
 * methods, for display as grouping nodes. The constructor subscribes to the collection's change
 * events and fills the tree once. After that, Reset rebuilds the whole tree, while adds and
 * removes patch single nodes. Years and months stay sorted through InsertOrdered and the node
 * classes' CompareTo methods. Dispose unhooks the rule from the collection, so it has to be called
 * when the rule is replaced.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using Welnovel.Converter.CommonTypes;

namespace Welnovel.Converter.Common.CommonControls.Grouping
{
	internal class ChromatogramsRule : IGroupingRule, IDisposable
	{
		/// <summary>
		/// Null when the constructor got null; then the tree stays empty and Dispose does nothing.
		/// </summary>
		private readonly ObservableCollection< ChromatogramBase > _chromatograms;
		private readonly ObservableCollection< YearGroupRule > _years = new ObservableCollection< YearGroupRule >();

		public ChromatogramsRule(ObservableCollection< ChromatogramBase > chromatograms)
		{
			if (chromatograms == null)
				return;

			_chromatograms = chromatograms;
			_chromatograms.CollectionChanged += ChromatogramsCollectionChanged;

			Fill();
		}

		public ObservableCollection< YearGroupRule > Years
		{
			get { return _years; }
		}

		#region IDisposable Members

		public void Dispose()
		{
			if (_chromatograms == null)
				return;

			_chromatograms.CollectionChanged -= ChromatogramsCollectionChanged;
		}

		#endregion

		private void ChromatogramsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Reset carries no item lists, so the tree is rebuilt from the collection instead.
			if (e.Action == NotifyCollectionChangedAction.Reset)
			{
				Fill();
				return;
			}

			// Each added item walks year, month and day, creating any missing node. For example, a
			// chromatogram dated 2021-03-05 reuses or creates node 2021, then month 3 under it,
			// then day 5 under that. Days are appended, not sorted.
			if (e.NewItems != null && e.NewItems.OfType< ChromatogramBase >().Where(ch => !ch.IsMethod).Any())
				foreach (var chrom in e.NewItems.OfType< ChromatogramBase >().Where(ch => !ch.IsMethod))
				{
					YearGroupRule year = Years.FirstOrDefault(y => y.Year == chrom.Date.Year);
					if (year == null)
					{
						year = new YearGroupRule(chrom.Date.Year);
						Years.InsertOrdered(year);
					}

					MonthGroupRule month = year.Months.FirstOrDefault(m => m.Month == chrom.Date.Month);
					if (month == null)
					{
						month = new MonthGroupRule(chrom.Date.Year, chrom.Date.Month);

						year.Months.InsertOrdered(month);
					}

					DayGroupingRule day = month.Days.FirstOrDefault(d => d.Day == chrom.Date.Day);
					if (day == null)
					{
						day = new DayGroupingRule(chrom.Date.Year, chrom.Date.Month, chrom.Date.Day);
						month.Days.Add(day);
					}
				}

			// The event is raised after the collection has changed, so removed items are already
			// gone from _chromatograms. Each check therefore asks whether any remaining item still
			// shares that date part. A Move reports the same item as both new and old, so nothing
			// is removed.
			if (e.OldItems != null && e.OldItems.OfType< ChromatogramBase >().Where(ch => !ch.IsMethod).Any())
			{
				var oldChromatograms = e.OldItems.OfType< ChromatogramBase >().Where(ch => !ch.IsMethod).ToArray();
				for (int i = 0; i < oldChromatograms.Length; i++)
				{
					ChromatogramBase chrom = oldChromatograms[i];
					YearGroupRule year = Years.FirstOrDefault(y => y.Year == chrom.Date.Year);
					if (year == null)
						return;

					if (_chromatograms.ToArray().All(ch => ch.Date.Year != year.Year))
					{
						Years.Remove(year);
						return;
					}

					MonthGroupRule month = year.Months.FirstOrDefault(m => m.Month == chrom.Date.Month);
					if (month == null)
						return;

					if (_chromatograms.ToArray().Where(ch => ch.Date.Year == month.Year).All(ch => ch.Date.Month != month.Month))
						year.Months.Remove(month);

					DayGroupingRule day = month.Days.FirstOrDefault(d => d.Day == chrom.Date.Day);
					if (day == null)
						return;

					if (
						_chromatograms.ToArray().Where(ch => ch.Date.Year == day.Year && ch.Date.Month == day.Month).All(
							ch => ch.Date.Day != day.Day))
						month.Days.Remove(day);
				}
			}
		}

		private void Fill()
		{
			Years.Clear();

			// A ToArray snapshot is grouped by year, month and day. Years and months come out
			// ascending, while days keep the order in which they first appear.
			foreach (var yearGroup in
					_chromatograms.ToArray().Where(ch => !ch.IsMethod).GroupBy(ch => ch.Date.Year).OrderBy(g => g.Key))
			{
				var year = new YearGroupRule(yearGroup.Key);
				foreach (IGrouping< int, ChromatogramBase > monthGroup in yearGroup.GroupBy(g => g.Date.Month).OrderBy(g => g.Key))
				{
					IEnumerable< IGrouping< int, ChromatogramBase > > dayGroups = monthGroup.GroupBy(g => g.Date.Day);
					var month = new MonthGroupRule(yearGroup.Key, monthGroup.Key);
					foreach (IGrouping< int, ChromatogramBase > dayGroup in dayGroups)
					{
						var day = new DayGroupingRule(yearGroup.Key, monthGroup.Key, dayGroup.Key);
						month.Days.Add(day);
					}
					year.Months.Add(month);
				}

				Years.Add(year);
			}
		}

		#region IGroupingRule Members

		public bool IsInGroup(ChromatogramBase chromatogram)
		{
			return chromatogram.IsMethod == false;
		}

		public DataTemplate Template
		{
			get { return TemplateControl.Instance[ "ChromatogramsTemplate" ]; }
		}

		#endregion
	}
}
