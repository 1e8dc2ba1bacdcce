using System;
using System.ComponentModel;
using System.Windows.Input;
using Welnovel.Analytic31.UserControls.Controls.DownControls.ChannelsControl;
using Welnovel.Chromatogram.Model;
using Welnovel.UI.Chart;

namespace Welnovel.Analytic31.UserControls.Classes
{
	/// <summary>
	/// Тип контрола.
	/// </summary>
	public enum ControlType
	{
		Button,
		ButtonLeft,
		ButtonUp,
		ButtonContext,
		MenuItem,
		Property,
	}

	/// <summary>
	/// Группа каналов.
	/// </summary>
	public enum ChannelGroup
	{
		Detector,
		Clipboard,
		Diagnostics
	}

	/// <summary>
	/// Установка в приложении.
	/// </summary>
	public enum MainViewType
	{
		/// <summary>
		/// Верхний полноэкранный.
		/// </summary>
		Up,
		/// <summary>
		/// Верхний и нижний.
		/// </summary>
		UpAndDown,
		/// <summary>
		/// Нижний и верхний.
		/// </summary>
		DownAndUp,
		/// <summary>
		/// Левый и правый.
		/// </summary>
		LeftAndRight,
		/// <summary>
		/// Правый и левый.
		/// </summary>
		RightAndLeft,
		/// <summary>
		/// Нижний полноэкранный.
		/// </summary>
		Down,
	}

	/// <summary>
	/// Масштаб отображения.
	/// </summary>
	public enum ViewScale
	{
		Small,
		Medium,
		Large
	}

	/// <summary>
	/// Какие компоненты показывать.
	/// </summary>
	[TypeConverter(typeof(ResourceEnumConverter))]
	public enum ComponentsViewType
	{
		All,
		OnlyComponents,
		Full,
		OnlyComponentsWithPoints
	}

	/// <summary>
	/// Метод определения пиков.
	/// </summary>
	public enum ClarifyPeaksParam
	{
		Time,
		Index
	}

	/// <summary>
	/// Параметр удаления пиков.
	/// </summary>
	public enum RemovePeaksParam
	{
		/// <summary>
		/// Удалить все.
		/// </summary>
		All,
		/// <summary>
		/// Удалить только неопределившиеся.
		/// </summary>
		Undetected,
		/// <summary>
		/// Удалить только автоматически определившиеся.
		/// </summary>
		NotUserCorrected
	}

	/// <summary>
	/// Параметр для команд.
	/// </summary>
	public enum CommonCommandParam
	{
		/// <summary>
		/// Оставить в таблице только указанное время.
		/// </summary>
		Force,
		/// <summary>
		/// Закрыть - использовать только указанное время.
		/// </summary>
		Close
	}

	public delegate void CopyDelegate(object sender);

	/// <summary>
	/// Тип контрола - какие данные показывать.
	/// </summary>
// ReSharper disable InconsistentNaming
	public enum ProcessConverterParams
	{
		Name,
		ReportProcessVisibility,
		ProcessUI
	}
	// ReSharper restore InconsistentNaming

	/// <summary>
	/// Тип контрола сравнения.
	/// </summary>
	public enum SpecialViews
	{
		/// <summary>
		/// Без дополнительных параметров.
		/// </summary>
		None,
		/// <summary>
		/// По Alt.
		/// </summary>
		AltView,
		/// <summary>
		/// По Ctrl.
		/// </summary>
		CtrlView,
	}
}

namespace Welnovel.Analytic31.UserControls.Controls.DownControls.MSDQuality
{
	/// <summary>
	/// Что удалять.
	/// </summary>
	internal enum RemoveType
	{
		All,
		Selected,
		NotSelected
	}
}

namespace Welnovel.Analytic31.UserControls.Controls.DownControls.PassportControls.ExtrasEditor
{
	/// <summary>
	/// Тип пользовательского поля.
	/// </summary>
	public enum UserFieldType
	{
		Digit,
		String,
		DateTime
	}
}

namespace Welnovel.Analytic31.UserControls.Controls.DownControls.PassportControls.SubControls
{
	/// <summary>
	/// Тип контрола данных.
	/// </summary>
	public enum LabeledControlType
	{
		None,
		TextBox,
		Memo,
		EnumComboBox,
		ComboboxWithStoredValues,
		DeltaValueTextBox,
		DoubleTextBox,
		DateTimeTextBlock,
	}
}

namespace Welnovel.Analytic31.UserControls.Controls.FunctionControls
{
	/// <summary>
	/// Тип отображения пика для Graduation.
	/// </summary>
	// ReSharper disable InconsistentNaming
	public enum FunctionType
	{
		Dictionary,
		PiceLine,
		Polynom
	}

	// ReSharper restore InconsistentNaming

	// ReSharper disable InconsistentNaming
	/// <summary>
	/// Модификация вычислений при построении графика.
	/// </summary>
	public enum FunctionMod
	{
		None,
		IsK0Zerro,
		Log,
		AddOn
	}

	// ReSharper restore InconsistentNaming

	/// <summary>
	/// Тип для сглаживания.
	/// </summary>
	public enum FunctionCalc
	{
		SmallSquare,
		Middle
	}

	/// <summary>
	/// Вид функции в градуировке.
	/// </summary>
	public enum IndexFunctions
	{
		/// <summary>
		/// "Кусочно-линейная".
		/// </summary>
		FuncDictionary,
		/// <summary>
		/// "Кусочно-квадратичная / Кубическая сплайн".
		/// </summary>
		FuncPiciewice,
		Kx,
		KmidX,
		KxK0,
		/// <summary>
		/// "Добавок стандарта".
		/// </summary>
		StandartAddition,
		LgX
	}
}

namespace Welnovel.Analytic31.UserControls.Controls.GraduationControls
{
	/// <summary>
	/// Избранный пользовательский параметр.
	/// </summary>
	public enum FavoriteTextType
	{
		/// <summary>
		/// Относительное стандартное отклонение.
		/// </summary>
		RelativeStandardDeviation,	
		/// <summary>
		/// Остаточное стандартное отклонение.
		/// </summary>
		ResidualStandardDeviation,
		/// <summary>
		/// Стандартное отклонение.
		/// </summary>
		StandardDeviation,
		/// <summary>
		/// Коэффициент детерминации.
		/// </summary>
		Determination,
		/// <summary>
		/// Степень свободы.
		/// </summary>
		Freedom,
		/// <summary>
		/// Коэффициент корреляции.
		/// </summary>
		Correlation,
		/// <summary>
		/// Степень аппроксимирующего полинома.
		/// </summary>
		Degree,
		DeltaK1,
	}
}

namespace Welnovel.Analytic31.UserControls.Controls.GraphsControls
{
	/// <summary>
	/// Режим автомасштабирования.
	/// </summary>
	public enum AutoScaleMode
	{
		All,
		Peaks,
		Components
	}

	/// <summary>
	/// Идентификаторы информационных элементов графика.
	/// </summary>
	public static class GraphInfoIds
	{
		public const string GraphInfo = "GraphInfo";
		public const string Cursor = "Cursor";
		public const string Range = "Range";
	}
}

namespace Welnovel.Analytic31.UserControls.Controls.PDA
{
	/// <summary>
	/// Тип прореживания.
	/// </summary>
	internal enum DecimateType
	{
		MarkerX,
		MarkerY
	}

	/// <summary>
	/// Форматируемое значение.
	/// </summary>
	public enum FormatValue
	{
		WaveLength,
		WaveWidth,
		WaveTime,
		SuppressionWaveLength,
		SuppressionWaveTime,
		SuppresionWaveWidth
	}
}

namespace Welnovel.Analytic31.UserControls.Controls.SubControls
{
	/// <summary>
	/// Параметр команды закрытия.
	/// </summary>
// ReSharper disable once InconsistentNaming
	public enum CloseCommandParam
	{
		/// <summary>
		/// Ок.
		/// </summary>
		Ok,
		/// <summary>
		/// Отмена.
		/// </summary>
		Cancel
	}
}

namespace Welnovel.Analytic31.UserControls.SpecialControls
{
	/// <summary>
	/// Тип дополнительных элементов оформления графика.
	/// </summary>
	public enum OverlayType
	{
		None,
		Classic,
		ImageClickReaction
	}

	/// <summary>
	/// Кнопки.
	/// </summary>
	public enum Buttons
	{
		Ok,
		Cancel
	}

	/// <summary>
	/// Делегат нажатия кнопок.
	/// </summary>
	/// <param name="button">кнопка.</param>
	public delegate void ClickDelegate(Buttons button);

	/// <summary>
	/// Вид отображения расширений.
	/// </summary>
	public enum ExtensionViewType
	{
		Simple,
		Group
	}
}

namespace Welnovel.Analytic31.UserControls.SpecialControls.FormulaEditWindowControls
{
	/// <summary>
	/// Тип элемента коллекции.
	/// </summary>
	internal enum CollectionItemType
	{
		Unknown,
		Id,
		NoId,
		Extra,
		Peak,
		Channel,
		Process
	}
}

namespace Welnovel.Analytic31.UserControls.SpecialControls.Menu
{
	/// <summary>
	/// Виды дерева методов.
	/// </summary>
	public enum ViewStyle
	{
		Horizontal,
		Vertical,
		Wrap
	}

	/// <summary>
	/// Тип дополнительной операции над айтемом метода.
	/// </summary>
	public enum SpecialMenuItem
	{
		/// <summary>
		/// Нет.
		/// </summary>
		None,
		/// <summary>
		/// Удалить из списка.
		/// </summary>
		RemoveStandartSample,
		/// <summary>
		/// Применить образец в текущем эксперименте.
		/// </summary>
		ApplyStandartSample,
		/// <summary>
		/// Открыть метод ат комплексе.
		/// </summary>
		OpenMethod,
		ModeToPanel,
		/// <summary>
		/// Спецметод - открывается в основном окне.
		/// </summary>
		MethodToPanel,
		/// <summary>
		/// Обработать по методу.
		/// </summary>
		ProcessByMethod,
		/// <summary>
		/// Добавить метод в избранное.
		/// </summary>
		AddMethodToFavorites,
		/// <summary>
		/// Удалить метод из избранного.
		/// </summary>
		RemoveMethodFromFavorites,
		/// <summary>
		/// Расширения.
		/// </summary>
		Extensions,
		/// <summary>
		/// Список обработок.
		/// </summary>
		Processes,
		Export
	}

	/// <summary>
	/// Кнопки, зависимые от контекста.
	/// </summary>
	public enum SpecialButtonItem
	{
		None,
		Method,
		InfoPanel
	}

	/// <summary>
	/// Делегат нажатия кнопок.
	/// </summary>
	/// <param name="sender">отправитель команды.</param>
	public delegate void MenuItemClick(object sender);
}

namespace Welnovel.Analytic31.UserControls.ThirdPartyClasses
{
	/// <summary>
	/// Обработчик событий перетаскивания в списке.
	/// </summary>
	public delegate void DragDropListEventHandler(object sender, DragDropListEventArgs e);
}
