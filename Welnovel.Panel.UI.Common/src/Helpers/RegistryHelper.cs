/*
 * Reads typed values from the local machine registry hive, converting present values with
 * Convert.ChangeType. It returns the type's default when the key or the value is absent. IsTablet
 * and BrowserPath read once and cache the result in static fields. Register stores the entry
 * assembly's location under the fixed root key and ignores any failure.
 */
using System.IO;
using System.Reflection;
using Microsoft.Win32;

namespace Welnovel.Panel.UI.Common.Helpers
{
	public static class RegistryHelper
	{
		private const string Root = @"Software\Welnovel\CrystallPanels2";
		private static bool? _isTablet;
		private static string _browserPath;

		private static T GetValue<T>(MethodBase methodBase, string path = Root)
		{
			// The value name is the calling member's name minus its first four characters: for the
			// IsTablet getter, get_IsTablet becomes IsTablet.
			return GetValue<T>(path, methodBase.Name.Substring(4));
		}

		public static T GetValue<T>(string path, string valuePath)
		{
			using (var computerKey = Registry.LocalMachine)
			using (var panelKey = computerKey.OpenSubKey(path))
			{
				if (panelKey == null) 
					return default(T);

				var value = panelKey.GetValue(valuePath);

				return value == null 
					? default(T) 
					: (T)System.Convert.ChangeType(value, typeof(T));
			}
		}

		public static T GetValue<T>(RegistryView regView, string path, string valuePath)
		{
			using (var computerKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, regView))
			using (var panelKey = computerKey.OpenSubKey(path))
			{
				if (panelKey == null)
					return default(T);

				var value = panelKey.GetValue(valuePath);

				return value == null
					? default(T)
					: (T)System.Convert.ChangeType(value, typeof(T));
			}
		}

		/// <summary>
		/// Any nonzero stored number means true. A missing key or value reads as 0, so it gives
		/// false, and that false is cached too.
		/// </summary>
		public static bool IsTablet => _isTablet ?? (_isTablet = GetValue<int>(MethodBase.GetCurrentMethod()) != 0).GetValueOrDefault();

		public static string BrowserPath => _browserPath ?? (_browserPath = GetValue<string>(@"Software\Welnovel\Browser", "AppProgram"));

		/// <summary>
		/// Записывает в реестр путь к исполняемому файлу
		/// </summary>
		public static void Register()
		{
			try
			{
				var path = Assembly.GetEntryAssembly().Location;
				if (path == null || !File.Exists(path))
					return;

				using (var computerKey = Registry.LocalMachine)
				using (var panelKey = computerKey.CreateSubKey(Root))
				{
					if (panelKey == null)
						return;

					panelKey.SetValue("Path", path);
				}
			}
			catch
			{
				//ингноруем ошибку записи
			}
		}
	}
}
