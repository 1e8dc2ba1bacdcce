/*
 * Binds a DaysOfWeek flag value to per-day toggles. DaysControl holds the combined value in Day,
 * and DayConverter maps it to and from one element's checked state, where the element's
 * DataContext carries the day bit it stands for.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Animation;

namespace Welnovel.Panel.TaskManager.UI.UserControls
{
	public partial class DaysControl
	{
		public static readonly DependencyProperty DayProperty =
			DependencyProperty.Register("Day", typeof(DaysOfWeek), typeof(DaysControl),
											new PropertyMetadata(default(DaysOfWeek)));

		public DaysControl()
		{
			InitializeComponent();
		}

		public DaysOfWeek Day
		{
			get { return (DaysOfWeek)GetValue(DayProperty); }
			set { SetValue(DayProperty, value); }
		}
	}

	internal class DayConverter :
		IValueConverter
	{
		public object Convert
			(
			object value,
			System.Type targetType,
			object parameter,
			System.Globalization.CultureInfo culture
			)
		{
			var day = value is DaysOfWeek ? (DaysOfWeek)value : DaysOfWeek.Monday;

			var fe = parameter as FrameworkElement;
			if (fe == null) return false;

			// The result is true only when every bit of the DataContext mask is also set in the
			// bound day; a value or context that is not a DaysOfWeek counts as Monday.
			var mask = fe.DataContext as DaysOfWeek? ?? DaysOfWeek.Monday;
			return (day & mask) == mask;
		}

		public object ConvertBack
			(
			object value,
			System.Type targetType,
			object parameter,
			System.Globalization.CultureInfo culture
			)
		{
			var isChecked = value is bool ? (bool)value : false;

			var fe = parameter as FrameworkElement;
			if (fe == null) return false;

			var tag = fe.Tag as DaysOfWeek? ?? DaysOfWeek.Monday;
			var dataContext = fe.DataContext as DaysOfWeek? ?? DaysOfWeek.Monday;

			// Checking ORs Tag into the DataContext bit, while unchecking XORs them: if Tag holds
			// bits A and B and DataContext is B, unchecking gives A and checking gives A|B.
			var dayMask = isChecked ? (tag | dataContext) : (tag ^ dataContext);
			return dayMask;
		}
	}
}
