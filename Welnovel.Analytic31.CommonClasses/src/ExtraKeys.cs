namespace Welnovel.Analytic31.CommonClasses
{
	/// <summary>
	/// Ключи полей для сопоставления с даминными
	/// в файле
	/// </summary>
	public static class ExtraKeys
	{
		/// <summary>
		/// Специфичные для Mulder-a параметры
		/// </summary>
		public const string AnalyticExtra = "Mulder";

		/// <summary>
		/// Глобальный уникальный идентификатор
		/// </summary>
		public const string Guid = "Guid";

		/// <summary>
		/// Пользовательское поле
		/// </summary>
		public const string UserField = "Input";

		/// <summary>
		/// Пользовательское поле - котнтрольная сумма
		/// </summary>
		public const string UserFieldFix = "Input_fix";

		/// <summary>
		/// Пользовательское поле Input_A3M
		/// </summary>
		public const string UserModelField = "Input_A3M";

		/// <summary>
		/// Пользовательское поле - котнтрольная сумма
		/// </summary>
		public const string UserFieldCustom = "Input_UserFields.xml";

		/// <summary>
		/// Список групп
		/// </summary>
		public const string SelectionGroup = "SelectionGroup";

		/// <summary>
		/// Запись об автоматической регистрации
		/// </summary>
		public const string InRecord = "InRecord";

		/// <summary>
		/// Показывать ли паспорт при открытии
		/// </summary>
		public const string NeedShowPassport = "NeedShowPassport";

		/// <summary>
		/// Имя файла с сохраненной в нем возможной записью об измерении
		/// </summary>
		public const string RecordMsdFileName = "RecordMSDFileName";

		/// <summary>
		/// Флаг очистки базы данных библиотеки масс
		/// </summary>
		public const string IsNeedMsdClear = "IsNeedMsdClear";

		/// <summary>
		/// Специфичные для библиотеки масс настройки
		/// </summary>
		public const string MSDSettings = "MSDSettings";

		/// <summary>
		/// Флаг выполнения операций по обработке исходных данных
		/// </summary>
		public const string IsCalcExecuted = "IsCalcExecuted";

		/// <summary>
		/// Время последнего вычисления
		/// </summary>
		public const string LastCalcDateTime = "LastCalcDateTime";

		/// <summary>
		/// Парсинг данных из идентификатора образца
		/// </summary>
		public const string Suffix = "Suffix";

		/// <summary>
		/// Расширенное имя, распарсенное данное из идентификатора
		/// </summary>
		public const string ExtendedFileName = "ExtendedFileName";

		/// <summary>
		/// Копирайт
		/// </summary>
		public const string CopyRight = "CopyRight";

		/// <summary>
		/// Работа со считывания с файлом
		/// </summary>
		public const string AccesDateTime = "AccesDateTime";

		/// <summary>
		/// Количество распознаваний пиков в библиотеке масс
		/// </summary>
		public const string MSDIdentificationCount = "MSDIdentificationCount";

		/// <summary>
		/// Имя в файл lrn
		/// </summary>
		public const string SavedFileName = "SavedFileName";

		/// <summary>
		/// Путь к спектру
		/// </summary>
		public const string FileName = "FileName";

		/// <summary>
		/// Абсолющное время первого отсчёта в канале, миллисекунды
		/// </summary>
		public const string StartTime = "StartTime";

		/// <summary>
		/// Абсолютное время последнего отсчёта в канале, мили-секунды
		/// </summary>
		public const string EndTime = "EndTime";

		/// <summary>
		/// Назначение пробы
		/// </summary>
		public const string Purpose = "Purpose";

		/// <summary>
		/// Признак того, что спектр копия с клипборда
		/// </summary>
		public const string IsClipboard = "IsClipboard";

		/// <summary>
		/// Дополнительный параметр отображения
		/// </summary>
		public const string IsVisible = "IsVisible";

		/// <summary>
		/// Начальное время. Используется при редактировании спектра
		/// </summary>
		public const string OriginalStartTime = "OriginalStartTime";

		/// <summary>
		/// Частота оригинального спектра
		/// </summary>
		public const string OriginalFrequency = "OriginalFrequency";

		/// <summary>
		/// Точка PDA значения, ключ, оставлен для совместимости
		/// </summary>
		public const string PDAValue = "PDAValue";

		/// <summary>
		/// Точка PDA ширнина, ключ, оставлен для совместимости
		/// </summary>
		public const string PDAWidth = "PDAWidth";

		/// <summary>
		/// Список поддерживающих PDA волн
		/// </summary>
		public const string PDAWaves = "PDAWaves";

		/// <summary>
		/// Точка подавления PDA значения, ключ, оставлен для совместимости
		/// </summary>
		public const string PDASuppresionValue = "PDASuppresionValue";

		/// <summary>
		/// Точка подавления PDA ширнина, ключ, оставлен для совместимости
		/// </summary>
		public const string PDASuppresionWidth = "PDASuppresionWidth";

		/// <summary>
		/// Список отсекаемых подавлением волн
		/// </summary>
		public const string PDASuppresionWaves = "PDASuppresionWaves";

		/// <summary>
		/// Имя идентификации MSD (из SystemFolder.xml)
		/// </summary>
		public const string OldMSDName = "OldMSDName";

		/// <summary>
		/// Флаг синтетичного пика
		/// </summary>
		public const string IsSynteticOld = "IsSyntetic";

		/// <summary>
		/// Список масс для пика
		/// </summary>
		public const string PeakMasses = "PeakMasses";

		/// <summary>
		/// Описание пика
		/// </summary>
		public const string PeakCaption = "PeakCaption";

		/// <summary>
		/// Флаг виртуальный пика
		/// </summary>
		public const string FakePeak = "FakePeak";

		/// <summary>
		/// Each constant's string is what gets written to and matched in stored data, and it may
		/// differ from the constant's name, as with IsSynteticOld. Changing a value stops data
		/// saved under the old string from being found.
		/// </summary>
		public const string UserSupportPeaks = "UserSupportPeaks";

		/// <summary>
		/// The entries must be constants from this class, so the strings stay in step with the keys
		/// written elsewhere. This field is neither const nor readonly, so any code can replace or
		/// edit the array, and every reader sees the change.
		/// </summary>
		public static string[] ChromatogramsExtraKeys = new[]
		{
			SelectionGroup,
			InRecord,
			IsNeedMsdClear,
			MSDSettings,
			IsCalcExecuted,
			Suffix,
			ExtendedFileName,
			MSDIdentificationCount,
			FileName
		};

		/// <summary>
		/// All five keys here also appear in ChromatogramsExtraKeys, in a different order. Keep
		/// this list a subset of that one when adding or removing keys.
		/// </summary>
		public static string[] ChromatogramPrivateKeys = new[]
		{
			Suffix,
			ExtendedFileName,
			IsCalcExecuted,
			InRecord,
			FileName
		};
	}
}
