/*
 * Multi-value converter that gives false when no values are bound, or when the first two values
 * are both boxed true.
 */
using System;
using System.Globalization;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.Scheduler.UI.UserControls;

internal class EditingEnabledConverter : MultiConverterBase<EditingEnabledConverter>
{
	public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
	{
		if (values.Length == 0)
		{
			return false;
		}
		bool flag = true.Equals(values[0]);
		bool flag2 = true.Equals(values[1]);
		// Example: (true, true) gives false, while (true, false) or (null, true) gives true.
		return !flag2 || !flag;
	}
}
