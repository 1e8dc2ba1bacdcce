/*
 * Two one-way WPF binding converters that build a string from a composite format string passed as
 * the converter parameter. The first formats a single bound value; the second formats all values
 * of a multi-binding. Each is also a markup extension that returns one shared, lazily created
 * instance, so XAML can use it inline without declaring a resource.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;

namespace Welnovel.UI.Chart.Converters
{
	[ValueConversion(typeof(object), typeof(string))]
	public class ObjectToFormatStringConverter
		: MarkupExtension, IValueConverter
	{
		#region IValueConverter

		object IValueConverter.Convert (object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// The parameter is required and holds the format, e.g. "{0:F2} min" with 3.14159 gives
			// "3.14 min".
			return string.Format(parameter.ToString (), value);
		}

		object IValueConverter.ConvertBack (object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException ();
		}
		#endregion

		#region MarkupExtension
		/// <summary>
		/// One instance shared by every XAML use of this extension, created on the first
		/// ProvideValue call.
		/// </summary>
		private static readonly Lazy<ObjectToFormatStringConverter> Instance =
			new Lazy<ObjectToFormatStringConverter>();
		
		public override object ProvideValue (IServiceProvider serviceProvider)
		{
			return Instance.Value;
		}
		#endregion

	}

	[ValueConversion(typeof(object[]), typeof(string))]
	public class ObjectsToFormatStringConverter
		: MarkupExtension, IMultiValueConverter
	{
		#region IMultiValueConverter

		object IMultiValueConverter.Convert (object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// The array binds to string.Format's params argument, so each binding fills its own
			// placeholder: values {5, 7} with "{0} of {1}" give "5 of 7".
			return string.Format(parameter.ToString (), values);
		}

		object[] IMultiValueConverter.ConvertBack (object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException ();
		}
		#endregion

		#region MarkupExtension
		private static readonly Lazy<ObjectsToFormatStringConverter> Instance =
			new Lazy<ObjectsToFormatStringConverter>();

		public override object ProvideValue (IServiceProvider serviceProvider)
		{
			return Instance.Value;
		}
		#endregion

	}

}
