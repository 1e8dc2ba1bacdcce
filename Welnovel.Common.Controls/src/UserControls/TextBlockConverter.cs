/*
 * One-way converter for display text: enum values become the string returned by ConvertToString,
 * and every other value, null included, passes through unchanged; converting back throws.
 */
using System;
using System.Windows.Data;

namespace Welnovel.Controls.Common.UserControls
{
    public class TextBlockConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if(value is Enum)
			{
				return ((Enum)value).ConvertToString();
			}
			return value;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
