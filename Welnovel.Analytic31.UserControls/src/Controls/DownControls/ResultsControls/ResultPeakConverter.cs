/*
 * Looks up the ResultPeak whose Peak is the bound Peak, and hands back the Peak from a ResultPeak.
 * Both directions only work while Collection is set; ResultTable leaves it null in group mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.UserControls.Controls.DownControls.ResultsControls
{
  public class ResultPeakConverter : Welnovel.Controls.Common.ValueConverter
  {
    public IEnumerable<ResultPeak> Collection { get; set; }

    public override object Convert(
      object value,
      System.Type targetType,
      object parameter,
      System.Globalization.CultureInfo culture)
    {
      // Binding.DoNothing leaves the target unchanged, unlike null, which would clear it.
      if (this.Collection == null)
        return System.Windows.Data.Binding.DoNothing;
      if (!(value is Peak peak))
        return null;
      // Matches by reference, not by equality. When no result wraps this exact Peak, the target is
      // left unchanged.
      return (object) this.Collection.FirstOrDefault<ResultPeak>((Func<ResultPeak, bool>) (a => object.ReferenceEquals((object) a.Peak, (object) peak))) ?? System.Windows.Data.Binding.DoNothing;
    }

    public override object ConvertBack(
      object value,
      System.Type targetType,
      object parameter,
      System.Globalization.CultureInfo culture)
    {
      if (this.Collection == null)
        return System.Windows.Data.Binding.DoNothing;
      // A value that is not a ResultPeak converts back to null.
      return !(value is ResultPeak resultPeak) ? (object) null : (object) resultPeak.Peak;
    }
  }
}
