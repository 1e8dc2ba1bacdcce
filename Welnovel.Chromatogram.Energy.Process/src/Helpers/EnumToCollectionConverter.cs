using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Markup;

namespace Welnovel.Chromatogram.Energy.Process.Helpers
{
  /// <summary>
  /// Конвертер значений перечисления в коллекцию значений
  /// </summary>
  [ValueConversion(typeof(System.Enum), typeof(IEnumerable<KeyValuePair<string, string>>))]
  public class EnumToCollectionConverter : MarkupExtension, IValueConverter
  {
    /// <summary>
    /// Получить значения злемента коллекции
    /// </summary>
    /// <param name="value">возвращает пределенный элемент</param>
    /// <param name="targetType"></param>
    /// <param name="parameter"></param>
    /// <param name="culture"></param>
    /// <returns></returns>
    public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
    {
      // The list is built from the value's runtime type, so every member of that enum is returned
      // whichever member is bound. A null value throws NullReferenceException.
      return EnumHelper.GetAllValuesAndDescriptions(value.GetType());
    }

    /// <summary>
    /// Обратный конвертер
    /// </summary>
    /// <param name="value"></param>
    /// <param name="targetType"></param>
    /// <param name="parameter"></param>
    /// <param name="culture"></param>
    /// <returns></returns>
    public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
    {
      // Binding is one way only; nothing is written back to the source.
      return null;
    }

    /// <summary>
    /// Получения конвертера для привязки
    /// </summary>
    /// <param name="serviceProvider"></param>
    /// <returns></returns>
    public override object ProvideValue(System.IServiceProvider serviceProvider)
    {
      // Returns this instance, so the converter can be written inline in XAML as a markup
      // extension without being declared as a resource.
      return this;
    }
  }

  /// <summary>
  /// Расширение для перечислений с описанием
  /// </summary>
  public static class EnumHelper
  {
    /// <summary>
    /// Расширение описание
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public static string Description(this System.Enum value)
    {
      // GetField returns null for a combined flags value or an undefined numeric value, because
      // ToString then yields no single field name. That case throws NullReferenceException.
      var attributes = value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false);
      if (attributes.Any())
      {
        return (attributes.First() as System.ComponentModel.DescriptionAttribute).Description;
      }

      // A member with no DescriptionAttribute gets an empty string, not its name.
      return string.Empty;
    }

    /// <summary>
    /// Получить все значения коллекции для типа
    /// </summary>
    /// <param name="t"></param>
    /// <returns></returns>
    /// <exception cref="System.ArgumentException"></exception>
    public static IEnumerable<KeyValuePair<object, string>> GetAllValuesAndDescriptions(System.Type t)
    {
      // This check must come before Enum.GetValues, which would throw anyway, but with a less
      // clear message.
      if (!t.IsEnum)
      {
        throw new System.ArgumentException($"{nameof(t)} должен быть типа enum");
      }

      // Items follow the order of Enum.GetValues, which sorts by underlying value rather than by
      // declaration order. ToList makes the result a fixed snapshot.
      return Enumerable.Cast<System.Enum>(System.Enum.GetValues(t))
              .Select((e) => new KeyValuePair<object, string>(e, e.Description()))
              .ToList();
    }
  }
}
