/*
 * Multi-value converter that prefers values[1] when it is a string, else returns values[0] as a
 * string, which may be null.
 */
using System;
using System.Globalization;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.Scheduler.UI.UserControls;

internal class TaskStatusConverter : MultiConverterBase<TaskStatusConverter>
{
	public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
	{
		string text = values[0] as string;
		return (values[1] as string) ?? text;
	}
}
