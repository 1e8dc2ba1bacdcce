using System;
using System.Globalization;
using System.Windows.Data;

namespace Welnovel.Chromatogram.Project.ProjectViewer
{
  public class EqualityConverter : IMultiValueConverter
  {
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
      // Compares references as objects, so boxed value types are never equal and strings match
      // only as the same instance.
      return values[0] == values[1];
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
      throw new NotImplementedException();
    }
  }
}
