/*
 * Maps a DateTime to one of four brushes by its age in days: under 7 fresh, under 30 active, under
 * 90 inactive, otherwise forgotten.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Welnovel.Chromatogram.Project.ProjectViewer
{
  public class TimeToBrush : IValueConverter
  {
    /// <summary>
    /// The brushes are looked up once, when the converter is created; a missing resource leaves the
    /// field null.
    /// </summary>
    private Brush FreshProjectBrush = Application.Current.TryFindResource("FreshProjectIcon") as Brush;
    private Brush ActiveProjectBrush = Application.Current.TryFindResource("ActiveProjectIcon") as Brush;
    private Brush InactiveProjectBrush = Application.Current.TryFindResource("InActiveProjectIcon") as Brush;
    private Brush ForgotenProjectBrush = Application.Current.TryFindResource("ForgotenProjectIcon") as Brush;

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      try
      {
        var time = (DateTime) value;
        // Age is measured from UtcNow: a value 10 days back gives days = 10 and the active brush,
        // and a future time gives negative days and the fresh brush.
        double days = (DateTime.UtcNow - time).TotalDays;
        if (days < 7)
          return FreshProjectBrush;
        if (days < 30)
          return ActiveProjectBrush;
        if (days < 90)
          return InactiveProjectBrush;
        return ForgotenProjectBrush;
      }
      catch (Exception)
      {
        return Binding.DoNothing;
      }
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotImplementedException();
    }
  }
}
