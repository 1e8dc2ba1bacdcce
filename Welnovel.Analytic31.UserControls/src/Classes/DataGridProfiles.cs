using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.UserControls.Properties;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Analytic31.UserControls.Classes
{
	/// <summary>
	/// Поддержка множественных профилей для DataGrid. Каждому
	/// DataGrid подбирается профиль из тех, что сохранились.
	/// </summary>
	public class DataGridProfiles : IUniversalStorageElement
	{
		/// <summary>
		/// Only grids whose storage equals this value are initialised, refreshed or given a default
		/// profile by this instance.
		/// </summary>
		private readonly StorageType _storageType;
		public const string DefaultProfileId = "#DefaultProfile";
		/// <summary>
		/// A List rather than a dictionary so the serialized order of collections is kept.
		/// </summary>
		List<DataGridProfileCollection> _profiles;

		internal DataGridProfiles(StorageType storageType)
		{
			_storageType = storageType;
			_profiles = new List<DataGridProfileCollection>();

			// Every instance listens to the same registry; the storage check in dataGrid_Loaded
			// filters grids that belong elsewhere.
			DataGridExtension.RegisteredDataGrid.CollectionChanged += (sender, args) =>
			{
				var addItems = args.NewItems;
				var removedItems = args.OldItems;

				// A grid already loaded is initialised at once, since its Loaded event will not
				// fire again.
				if (addItems != null)
					foreach (DataGrid dataGrid in addItems)
						if (dataGrid.IsLoaded)
							dataGrid_Loaded(dataGrid, null);
						else
							dataGrid.Loaded += dataGrid_Loaded;

				// Unhooks every handler from removed grids so the registry no longer keeps them
				// alive through these subscriptions.
				if (removedItems != null)
					foreach (DataGrid dataGrid in removedItems)
					{
						dataGrid.Loaded -= dataGrid_Loaded;
						dataGrid.Unloaded -= DataGrid_Unloaded;
						Subscribe(dataGrid, false);
					}
			};
		}

		void dataGrid_Loaded(object sender, RoutedEventArgs e)
		{
			DataGrid dataGrid = (DataGrid)sender;
			// Loaded can fire repeatedly; unsubscribing makes initialisation run once per
			// registration.
			dataGrid.Loaded -= dataGrid_Loaded;

			if (dataGrid.GetStorage() != _storageType)
				return;

			// Removing before adding keeps at most one Unloaded handler attached.
			dataGrid.Unloaded -= DataGrid_Unloaded;
			dataGrid.Unloaded += DataGrid_Unloaded;
			InitDataGrid(dataGrid);
		}

		/// <summary>
		/// Для отдельного DataGrid
		/// </summary>
		/// <param name="dataGrid"></param>
		public void InitDataGrid(DataGrid dataGrid)
		{
			// The IsInit flag on the grid prevents profiles from being applied twice to the same
			// grid.
			if (dataGrid.GetIsInit())
				return;

			dataGrid.SetIsInit(true);
			RefreshDataGridProfiles(dataGrid);
		}

		void DataGrid_Unloaded(object sender, RoutedEventArgs e)
		{
			DataGrid dataGrid = (DataGrid)sender;
			// The active profile is saved when the grid leaves the visual tree so its column
			// settings are not lost.
			dataGrid.Unloaded -= DataGrid_Unloaded;
			StoreActiveProfile(dataGrid);
		}

		/// <summary>
		/// Граф переписан на List, что бы не пострадал порядок
		/// </summary>
		/// <param name="value"></param>
		void RebuildProfiles(string value)
		{
			// Empty or null stored data means nothing was saved: listeners are told to reset and
			// default profiles are rebuilt from the current grids.
			if (string.IsNullOrEmpty(value))
			{
				OnNeedResetToDefault();

				_profiles = new List<DataGridProfileCollection>();
				CreateDefaultProfiles();
			}
			else
				_profiles = Serializer.DeserializeFromBase64String<List<DataGridProfileCollection>>(value);

			// After replacing the list, every registered grid is re-synchronised with the new
			// data.
			RefreshRegisteredDataGrids();
		}

		public event Action NeedResetToDefault;
		void OnNeedResetToDefault()
		{
			var handler = NeedResetToDefault;
			if (handler != null) handler();
		}


		void RefreshRegisteredDataGrids()
		{
			foreach (DataGrid dataGrid in DataGridExtension.RegisteredDataGrid)
				RefreshDataGridProfiles(dataGrid);
		}

		void RefreshDataGridProfiles(DataGrid dataGrid)
		{
			if (dataGrid.GetStorage() != _storageType)
				return;

			CreateDefaultProfile(dataGrid);

			DataGridProfileCollection collection = GetCollection(dataGrid.GetId(), true);
			List<ColumnsHandlerProfile> list = collection.List;
			// The grid's profile list is cleared and refilled so it mirrors the collection
			// exactly, in the same order.
			var profiles = dataGrid.GetProfilesList();
			profiles.Clear();
			profiles.AddRange(list.Select(columnsHandlerProfile => columnsHandlerProfile.Id));
			var activeProfile = collection.ActiveProfile;

			// A collection with no active profile (for example after a delete) falls back to the
			// default profile.
			if (string.IsNullOrEmpty(activeProfile))
				activeProfile = DefaultProfileId;

			// нужно отметить элемент
			dataGrid.SetProfilesList(profiles);
			SelectProfile(dataGrid, activeProfile);
		}

		public string Key
		{
			get { return Prefixs.DataGridProfiles; }
		}

		public object DefaultValue
		{
			get { return string.Empty; }
		}

		public object CurrentValue
		{
			get
			{
				// Reading the value first copies live column state from every grid into its active
				// profile, so the serialized string is current.
				ApplyChanges();
				return Serializer.SerializeToBase64String(_profiles);
			}
			set { RebuildProfiles(value as string); }
		}

		void ApplyChanges()
		{
			foreach (DataGrid dataGrid in DataGridExtension.RegisteredDataGrid)
				StoreActiveProfile(dataGrid);
		}

		public Func<IUniversalStorageElement, object> ValueFunc { get; set; }

		/// <summary>
		/// Uses ValueFunc when set, otherwise the empty default, which makes RebuildProfiles create
		/// default profiles.
		/// </summary>
		public void Refresh()
		{
			var func = ValueFunc;
			object value = DefaultValue;
			if (func != null)
				value = func(this);

			CurrentValue = value;
		}

		public void Subscribe(DataGrid dataGrid, bool flg)
		{
			// Always removes the handler before optionally adding it, so repeated calls never
			// stack duplicate subscriptions.
			var property = DependencyPropertyDescriptor.FromProperty(DataGridExtension.ActiveProfileProperty, typeof(DataGrid));
			property.RemoveValueChanged(dataGrid, ActiveProfileChanged);
			property.RemoveValueChanged(dataGrid, ActiveProfileChanged);
			if (flg)
				property.AddValueChanged(dataGrid, ActiveProfileChanged);
		}

		/// <summary>
		/// Saves the outgoing profile first; by then the collection still names the old active
		/// profile, so its columns are not overwritten by the new one.
		/// </summary>
		void ActiveProfileChanged(object sender, EventArgs e)
		{
			StoreActiveProfile((DataGrid)sender);
			SelectProfile((DataGrid)sender, ((DataGrid)sender).GetActiveProfile());
		}

		void SelectProfile(DataGrid dataGrid, string profileId)
		{
			DataGridProfileCollection collection = GetCollection(dataGrid.GetId(), false);
			if (collection == null)
				return;

			// The change handler is detached while the property is set here, otherwise setting it
			// would re-enter ActiveProfileChanged.
			Subscribe(dataGrid, false);
			if (dataGrid.GetActiveProfile() != profileId)
				dataGrid.SetActiveProfile(profileId);
			Subscribe(dataGrid, true);

			// The collection records the id even when no profile with that id exists yet.
			collection.ActiveProfile = profileId;

			var profile = collection.GetProfile(profileId);
			if (profile == null)
				return;

			var handlers = ColumnHandlers.GetFrom(dataGrid);
			// Flashing is blocked while profile settings are copied so that applying many columns
			// does not highlight each one.
			ColumnHandler.BlockFlash = true;
			foreach (ColumnHandler handler in handlers)
				profile.Setup(handler);
			ColumnHandler.BlockFlash = false;
		}

		/// <summary>
		/// Получить id всех профилей, установленных для этого DataGrid.
		/// Внимание: Если таблица не установлена на форме, то ты получишь только
		/// внутренние профили
		/// </summary>
		/// <param name="dataGrid"></param>
		/// <returns></returns>
		public List<string> GetProfilesId(DataGrid dataGrid)
		{
			return GetCollection(dataGrid.GetId(), true).GetProfilesId();
		}
		
		void StoreActiveProfile(DataGrid dataGrid)
		{
			// Without create, a grid that has no collection stores nothing.
			DataGridProfileCollection collection = GetCollection(dataGrid.GetId());
			if (collection != null)
				StoreProfile(dataGrid, collection.ActiveProfile);
		}

		/// <summary>
		/// Сохранить профиль для DataGrid
		/// </summary>
		/// <param name="dataGrid"></param>
		/// <param name="profileId"></param>
		public void StoreProfile(DataGrid dataGrid, string profileId)
		{
			List<ColumnHandler> handlers = ColumnHandlers.GetFrom(dataGrid);
			// Creates the collection and the profile if missing, so storing under a new id always
			// succeeds.
			ColumnsHandlerProfile profile = GetCollection(dataGrid.GetId(), true).GetProfile(profileId, true);
			foreach (ColumnHandler handler in handlers)
				profile.Store(handler);
		}

		public DataGridProfileCollection GetCollection(string dataGridId, bool create = false)
		{
			// Matches on grid id; the first collection with that id is used and duplicates are not
			// created here.
			var profileCollection = _profiles.FirstOrDefault(a => a.DataGridId == dataGridId);

			if (create)
				if (profileCollection == null)
				{
					profileCollection = new DataGridProfileCollection() { DataGridId = dataGridId };
					_profiles.Add(profileCollection);
				}

			return profileCollection;
		}

		public DataGridProfileCollection GetCollection(DataGrid dataGrid, bool create)
		{
			return GetCollection(dataGrid.GetId(), create);
		}

		/// <summary>
		/// После того как все столбцы установлены нужно вызвать эту функцию иначе
		/// не создается профиль по умолчанию для DataGrid
		/// </summary>
		public void CreateDefaultProfiles()
		{
			foreach (DataGrid dataGrid in DataGridExtension.RegisteredDataGrid)
			{
				CreateDefaultProfile(dataGrid);
			}
		}

		public void CreateDefaultProfile(DataGrid dataGrid)
		{
			if (dataGrid.GetStorage() != _storageType)
				return;

			// A default profile already present is left untouched so user changes to it are not
			// overwritten by the current column state.
			if (GetCollection(dataGrid.GetId(), true).Contains(DefaultProfileId))
				return;

			// The active profile is set before subscribing, so this assignment does not trigger
			// the change handler.
			dataGrid.SetActiveProfile(DefaultProfileId);
			GetCollection(dataGrid.GetId(), true).ActiveProfile = DefaultProfileId;
			Subscribe(dataGrid, true);

			dataGrid.AddToProfileList(DefaultProfileId);
			// The default profile captures the columns as they are now, which is why columns must
			// be set up before this runs.
			StoreProfile(dataGrid, DefaultProfileId);
		}

		/// <summary>
		/// Создать новый профиль
		/// </summary>
		/// <param name="dataGrid"></param>
		/// <param name="profileId"></param>
		public void CreateProfile(DataGrid dataGrid, string profileId)
		{
			// The new profile is empty; Setup skips columns with no stored entry, so selecting it
			// changes nothing until it is stored.
			dataGrid.AddToProfileList(profileId);
			GetCollection(dataGrid, true).GetProfile(profileId, true);
		}

		/// <summary>
		/// Переименовать профиль
		/// </summary>
		/// <param name="dataGrid"></param>
		/// <param name="newProfileName"></param>
		/// <param name="oldProfileName"></param>
		public void RenameProfile(DataGrid dataGrid, string newProfileName, string oldProfileName)
		{
			var collection = GetCollection(dataGrid, true);
			// Throws if no profile has the old name; a new name equal to another profile's is not
			// checked and yields duplicate ids.
			collection.GetProfile(oldProfileName).Id = newProfileName;

			if (collection.ActiveProfile == oldProfileName)
				collection.ActiveProfile = newProfileName;

			RefreshDataGridProfiles(dataGrid);
		}

		/// <summary>
		/// Удалить профиль по умолчанию невозможно но во время
		/// удаленея он сбрасывается
		/// </summary>
		/// <param name="dataGrid"></param>
		/// <param name="profileName"></param>
		public void DeleteProfile(DataGrid dataGrid, string profileName)
		{
			var collection = GetCollection(dataGrid, true);
			// Removing the default id is possible here; the refresh that follows recreates it from
			// the current columns.
			collection.RemoveProfile(profileName);
			RefreshDataGridProfiles(dataGrid);
		}

		public static string DefaultProfileName = Resources.DataGridProfiles_DefaultProfileName__По_умолчанию_;

		public void DeleteAllProfiles(DataGrid dataGrid)
		{
			var collection = GetCollection(dataGrid, true);
			collection.RemoveAllProfiles();
			RefreshDataGridProfiles(dataGrid);
		}
	}

	/// <summary>
	/// Содержит коллекцию профилей и фукнции по работе с ними.
	/// </summary>
	public class DataGridProfileCollection
	{
		public DataGridProfileCollection()
		{
			List = new List<ColumnsHandlerProfile>();
		}

		public string DataGridId { get; set; }
		public List<ColumnsHandlerProfile> List { get; set; }

		/// <summary>
		/// Активный профиль
		/// </summary>
		public string ActiveProfile { get; set; }
		public ColumnsHandlerProfile GetProfile(string profileId, bool create = false)
		{
			var profile = List.FirstOrDefault(a => a.Id == profileId);
			if (create && profile == null)
			{
				profile = new ColumnsHandlerProfile() { Id = profileId };
				List.Add(profile);
			}

			return profile;
		}

		public List<string> GetProfilesId()
		{
			return List.Select(columnsHandlerProfile => columnsHandlerProfile.Id).ToList();
		}

		public bool Contains(string defaultProfileId)
		{
			return List.Any(a => a.Id == defaultProfileId);
		}

		public void RemoveProfile(string profileId)
		{
			List.RemoveAll(a => a.Id == profileId);
			ActiveProfile = null;
		}

		public void RemoveAllProfiles()
		{
			// Every profile except the default one is removed and the active selection is cleared.
			List.RemoveAll(a => a.Id != DataGridProfiles.DefaultProfileId);
			ActiveProfile = null;
		}
	}
	
	/// <summary>
	/// Сохраняет состояние и все изменения внесенные для полей.
	/// 
	/// Для каждой таблицы хранятся свои настройки. Для одной таблице
	/// можно хранистить несколько профилей.
	/// </summary>
	
	[Serializable]
	public class ColumnsHandlerProfile : BasePropertyChanged
	{
		private string _id;

		public ColumnsHandlerProfile()
		{
			List = new List<ColumnHandlerProfile>();
		}

		/// <summary>
		/// Имя профиля
		/// </summary>
		public string Id
		{
			get { return _id; }
			set
			{
				_id = value;
				OnPropertyChanged("Id");
			}
		}

		/// <summary>
		/// Все колонки
		/// </summary>
		public List<ColumnHandlerProfile> List { get; set; }

		/// <summary>
		/// Сохраняет конфигурацию для отдельной колонки таблицы
		/// </summary>
		/// <param name="handler"></param>
		public void Store(ColumnHandler handler)
		{
			// Columns are matched by handler key; a column without an entry gets one added on
			// first store.
			ColumnHandlerProfile columnHandlerProfile = List.FirstOrDefault(a => a.ColumnHandlerKey == handler.Key);
			if (columnHandlerProfile == null)
			{
				columnHandlerProfile = new ColumnHandlerProfile();
				List.Add(columnHandlerProfile);
			}

			columnHandlerProfile.CopyFrom(handler);
		}

		/// <summary>
		/// Настройка профиля для отдельной колонки
		/// </summary>
		/// <param name="columnHandler"></param>
		public void Setup(ColumnHandler columnHandler)
		{
			ColumnHandlerProfile columnHandlerProfile = List.FirstOrDefault(a => a.ColumnHandlerKey == columnHandler.Key);

			//если профиль не найден - ничего не делаем.
			if (columnHandlerProfile == null)
				return;

			columnHandlerProfile.CopyTo(columnHandler);
		}
	}

	/// <summary>
	/// Доп. св-ва - внутреннее  св-во. Все дополнительные данные -для вычисляемых св-в.
	/// Т.е. кроме самих св-в(если они не для чтения)
	/// </summary>
	[Serializable]
	public class ColumnHandlerProfile
	{
		public void CopyFrom(ColumnHandler columnHandler)
		{
			// Сохранение текущих настроек в профиле
			ColumnHandlerKey = columnHandler.Key;
			IsVisible = columnHandler.IsVisible;
			// Enums are stored as text and parsed back in CopyTo with fallbacks when the name no
			// longer parses.
			ResultType = columnHandler.ResultType.ToString();
			UserName = columnHandler.UserName;

			var format = columnHandler.Format;
			// Without a format the numeric fields keep their previous values in the profile.
			if (format != null)
			{
				DecimalPlaces = format.DecimalPlaces;
				UseENotation = format.UseENotation;
				RoundWay = format.RoundWay.ToString();
				ShowError = format.ShowError;
			}

			ColorSettings = columnHandler.ColorSettings;
		}

		public void CopyTo(ColumnHandler columnHandler)
		{
			// Настройка конфигурации отдельной колонки согласно сохраненому профилю
			columnHandler.IsVisible = IsVisible;

			var columnFormat = columnHandler.Format;
			DataGridHelper.DataGridResultType gridResultType;
			// An unparsable or missing result type becomes Empty.
			columnHandler.ResultType = Enum.TryParse(ResultType, true, out gridResultType) ? gridResultType 
                                                                                           : DataGridHelper.DataGridResultType.None;
			// The user name is restored only for columns that allow renaming.
			if (columnHandler.CanChangeName)
				columnHandler.UserName = UserName;
			if (columnFormat != null)
			{
				columnFormat.DecimalPlaces = DecimalPlaces;
				columnFormat.UseENotation = UseENotation;
				columnFormat.ShowError = ShowError;

				Welnovel.Controls.Common.RoundWayType roundWayType;
				// An unparsable or missing rounding mode becomes DigitsAfterComma.
				columnFormat.RoundWay = Enum.TryParse(RoundWay, true, out roundWayType) ? roundWayType 
                                                                                        : Welnovel.Controls.Common.RoundWayType.DigitsAfterComma;
			}

			columnHandler.ColorSettings = ColorSettings;
		}

		/// <summary>
		/// Был отмечен след. чекбоксом (с каким именем)
		/// </summary>
		public string ColumnHandlerKey { get; set; }

		/// <summary>
		/// Пользовательское название, если задано. Может устанавливать пользователь как программно,
		/// так и путем редактирования данных из GUI
		/// </summary>
		public string UserName { get; set; }

		public int DecimalPlaces { get; set; }
		public bool ShowError { get; set; }
		public bool UseENotation { get; set; }
		public string RoundWay { get; set; }
		public string ResultType { get; set; }
		public bool IsVisible { get; set; }
		public string ColorSettings { get; set; }
	}
}
