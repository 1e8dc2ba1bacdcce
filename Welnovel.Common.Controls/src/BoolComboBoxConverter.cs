using System;
using System.Globalization;
using System.Windows.Data;

namespace Welnovel.Controls.Common
{
  /// <summary>
  /// Shows a bool as the True or False caption; captions default to the resource "Да"/"Нет".
  /// </summary>
  public class BoolComboBoxConverter : IValueConverter
  {
    private static BoolComboBoxConverter _instance;
    /// <summary>
    /// Created on first read, without a lock. True and False are settable, and a change made here
    /// affects every binding that uses Instance.
    /// </summary>
    public static BoolComboBoxConverter Instance { get { return _instance ?? (_instance = new BoolComboBoxConverter()); } }

    public string True { get; set; }

    public string False { get; set; }

    public BoolComboBoxConverter()
    {
      // Captions are read once, at construction, in the current resource culture.
      True = Properties.Resources.BoolComboBox_SetupConverterValues_Да;
      False = Properties.Resources.BoolComboBox_SetupConverterValues_Нет;
    }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      if (value is bool)
      {
        return (bool)value ? True : False;
      }
      // Non-bool values, null included, pass through unchanged.
      return value;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      // One-way only: binding back from a caption throws.
      throw new NotSupportedException();
    }
  }
}
