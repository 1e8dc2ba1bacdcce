/*
 * WPF converter that shows an element only when the bound count is above one.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace Welnovel.Panel.Periphery.TDS.UserControls
{
	public class CountToVisibility : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			try
			{
				// For example, 1 gives Collapsed and 2 gives Visible. A value that is not a boxed
				// int throws, and the binding then leaves its target unchanged.
				return (int) value > 1 ? Visibility.Visible : Visibility.Collapsed;
			}
			catch (Exception)
			{
				return Binding.DoNothing;
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return value;
		}
	}
}
