/*
 * Defines a schedulable task event that raises property-change notifications. It triggers either
 * on readiness or at a time of day on chosen weekdays. Status, IsSelected, CanExecute and Time are
 * excluded from XML, so the time is persisted through StrTime. Changing IsActive goes through
 * Reset, which sets Status from it.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Xml.Serialization;
using Welnovel.Panel.Common.Helpers;

namespace Welnovel.Panel.TaskManager
{
	public class TaskEvent : NotifyPropertyChanged
	{
		bool _isActive = true;

		public string PluginSettings
		{
			get { return _pluginSettings; }
			set { SetProperty(ref _pluginSettings, value); }
		}

		/// <summary>
		/// Reset runs on every assignment, even when the value is unchanged, so Status is
		/// recomputed each time.
		/// </summary>
		public bool IsActive { get { return _isActive; } set { SetProperty(ref _isActive, value); Reset(); } }

		private string _pluginSettings;

		private string _name;

		private EventType _eventType;

		private EventStatus _status;

		private bool _isDummy;

		private bool _isSelected;

		public bool IsDummy
		{
			get { return _isDummy; }
			set { SetProperty(ref _isDummy, value); }
		}

		[XmlIgnore]
		public EventStatus Status
		{
			get { return _status; }
			set { SetProperty(ref _status, value); }
		}

		public string Name
		{
			get { return _name; }
			set { SetProperty(ref _name, value); }
		}

		/// <summary>
		/// Defaults to every day of the week.
		/// </summary>
		private DaysOfWeek _daysOfWeek = DaysOfWeek.Monday | DaysOfWeek.Tuesday | DaysOfWeek.Wednesday | DaysOfWeek.Thursday | DaysOfWeek.Friday | DaysOfWeek.Saturday | DaysOfWeek.Sunday;

		public DaysOfWeek DaysOfWeek
		{
			get { return _daysOfWeek; }
			set { SetProperty(ref _daysOfWeek, value); }
		}

		/// <summary>
		/// Defaults to 08:00.
		/// </summary>
		private TimeSpan _time = TimeSpan.FromHours(8);

		[XmlIgnore]
		public TimeSpan Time
		{
			get { return _time; }
			set { SetProperty(ref _time, value); }
		}

		public string StrTime
		{
			// Invariant-culture round trip with TimeSpan.Parse, e.g. 8 hours is stored as
			// "08:00:00".
			get { return Convert.ToString(Time, CultureInfo.InvariantCulture); }
			set { Time = TimeSpan.Parse(value, CultureInfo.InvariantCulture); }
		}

		internal DateTime LastExecutingDate { get; set; }

		public EventType EventType
		{
			get { return _eventType; }
			set { SetProperty(ref _eventType, value); }
		}

		private int _cycles = 1;
		
		public int Cycles
		{
            get { return _cycles; }
			// Values below one are clamped, e.g. 0 or -5 becomes 1.
			set { SetProperty(ref _cycles, Math.Max(value, 1)); }
		}

		private StartChannel _startChannel = StartChannel.Start1;

		public StartChannel StartChannel
		{
			get { return _startChannel; }
			set { SetProperty(ref _startChannel, value); }
		}

		public void Reset()
		{
			Status = IsActive ? EventStatus.Waiting : EventStatus.Disabled;
		}

		[XmlIgnore]
		public bool IsSelected
		{
			get { return _isSelected; }
			set { SetProperty(ref _isSelected, value); }
		}

		private bool _canExecute = true;

		[XmlIgnore]
		public bool CanExecute
		{
			get { return _canExecute; }
			set { SetProperty(ref _canExecute, value); }
		}

		public override string ToString()
		{
			switch (EventType)
			{
				case EventType.Ready:
					return TypeDescriptor.GetConverter(typeof(EventType)).ConvertToString(EventType);
				case EventType.Time:
					// Lists the converted name of each defined day whose flag is set, in enum
					// order.
					var days = Enum.GetValues(typeof(DaysOfWeek)).OfType<DaysOfWeek>().Where(dow => DaysOfWeek.HasFlag(dow)).Select(dow => TypeDescriptor.GetConverter(typeof(DaysOfWeek)).ConvertToString(dow));
					// Gives the joined day names followed by the time, e.g. "Monday, Friday
					// 08:00:00".
					return String.Format("{0} {1:hh\\:mm\\:ss}", string.Join(", ", days), Time);
                default:
					return "Unknown event";
			}
		}
	}
}
