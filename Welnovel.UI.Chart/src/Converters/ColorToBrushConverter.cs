/*
 * Binding converter from Color to Brush that also works as a markup extension, handing out one
 * lazily created shared instance.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;

namespace Welnovel.UI.Chart.Converters {
  
  [ValueConversion(typeof (Color), typeof (Brush))]
  public class ColorToBrushConverter : MarkupExtension, IValueConverter {
    
    private static readonly Lazy<ColorToBrushConverter> Instance = new Lazy<ColorToBrushConverter>();

    /// <summary>
    /// A Brush passes through unchanged, a Color is wrapped in a new SolidColorBrush, and any other
    /// value, null included, yields null.
    /// </summary>
    object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture) {
      var brush = value as Brush;
      if (!(value is Brush)) {
        if (!(value is Color)) {
          return null;
        }
        brush = new SolidColorBrush((Color)value);
      }
      return brush;
    }

    /// <summary>
    /// Only a SolidColorBrush can be turned back; anything else returns UnsetValue, so the binding
    /// leaves the source as it is.
    /// </summary>
    object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
      var solidColorBrush = value as SolidColorBrush;
      if (solidColorBrush == null) {
        return DependencyProperty.UnsetValue;
      }
      return solidColorBrush.Color;
    }

    public override object ProvideValue(IServiceProvider serviceProvider) {
      return Instance.Value;
    }

  }

}
