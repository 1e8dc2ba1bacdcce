/*
 * Converts a lower limit, an upper limit and a concentration into a brush, or into a text built
 * from one of two format strings. Red or one string goes with a concentration outside the limits;
 * black or the other string goes with one inside them.
 */
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.UserControls.Properties;

namespace Welnovel.Analytic31.UserControls.Controls.DownControls.ResultsControls
{
  public class LimitsTo : Welnovel.Controls.Common.MultiValueConverter
  {
    private System.Windows.Media.SolidColorBrush RedBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Red);
    private System.Windows.Media.SolidColorBrush NormalBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black);

    public override object Convert(
      object[] values,
      System.Type targetType,
      object parameter,
      System.Globalization.CultureInfo culture)
    {
      // The values must be boxed doubles in the order lower limit, upper limit, concentration.
      // Anything else fails the casts below.
      if (!this.MakeStandartCheck(values, 3))
        return null;
      double lowerLimit = (double) values[0];
      double upperLimit = (double) values[1];
      double concentration = (double) values[2];
      if (double.IsNaN(concentration))
        return null;
      // A NaN limit becomes the matching infinity, so it leaves that side open. For example,
      // lowerLimit NaN and upperLimit 5 give the range -∞..5.
      double lower = double.IsNaN(lowerLimit) ? double.NegativeInfinity : lowerLimit;
      double upper = double.IsNaN(upperLimit) ? double.PositiveInfinity : upperLimit;
      // Only a Brush target gets a brush; any other target type gets the formatted text with both
      // limits.
      return targetType == typeof (System.Windows.Media.Brush) ? (!concentration.InRange<double>(lower, upper) ? (object) this.RedBrush : (object) this.NormalBrush) : (!concentration.InRange<double>(lower, upper) ? (object) string.Format(Resources.LimitsTo_Convert_Концентрация_вне_нормы___0_____1__, lower, upper) : (object) string.Format(Resources.LimitsTo_Convert_Концентрация_в_норме___0_____1__, lower, upper));
    }
  }
}
