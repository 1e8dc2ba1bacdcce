/*
 * Converts two bound values into a tab index, selecting tab 0 only when the first value is true
 * and the second is greater than 1; every other case returns Binding.DoNothing so the target keeps
 * its current value.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Welnovel.Controls.Common;
using System.Windows.Data;

namespace Welnovel.Analytic31.UserControls.Controls.GraduationControls
{
	[SuppressMessage("ReSharper", "InconsistentNaming")]
	public class SelectedTabConverter : MultiValueConverter
	{
		/// <summary>
		/// Created on first read and shared afterwards.
		/// </summary>
		private static SelectedTabConverter _instance;

		public static SelectedTabConverter Instance
		{
			get { return _instance ?? (_instance = new SelectedTabConverter()); }
		}

		public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			if (!MakeStandartCheck(values))
			{
				return Binding.DoNothing;
			}

			// values[0] must be a bool and values[1] an int. For example, (true, 3) gives 0, while
			// (true, 1) and (false, 5) leave the tab unchanged.
			if (!((bool) values[0]))
			{
				return Binding.DoNothing;
			}

			if (((int) values[1]) > 1)
			{
				return 0;
			}

			return Binding.DoNothing;
		}

		public override object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			// Never writes back to either source.
			return new object[] {Binding.DoNothing, Binding.DoNothing};
		}
	}
}
