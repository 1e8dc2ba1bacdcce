/*
 * Binding converter that halves a double and doubles it back. Used as a markup extension, it
 * returns a HalfConverter that it creates on the first call and caches in its own field.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;
using System.Globalization;

namespace Welnovel.Converter.Common.CommonControls
{
	internal class HalfConverter : MarkupExtension, IValueConverter
	{
		object _instance;

		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			return _instance ?? (_instance = new HalfConverter());
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// The unboxing cast requires a boxed double; any other value type throws.
			return (double)value / 2;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return (double)value * 2;
		}
	}
}
