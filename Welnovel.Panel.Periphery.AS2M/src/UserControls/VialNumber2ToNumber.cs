/*
 * Multi-value converter that takes a method Id and a vial number. It shows the vial only when the
 * matching method uses double injection in a 3D configuration, and 0 otherwise.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using Welnovel.Panel.Periphery.ASCommon;

namespace Welnovel.Panel.Periphery.AS2M.UserControls
{
  public class VialNumber2ToNumber : IMultiValueConverter
  {
    #region Основное

    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
      try
      {
        if(values == null)
          return Binding.DoNothing;

        if(values.Length < 1)
          return Binding.DoNothing;

        var methodIds = values[0] as string;
        // A missing second value or a non-int one throws here, and the catch returns
        // Binding.DoNothing.
        var vial = (int)values[1];
        
        var selectedMethod = AS2MCommands.Sequence.Model.Methods.FirstOrDefault(a => a.Id == methodIds);
        if(selectedMethod == null)
          return Binding.DoNothing;

        return (selectedMethod.Parameters.DoubleInjection.Value && ASStatic.Config.Is3D) ? vial : 0;
      }
      catch(Exception)
      {
        return Binding.DoNothing;
      }
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
      // Only the second binding receives the edited value; the method Id source is left unchanged.
      return new[]{Binding.DoNothing, value};
    }

    #endregion
  }

}
