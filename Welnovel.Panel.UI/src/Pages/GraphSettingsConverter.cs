/*
 * Two-way multi-binding between a Param and a GraphSettings set. The forward direction looks up
 * the setting keyed by the param's device id, device number and param id and returns its IsActive
 * flag. The back direction takes the Param from the parameter element's DataContext and the
 * settings from its Tag. It writes the flag directly there, leaving both bound sources unchanged.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Welnovel.Panel.Common;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.UI.Pages
{
	public class GraphSettingsConverter : MultiConverterBase<GraphSettingsConverter>
	{
		public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			// Missing or wrongly typed inputs read as "not active".
			if (values.Length < 2)
				return false;

			var prm = values[0] as Param;
			var settings = values[1] as GraphSettings;
			if(prm == null || settings == null)
				return false;

			// The key parts are joined as text, so for example device "A", number 1 and param "X"
			// give "A1X". Because the indexer creates missing entries, a param never seen before
			// reads as active.
			var result = settings[prm.Id.DeviceId+prm.Id.DeviceNumber+prm.Id.ParamId];
			return result != null && result.IsActive;
		}

		public override object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			var defaultValue = new object[] {Binding.DoNothing, Binding.DoNothing};

			var fe = parameter as FrameworkElement;
			if (fe == null)
				return defaultValue;

			var prm = fe.DataContext as Param;
			if (prm == null)
				return defaultValue;

			var settings = fe.Tag as GraphSettings;
			if (settings == null)
				return defaultValue;
			// Mutates the shared GraphSettings in place, and the change reaches the profile when
			// the page saves the settings.
			settings[prm.Id.DeviceId + prm.Id.DeviceNumber + prm.Id.ParamId].IsActive = (bool)value;

			return defaultValue;
		}
	}
}
