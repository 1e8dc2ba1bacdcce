/*
 * Converts between a FunctionMod and a checked state for a binding, using the converter parameter
 * as the mode that one control stands for. It is available as a lazily created shared instance.
 */
namespace Welnovel.Analytic31.UserControls.Controls.FunctionControls
{
  public class FunctionModToBool : System.Windows.Data.IValueConverter
  {
    private static FunctionModToBool _instance;

    public static FunctionModToBool Instance
    {
      get
      {
        FunctionModToBool funcs = FunctionModToBool._instance;
        if (funcs == null)
          funcs = FunctionModToBool._instance = new FunctionModToBool();
        return funcs;
      }
    }

    public object Convert(
      object value,
      System.Type targetType,
      object parameter,
      System.Globalization.CultureInfo culture)
    {
      // Gives true when value equals parameter, or when both are null.
      return value == null ? (object) (parameter == null) : (object) value.Equals(parameter);
    }

    public object ConvertBack(
      object value,
      System.Type targetType,
      object parameter,
      System.Globalization.CultureInfo culture)
    {
      // The parameter must be a FunctionMod. Checked gives that mode; unchecked gives the
      // FunctionMod with value 0.
      FunctionMod functionMod = (FunctionMod) parameter;
      return (object) (FunctionMod) ((bool) value ? (int) functionMod : 0);
    }
  }
}
