/*
 * Turns a method Id into display values for bindings by looking the Id up in the sequence model's
 * method list. The single-value Convert chooses its result by the requested target type, and the
 * multi-value Convert passes its first value on to it. Both ConvertBack methods throw, so bindings
 * through this converter are one-way.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using Welnovel.Panel.Periphery.AS2M.Properties;
using Welnovel.Panel.Periphery.ASCommon;

namespace Welnovel.Panel.Periphery.AS2M.UserControls
{
  public class MethodIdTo : IValueConverter, IMultiValueConverter
  {
    #region Основное

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      try
      {
        var id = value as String;
        var selectedMethod = AS2MCommands.Sequence.Model.Methods.FirstOrDefault(a => a.Id == id);

        // A string target gets the method's name, or the create-new resource text when no method
        // has this Id.
        if(targetType == typeof(String))
          return (selectedMethod == null) ? Resources.MethodIdTo_CreateNew : selectedMethod.Name;

        // Outside a 3D configuration the result is always false. In 3D, an unknown Id yields
        // Binding.DoNothing, so the bound value stays as it is.
        if (targetType == typeof(bool))
          return ASStatic.Config.Is3D ? ((selectedMethod == null) ? Binding.DoNothing as Object : selectedMethod.Parameters.DoubleInjection.Value) : false;
          
        // Any other target type gets a brush, which is the error brush only for a found method
        // with HaveError set.
        return (selectedMethod == null) ? ASStatic.NormalForeground : (selectedMethod.HaveError ? ASStatic.ErrorForeground : ASStatic.NormalForeground);
      }
      catch(Exception)
      {
        // Any exception during lookup or conversion yields the error resource text, whatever the
        // target type.
        return String.Format(Resources.MethodIdTo_Convert_Error);
      }
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotSupportedException();
    }

    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
      if(values == null)
        return Binding.DoNothing;

      if(values.Length < 1)
        return Binding.DoNothing;

      return Convert(values[0], targetType, parameter, culture);
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
      throw new NotSupportedException();
    }

    #endregion
  }
}
