/*
 * Negates a bool in both directions of a binding, so a flag can be shown and written back
 * inverted. ProvideValue hands every XAML use the same instance, created on first request.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace Welnovel.Chromatogram.Recognition.Process.UI.Helpers {
	public class BooleanToInverseConverter : MarkupExtension, IValueConverter {
        private static readonly Lazy<BooleanToInverseConverter> Instance = new Lazy<BooleanToInverseConverter>();

		object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			return !(bool)value;
		}

		object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			return !(bool)value;
		}

		public override object ProvideValue(IServiceProvider serviceProvider) {
			return Instance.Value;
		}
	}
}
