/*
 * Formats any bound value followed by ", %", for example 40 becomes "40, %"; only the forward
 * conversion is defined here.
 */
using System;
using System.Globalization;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.SimplePM3.UI.ExternalEdits.LC
{
	class PercentsConverter : ConverterBase<PercentsConverter>
	{
		public override object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
		{
			return string.Format("{0}, %", value);
		}
	}
}
