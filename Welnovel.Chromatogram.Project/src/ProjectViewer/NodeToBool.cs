/*
 * Multi-binding converter that gives true when the second string starts with the first, e.g. C:\P
 * and C:\P\A give true. It leaves the target unchanged when the values are unset, are not exactly
 * two, or either one is not a non-empty string.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Welnovel.Chromatogram.Project.ProjectViewer
{
  public class NodeToBool : IMultiValueConverter
  {
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
      if (values == null)
        return Binding.DoNothing;

      if (values.Any(a => a == DependencyProperty.UnsetValue))
        return Binding.DoNothing;

      if (values.Count() != 2)
        return Binding.DoNothing;

      var path1 = values[0] as string;
      var path2 = values[1] as string;

      if (string.IsNullOrEmpty(path1) || string.IsNullOrEmpty(path2))
        return Binding.DoNothing;

      return path2.StartsWith(path1);
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
      throw new NotImplementedException();
    }
  }
}
