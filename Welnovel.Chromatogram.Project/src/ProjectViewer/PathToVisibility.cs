/*
 * Multi-binding converter that shows an element when its two string values are equal, or when they
 * differ if any ConverterParameter is given. Non-string values compare as null, so two non-strings
 * count as equal. Unset inputs, or a count other than two, leave the target unchanged.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Welnovel.Chromatogram.Project.ProjectViewer
{
  public class PathToVisibility : IMultiValueConverter
  {
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
      if (values == null)
        return Binding.DoNothing;

      if (values.Any(a => a == DependencyProperty.UnsetValue))
        return Binding.DoNothing;

      if (values.Count() != 2)
        return Binding.DoNothing;

      var active = values[0] as string;
      var assigned = values[1] as string;

      var result = parameter == null ? active == assigned : active != assigned;
      return result ? Visibility.Visible : Visibility.Collapsed;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
      throw new NotImplementedException();
    }
  }
}
