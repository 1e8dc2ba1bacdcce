/*
 * Builds a list of filter groups from the permanent, grouped peaks on a chromatogram's integrable
 * channels, and answers whether a peak passes the filter and which color it gets. Subscribe
 * attaches weak listeners to the channel collection, to each channel's peak collection and to each
 * peak's Group property. A change on any of them queues a rebuild through one AsyncRuner, and a
 * change on a group item queues a filter check through another. A rebuild replaces the list,
 * carries IsActive over by name, then queues a check and raises GroupsChanged. The check sets
 * IsFiltered from whether any group is active and raises NeedRefreshPeakCaption.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.UserControls.Controls.GraphsControls
{
	public class PeakGroupFilter : IWeakEventListener
	{
		private readonly AsyncRuner _asyncRuner;
		private readonly AsyncRuner _asyncRunerCheckFilter;

		private const string Group = "Group";
		/// <summary>
		/// The list is cleared and refilled in place by BuildGroups, so the object returned by
		/// Groups stays the same across rebuilds.
		/// </summary>
		private readonly List<FilterGroupItem> _groups = new List<FilterGroupItem>();
		public PeakGroupFilter()
		{
			_asyncRuner = new AsyncRuner(BuildGroups, true, 100L);
			_asyncRunerCheckFilter = new AsyncRuner(CheckFilter, true, 100L);
		}

		public List<FilterGroupItem> Groups
		{
			get { return _groups; }
		}

		public bool IsFiltered { get; set; }

		public void Subscribe(Chromatogram.Model.Chromatogram chromatogram)
		{
			SubscribeChannels(chromatogram.Channels);
			AsyncBuildGroups(chromatogram);
			// This reset runs before the queued rebuild; IsFiltered is set again by CheckFilter
			// once the rebuild queues its check.
			IsFiltered = false;

		}

		private void SubscribeChannels(Channels channels)
		{
			if (channels == null) return;
			// Removing before adding keeps a repeated Subscribe from registering the same listener
			// twice.
			CollectionChangedEventManager.RemoveListener(channels, this);
			CollectionChangedEventManager.AddListener(channels, this);
			foreach (var channel in channels)
			{
				SubscribePeaks(channel.Peaks);
			}
		}

		private void SubscribePeaks(Peaks peaks)
		{
			if (peaks == null) return;
			CollectionChangedEventManager.RemoveListener(peaks, this);
			CollectionChangedEventManager.AddListener(peaks, this);
			foreach (var peak in peaks)
			{
				SubscribePeak(peak);
			}
		}

		private void SubscribePeak(Peak peak)
		{
			if (peak == null) return;
			// Only Group changes are heard here, since the group name is the only peak field a
			// rebuild reads besides IsPermanent.
			PropertyChangedEventManager.RemoveListener(peak, this, Group);
			PropertyChangedEventManager.AddListener(peak, this, Group);
		}



		/// <summary>
		/// Dispatches by sender type. Only newly added channels and peaks get listeners, and every
		/// collection or Group change ends in a rebuild.
		/// </summary>
		public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
		{
			if (sender is Channels)
			{
				var args = e as NotifyCollectionChangedEventArgs;
				if (args == null) return true;
				if (args.NewItems != null)
				{
					foreach (var item in args.NewItems)
					{
						var channel = item as Channel;
						if (channel != null)
						{
							SubscribePeaks(channel.Peaks);
						}
					}
				}
				// FindOwner supplies the chromatogram to rebuild; if it yields null, BuildGroups
				// returns without changing anything.
				AsyncBuildGroups(((Channels)sender).FindOwner<Chromatogram.Model.Chromatogram>());
			}
			if (sender is Peaks)
			{
				var args = e as NotifyCollectionChangedEventArgs;
				if (args == null) return true;
				if (args.NewItems != null)
				{
					foreach (var item in args.NewItems)
					{
						var peak = item as Peak;
						if (peak != null)
						{
							SubscribePeak(peak);
						}
					}
				}
				AsyncBuildGroups(((Peaks)sender).FindOwner<Chromatogram.Model.Chromatogram>());
				
			}
			if (sender is Peak)
			{
				AsyncBuildGroups(((Peak)sender).FindOwner<Chromatogram.Model.Chromatogram>());
			}
			// Group items are heard for every property, so IsActive, Name and Color changes all
			// queue a filter check. A Color change is also written back to the project's stored
			// group color.
			if (sender is FilterGroupItem)
			{
				var args = e as PropertyChangedEventArgs;
				if (args != null && args.PropertyName == FilterGroupItem.ColorStr)
				{
					var group = (FilterGroupItem) sender;
					StorageUI.ProjectSettings.GetGroupColor(group.Name).Color = group.Color;
				}
				AsyncCheckFilter();
			}
			return true;
		}

		private void AsyncCheckFilter()
		{
			_asyncRunerCheckFilter.AsyncExecute(null);
		}

		private void CheckFilter(object value)
		{
			IsFiltered = _groups.Any(a => a.IsActive);
			OnNeedRefreshPeakCaption();
		}

		private void AsyncBuildGroups(Chromatogram.Model.Chromatogram chromatogram)
		{
			_asyncRuner.AsyncExecute(chromatogram);
		}

		private void BuildGroups(object parameter)
		{
			var chromatogram = parameter as Chromatogram.Model.Chromatogram;
			if (chromatogram == null) return;
			try
			{
				// A snapshot of the old items, so their IsActive can be copied onto new items with
				// the same name after the list is cleared.
				var oldGroup = _groups.ToList();
				_groups.Clear();
				var channels = chromatogram.Channels.Where(a => a.IsIntegrable).ToArray();
				foreach (var channel in channels)
				{
					// Groups are added in first-seen order, channel by channel. For example, peaks
					// grouped "A", "B", "A" yield two items, A and B, because Find returns the
					// existing A.
					var peaks = channel.Peaks.Where(a => a.IsPermanent && !string.IsNullOrEmpty(a.Group)).ToArray();
					foreach (var peak in peaks)
					{
						var groupName = peak.Group;
						var  group = Find(groupName);
						if(group == null)
						{
							group =	new FilterGroupItem(){Name = groupName, Color = StorageUI.ProjectSettings.GetGroupColor(groupName).Color};
							// An empty property name subscribes to all property changes of the new
							// item.
							PropertyChangedEventManager.RemoveListener(group, this, string.Empty);
							PropertyChangedEventManager.AddListener(group, this, string.Empty);
							
							_groups.Add(group);  
						} 
					}
				} 
				foreach (var filterGroupItem in _groups)
				{
					// Example: the old list has A active; the new list is A and C. A gets IsActive
					// true, and C keeps the default false.
					var oldItem = oldGroup.FirstOrDefault(a => a.Name == filterGroupItem.Name);
					if (oldItem != null)
					{
						filterGroupItem.SetupFrom(oldItem);
					}
				} 
				AsyncCheckFilter();
				OnGroupsChanged();
			}
			catch (InvalidOperationException e)
			{
				// An InvalidOperationException is logged with true and any other exception with
				// false, so the two cases are told apart in the log.
				StaticLog.Log(e, true);
			}
			catch (Exception e)
			{
				StaticLog.Log(e, false);
			}
		}

		private FilterGroupItem Find(string group)
		{
			if (string.IsNullOrEmpty(group)) return null;
			return _groups.FirstOrDefault(a => a.Name == group);
		}

		public event Action NeedRefreshPeakCaption;

		protected void OnNeedRefreshPeakCaption()
		{
			var handler = NeedRefreshPeakCaption;
			if (handler != null) handler();
		}

		public event Action GroupsChanged;
		protected void OnGroupsChanged()
		{
			var handler = GroupsChanged;
			if (handler != null) handler();
		}

		/// <summary>
		/// With no active filter, every peak passes. Otherwise a peak passes only if its group
		/// exists and is active; a peak with an empty or unknown group gives null from Find, so it
		/// returns false.
		/// </summary>
		public bool IsPeakFiltered(Peak peak)
		{
			if (IsFiltered == false) return true;
			var group = Find(peak.Group);
			if (group == null) return false;
			return group.IsActive;
		}

		/// <summary>
		/// Each IsActive set raises PropertyChanged, which reaches ReceiveWeakEvent and queues a
		/// check, so IsFiltered becomes false afterwards rather than at once.
		/// </summary>
		public void Clear()
		{
			foreach (var filterGroupItem in _groups)
			{
				filterGroupItem.IsActive = false;
			}
		}

		/// <summary>
		/// Returns null while no group is active or when the peak has no group. Otherwise it
		/// returns the stored group color, whether or not that peak's group is active.
		/// </summary>
		public Color? GetColor(Peak peak)
		{
			if (!IsFiltered) return null;
			if (string.IsNullOrEmpty(peak.Group)) return null;
			return StorageUI.ProjectSettings.GetGroupColor(peak.Group).Color;
		}
	}

	/// <summary>
	/// Each setter raises PropertyChanged even when the new value equals the old one.
	/// </summary>
	public class FilterGroupItem : INotifyPropertyChanged
	{
		private string _name;
		public event PropertyChangedEventHandler PropertyChanged;
		private bool _isActive;

		public const string ColorStr = "Color";
		private Color _color;

		public string Name
		{
			get { return _name; }
			set
			{
				_name = value;
				OnPropertyChanged("Name");
			}
		}

		public bool IsActive
		{
			get { return _isActive; }
			set
			{
				_isActive = value;
				OnPropertyChanged("IsActive");
			}
		}

		public Color Color
		{
			get { return _color; }
			set
			{
				_color = value;
				OnPropertyChanged(ColorStr);
			}
		}

		protected void OnPropertyChanged(string propertyName)
		{
			var handler = PropertyChanged;
			if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// Only IsActive is copied, so Name and Color keep the values set during the rebuild.
		/// </summary>
		public void SetupFrom(FilterGroupItem oldGroup)
		{
			IsActive = oldGroup.IsActive;
		}
	}
}
