/*
 * Colors vial numbers against the configured vial count: black when they are within it and red
 * when any is beyond it. Accepts either a single int or a sequence of ints; the multi-value form
 * only looks at its first value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media;
using Welnovel.Panel.Periphery.ASCommon;

namespace Welnovel.Panel.Periphery.AS2M.UserControls
{
  public class VialNumberToColor : IValueConverter, IMultiValueConverter
  {
    #region Основное

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      try
      {
        var numbers = value as IEnumerable<int>;

        // A non-sequence value is cast to int; with CountVials 10, 10 is black and 11 is red. A
        // null or non-int value throws and ends in Binding.DoNothing.
        if(numbers == null)
          return ((int)value <= ASStatic.Config.CountVials) ? _black : _red;

        // One out-of-range number turns the whole list red, e.g. {3, 12} with CountVials 10; an
        // empty list stays black.
        return numbers.Any(a => a > ASStatic.Config.CountVials) ? _red : _black;
      }
      catch(Exception)
      {
        return Binding.DoNothing;
      }
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotSupportedException();
    }

    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
      if(values == null) return Binding.DoNothing;
      if(values.Length < 1) return Binding.DoNothing;
      return Convert(values[0], targetType, parameter, culture);
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
      throw new NotSupportedException();
    }

    #endregion

    /// <summary>
    /// The brushes are created once per converter instance and reused for every conversion.
    /// </summary>
    readonly Brush _red = new SolidColorBrush(Colors.Red);
    readonly Brush _black = new SolidColorBrush(Colors.Black);
  }
}
