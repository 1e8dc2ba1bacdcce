using System;
using System.Globalization;
using System.Windows.Data;

namespace Welnovel.Chromatogram.Energy.Process.Helpers
{
  /// <summary>
  /// Конвертер для модуля ввода период времени
  /// </summary>
  public class DateTimePickerConverter : IValueConverter
  {
    /// <summary>
    /// Time of day taken from the last value passed to Convert; ConvertBack keeps it, so editing
    /// only the date does not reset the time.
    /// </summary>
    private TimeSpan _time;
    
    /// <summary>
    /// The second argument makes the culture use the user's overrides from the system settings for
    /// Russian, so parsing may differ between machines.
    /// </summary>
    private readonly IFormatProvider _culture = new CultureInfo("ru-RU", true);

    /// <summary>
    /// Конвертер из string в DateTime?
    /// </summary>
    /// <param name="value"></param>
    /// <param name="targetType"></param>
    /// <param name="parameter"></param>
    /// <param name="culture"></param>
    /// <returns></returns>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      // A null value passes through; throws on a string that does not parse as a ru-RU date,
      // for example "31.12.2020 14:30".
      if (value == null) return null;
      var dt = DateTime.Parse(value.ToString(), _culture);
      // Must run before ConvertBack; until then the field is zero and ConvertBack produces
      // midnight.
      _time = dt.TimeOfDay;
      // The value goes back unchanged; parsing is done only to capture the time of day.
      return value;
    }

    /// <summary>
    /// Конвертер из DateTime? в string
    /// </summary>
    /// <param name="value"></param>
    /// <param name="targetType"></param>
    /// <param name="parameter"></param>
    /// <param name="culture"></param>
    /// <returns></returns>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      // This uses the plain ru-RU culture, not the _culture field, so user overrides are ignored
      // here.
      if (value == null) return null;
      var dt = DateTime.Parse(value.ToString(), CultureInfo.CreateSpecificCulture("ru-RU"));
      // Milliseconds are dropped. For example, the date 05.03.2021 with a stored time of 14:30:15
      // gives 05.03.2021 14:30:15.
      return new DateTime(dt.Year, dt.Month, dt.Day, _time.Hours, _time.Minutes, _time.Seconds);
    }
  }
}
