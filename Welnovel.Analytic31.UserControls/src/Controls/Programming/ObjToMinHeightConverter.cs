/*
 * Maps a bound value to a minimum height: 0 when the value is null and 100 for any other value,
 * through a single shared instance created on first access.
 */
using System;
using System.Globalization;
using Welnovel.Controls.Common;

namespace Welnovel.Analytic31.UserControls.Controls.Programming
{
	public class ObjToMinHeightConverter: ValueConverter
	{
        private static ObjToMinHeightConverter _instance;
        public static ObjToMinHeightConverter Instance { get { return _instance ?? (_instance = new ObjToMinHeightConverter()); } }

		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
            return value == null ? 0d : 100d;
		}
	}
}
