using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.Analytic31.UserControls.Classes
{
	/// <summary>
	/// Обеспечивает доступ к внутренним реализациям настроек
	/// </summary>  
	public static class DataGridProfilesFactory
	{
		/// <summary>
		/// One DataGridProfiles per StorageType value, filled once in the static constructor and
		/// never changed afterwards.
		/// </summary>
		private static Dictionary<StorageType, DataGridProfiles> _profiles;

		/// <summary>
		/// инициализация
		/// </summary>
		static DataGridProfilesFactory()
		{
			_profiles = new Dictionary<StorageType, DataGridProfiles>();
			// Every enum value gets an entry, so the dictionary lookup in GetDataGridProfiles
			// cannot miss for a defined value.
			foreach (StorageType storageType in Enum.GetValues(typeof(StorageType)))
			{
				_profiles[storageType] = new DataGridProfiles(storageType);
			}
		}

		public static DataGridProfiles GetDataGridProfiles(StorageType storageType)
		{
			return _profiles[storageType];
		}

		/// <summary>
		/// Routes the grid to the profiles of the storage it reports, so a grid is only handled by
		/// the matching instance.
		/// </summary>
		public static DataGridProfiles GetDataGridProfiles(DataGrid dataGrid)
		{
			return GetDataGridProfiles(dataGrid.GetStorage());
		}

		public static DataGridProfileCollection GetCollection(DataGrid dataGrid, bool create)
		{
			return GetDataGridProfiles(dataGrid).GetCollection(dataGrid, create);
		}

		/// <summary>
		/// Удаление всех профилей
		/// </summary>      
		public static void DeleteAllProfiles(DataGrid dataGrid)
		{
			GetDataGridProfiles(dataGrid).DeleteAllProfiles(dataGrid);
		}

		/// <summary>
		/// Удаление профиля
		/// </summary>
		/// <param name="dataGrid"></param>
		/// <param name="profileName"></param>
		public static void DeleteProfile(DataGrid dataGrid, string profileName)
		{
			GetDataGridProfiles(dataGrid).DeleteProfile(dataGrid, profileName);
		}

		/// <summary>
		/// Установка нового имени для профиля
		/// </summary>
		/// <param name="dataGrid"></param>
		/// <param name="newProfileName"></param>
		/// <param name="oldProfileName"></param>
		public static void RenameProfile(DataGrid dataGrid, string newProfileName, string oldProfileName)
		{
			GetDataGridProfiles(dataGrid).RenameProfile(dataGrid, newProfileName, oldProfileName);
		}

		/// <summary>
		/// Создание профиля
		/// </summary>
		/// <param name="dataGrid"></param>
		/// <param name="newProfileName"></param>
		public static void CreateProfile(DataGrid dataGrid, string newProfileName)
		{
			GetDataGridProfiles(dataGrid).CreateProfile(dataGrid, newProfileName);
		}


		/// <summary>
		/// Перевод все таблиц к внутренним видам по умолчанию
		/// </summary>
		public static void CreateDefaultProfiles()
		{
			// Runs the default-profile pass for every storage type; each instance skips grids that
			// belong to another storage.
			foreach (StorageType storageType in Enum.GetValues(typeof(StorageType)))
			{
				GetDataGridProfiles(storageType).CreateDefaultProfiles();
			}
		}
	}
}
