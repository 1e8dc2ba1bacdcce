/*
 * Holds one additional-state filter tab as a bindable object: allowed device names, start channel,
 * filter type, display name and a color kept as an int. Every setter goes through SetProperty with
 * the name held in the matching PropertyName field, so bindings are told which property changed.
 * AdditionalStateTabsManager keeps these tabs in its Tabs collection and saves them together.
 */
namespace Welnovel.Panel.UI.Pages
{
	using System.Collections.ObjectModel;

	using Welnovel.Panel.UI.Common.Helpers;
	using Welnovel.Panel.UI.Properties;

	public class AdditionalStateTab : NotifyPropertyChanged
	{
		public string AllowedDevicesPropertyName = "AllowedDevices";
		private ObservableCollection<string> _allowedDevices = new ObservableCollection<string>();
		public string StartChannelPropertyName = "StartChannel";
		private int _startChannel = 1;
		public string FilterTypePropertyName = "FilterType";
		private AdditionalStateFilterType _filterType;
		public string NamePropertyName = "Name";
		private string _name = Resources.AdditionalStateTab_NewFilter;
		public string ColorPropertyName = "Color";
		/// <summary>
		/// Stored as the int packed by ColorToIntConverter.ToInt, so ToColor turns it back into a
		/// Color; a new tab starts as Transparent.
		/// </summary>
		private int _color = ColorToIntConverter.ToInt(System.Windows.Media.Colors.Transparent);

		public ObservableCollection<string> AllowedDevices
		{
			get { return _allowedDevices; }
			set { SetProperty(ref _allowedDevices, value, AllowedDevicesPropertyName); }
		}

		public int StartChannel
		{
			get { return _startChannel; }
			set { SetProperty(ref _startChannel, value, StartChannelPropertyName); }
		}

		public AdditionalStateFilterType FilterType
		{
			get { return _filterType; }
			set { SetProperty(ref _filterType, value, FilterTypePropertyName); }
		}

		public string Name
		{
			get { return _name; }
			set { SetProperty(ref _name, value, NamePropertyName); }
		}

		public int Color
		{
			get { return _color; }
			set { SetProperty(ref _color, value, ColorPropertyName); }
		}
	}
}
