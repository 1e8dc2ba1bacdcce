/*
 * Maps a bound value to a Visibility. Only a boxed true shows the element.
 */
using System;
using System.Globalization;
using System.Windows;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Periphery.TDS2.UI.Controls
{
	internal class BoolToVisibilityConverter : ConverterBase<BoolToVisibilityConverter>
	{
		#region IValueConverter

		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Null, false or any value that is not a bool collapses the element.
			return true.Equals(value) ? Visibility.Visible : Visibility.Collapsed;
		}

		#endregion
	}
}
