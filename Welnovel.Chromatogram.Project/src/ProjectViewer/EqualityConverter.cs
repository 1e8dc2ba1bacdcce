using System;
using System.Globalization;
using System.Windows.Data;

namespace Welnovel.Chromatogram.Project.ProjectViewer
{
  public class EqualityConverter : IMultiValueConverter
  {
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
      // Compares by value, so equal boxed value types and equal strings match
      // even as distinct instances.
      return Equals(values[0], values[1]);
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
      throw new NotImplementedException();
    }
  }
}
