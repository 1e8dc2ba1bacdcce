/*
 * Maps a PeakPoints value to the time of its top point for a binding, and gives NaN for anything
 * else.
 */
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.UserControls.Controls.DownControls.ResultsControls
{
  public class PeakPointsConverter : Welnovel.Controls.Common.ValueConverter
  {
    private static PeakPointsConverter _instance;

    /// <summary>
    /// Created lazily on first read and then shared.
    /// </summary>
    public static PeakPointsConverter Instance
    {
      get
      {
        PeakPointsConverter pointsConverter = PeakPointsConverter._instance;
        if (pointsConverter == null)
          pointsConverter = PeakPointsConverter._instance = new PeakPointsConverter();
        return pointsConverter;
      }
    }

    public override object Convert(
      object value,
      System.Type targetType,
      object parameter,
      System.Globalization.CultureInfo culture)
    {
      PeakPoints peakPoints = value as PeakPoints;
      // NaN keeps the target numeric when value is null or some other type.
      return peakPoints == null ? (object) double.NaN : (object) peakPoints.Top.Time;
    }
  }
}
