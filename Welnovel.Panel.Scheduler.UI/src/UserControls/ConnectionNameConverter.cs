/*
 * Multi-value converter that returns the first value when it is a string, otherwise the second
 * value unchanged.
 */
using System;
using System.Globalization;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.Scheduler.UI.UserControls;

internal class ConnectionNameConverter : MultiConverterBase<ConnectionNameConverter>
{
	public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
	{
		// A null or non-string values[0] falls back to values[1].
		return (values[0] as string) ?? values[1];
	}
}
