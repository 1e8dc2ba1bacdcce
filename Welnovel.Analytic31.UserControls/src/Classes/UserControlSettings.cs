/*
 * Builds the application's command-line switches from two sources: flags given on this command
 * line and flags kept in settings storage. Init must be called with the parser and storage. It
 * fills the current flags from the parser and lets savesettings or clearsettings rewrite the
 * stored copy. It then sets each boolean in Settings to current OR stored.
 */
using System;
using System.Globalization;
using System.Reflection;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.A4MSD.SearchResult;
using System.Linq;

namespace Welnovel.Analytic31.UserControls.Classes
{
	/// <summary>
	/// Класс для управления параметрами сохранения и загрузки конфигурации приложения
	/// </summary>
	public static class UserControlSettings
	{
		/// <summary>
		/// Название ключа для сохранения настроек UserControl
		/// </summary>
		public const string SettingsKey = "UserControlSettings";

		/// <summary>
		/// Сохранить настройки.
		/// </summary>
		public const string cSaveSettings = "savesettings";
		/// <summary>
		/// Очистить настройки.
		/// </summary>
		public const string cClearSettings = "clearsettings";
		private static CommandLineParser _commandLineParser;

		/// <summary>
		/// Сохраненные настройки.
		/// </summary>
		private static readonly CommandLineSettings _storedSettings = new CommandLineSettings();
		/// <summary>
		/// Текущие настройки.
		/// </summary>
		private static readonly CommandLineSettings _currentSettings = new CommandLineSettings();
		/// <summary>
		/// Настройки.
		/// </summary>
		public static readonly CommandLineSettings Settings = new CommandLineSettings();

		/// <summary>
		/// Инициализировать.
		/// </summary>
		/// <param name="commandLineParser">разбиратель параметров командной строки.</param>
		/// <param name="storage">хранилище.</param>
		public static void Init(CommandLineParser commandLineParser, UniversalStorage storage)
		{
			// A null parser is replaced by one built from null, so later lookups still have a
			// parser.
			_commandLineParser = commandLineParser ?? new CommandLineParser(null);
			// The stored copy is registered with the storage under SettingsKey.
			storage.RegisterObject(_storedSettings, SettingsKey);
			var parser = _commandLineParser;
			SetupClass(_currentSettings, parser);
			if (!string.IsNullOrEmpty(parser[cSaveSettings]))
				Utils.Copy(_currentSettings, _storedSettings);
			// Clearing runs after saving, so when both switches are given the stored flags end up
			// all false.
			if (!string.IsNullOrEmpty(parser[cClearSettings]))
				Utils.Copy(new CommandLineSettings(), _storedSettings);
			// Settings is computed only here; later changes to either source do not reach it.
			Or(Settings, _currentSettings, _storedSettings);
		}

		private static void SetupClass(CommandLineSettings settings, CommandLineParser parser)
		{
			foreach (var property in settings.GetType().GetProperties())
			{
				var name = property.Name.ToLower(CultureInfo.InvariantCulture);
				// Each property is matched by its lower-cased name; for example, PeakCaptionOff
				// reads the switch peakcaptionoff, and any non-empty value makes it true.
				property.SetValue(settings, !string.IsNullOrEmpty(parser[name]), null);
			}
		}

		private static void Or(object dest, object value1, object value2)
		{
			PropertyInfo[] destProperties = dest.GetType().GetProperties();
			PropertyInfo[] value1Properties = value1.GetType().GetProperties();
			PropertyInfo[] value2Properties = value2.GetType().GetProperties();
			foreach (PropertyInfo destProperty in destProperties)
			{
				if (!AllowedProperty(destProperty))
					continue;
				var destValue1 = value1Properties.FirstOrDefault(a => a.Name == destProperty.Name);
				var destValue2 = value2Properties.FirstOrDefault(a => a.Name == destProperty.Name);
				// Properties that are not bool, or are missing from either source, are left
				// untouched.
				if (!AllowedProperty(destValue1) || !AllowedProperty(destValue2))
					continue;
				destProperty.SetValue(dest, (bool)destValue1.GetValue(value1, null) || (bool)destValue2.GetValue(value2, null), null);
			}
		}

		private static bool AllowedProperty(PropertyInfo propertyInfo)
		{
			if (propertyInfo == null)
				return false;
			return propertyInfo.PropertyType == typeof(bool);
		}
	}
}
