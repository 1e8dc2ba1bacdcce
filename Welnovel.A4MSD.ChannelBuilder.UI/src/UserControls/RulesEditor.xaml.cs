/*
 * Value converter for bindings that shows an element only when the bound value equals the
 * converter parameter, with one lazily created shared instance available through Instance.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;
using Welnovel.A4MSD.ChannelBuilder.UI.Classes;

namespace Welnovel.A4MSD.ChannelBuilder.UI.UserControls
{
	public class EqualsConverter : IValueConverter
	{
		private static EqualsConverter _instance;

		public static EqualsConverter Instance
		{
			get { return _instance ?? (_instance = new EqualsConverter()); }
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// object.Equals compares types too: a bound int 3 with the parameter string "3" yields
			// Collapsed.
			return Equals(value, parameter) ? Visibility.Visible : Visibility.Collapsed;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
