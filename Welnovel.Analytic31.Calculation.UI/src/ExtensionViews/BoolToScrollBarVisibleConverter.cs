/*
 * Maps booleans to ScrollBarVisibility: true disables the scroll bar and false shows it. The
 * multi-value form lets a bool in the second binding value override the first; when the second
 * value is not a bool, the first value decides through the single-value Convert.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using Welnovel.Controls.Common;

namespace Welnovel.Analytic31.Calculation.UI.ExtensionViews
{
   public class BoolToScrollBarVisibleConverter : MultiValueConverter, IValueConverter
   {
       private static BoolToScrollBarVisibleConverter _instance;
       public static BoolToScrollBarVisibleConverter Instance
       {
           get
           {
               return _instance ?? (_instance = new BoolToScrollBarVisibleConverter());
           }
       }

       #region Implementation of IValueConverter

       public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
       {
           // The cast requires a bool value; any other value throws.
           return (bool)value ? ScrollBarVisibility.Disabled : ScrollBarVisibility.Visible;
       }

       public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
       {
           return Binding.DoNothing;
       }

       #endregion

       #region Overrides of MultiValueConverter

       /// <summary>
       /// For example, values [true, false] give Visible, while [false, null] gives Visible through
       /// the first value.
       /// </summary>
       public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
       {
           object param1 = (object)values[1];
           if (true.Equals(param1))
               return ScrollBarVisibility.Disabled;

           if (false.Equals(param1))
               return ScrollBarVisibility.Visible;

           return Convert(values[0], targetType, parameter, culture);
       }

       #endregion
   }
}
