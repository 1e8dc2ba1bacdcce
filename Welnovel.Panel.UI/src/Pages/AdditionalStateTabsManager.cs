/*
 * Owns the list of additional-state tabs and turns it to and from an XML string. Instances come
 * only from Create, which gives an empty manager for empty input and also when deserialization
 * throws; Save produces the string that Create reads back.
 */
namespace Welnovel.Panel.UI.Pages
{
	using System.Collections.ObjectModel;

	using Welnovel.Converter.Logger;
	using Welnovel.Panel.Common.Primitives.Helpers;
	using Welnovel.Panel.UI.Common.Helpers;
	using Serializer = Welnovel.Panel.Common.Primitives.Helpers.Serializer;

	public class AdditionalStateTabsManager : NotifyPropertyChanged
	{
		public string TabsPropertyName = "Tabs";
		private ObservableCollection<AdditionalStateTab> _tabs = new ObservableCollection<AdditionalStateTab>();

		private AdditionalStateTabsManager()
		{
		}

		public static AdditionalStateTabsManager Create(string sourceXml)
		{
			if (string.IsNullOrEmpty(sourceXml))
				return new AdditionalStateTabsManager();

			try
			{
				return Serializer.DeserializeFromString<AdditionalStateTabsManager>(sourceXml);
			}
			catch (System.Exception e)
			{
				// Any failure is logged under a fixed id and falls through to an empty manager
				// instead of propagating.
				EventsLogger.Error(nameof(AdditionalStateTabsManager), e, "{83a37140-fc38-49e1-9d11-5f243059ab98}");
			}

			return new AdditionalStateTabsManager();
		}

		public string Save()
		{
			return Serializer.SerializeToStrig(this);
		}

		public ObservableCollection<AdditionalStateTab> Tabs
		{
			get { return _tabs; }
			set { SetProperty(ref _tabs, value, TabsPropertyName); }
		}
	}
}
