/*
 * Turns an HSConfig into one line of text describing its syringe, for display through WPF
 * bindings. The holder type from the hardware config and the syringe's volume, needle length and
 * scale length fill a resource format string. Text for up-washing and for an air syringe is added
 * after it when those flags are set, and the result ends with ")". Conversion goes one way only.
 */
using System;
using System.Windows.Data;
using System.Text;
using Welnovel.PeripheryPlugin.Common.UI;
using System.Globalization;

namespace Welnovel.Periphery.ASHS.UI.Converters
{
	public class ConfigToSyringeConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var config = value as HSConfig;
			// When the bound value is null or is not an HSConfig, the result is an empty string
			// rather than null.
			if(config == null)
				return "";

			// When HardConfig is null, the null-conditional gives null, and String.Format renders
			// that as an empty slot.
			var b = new StringBuilder(String.Format(
					PeripheryPlugin.Common.UI.Properties.Resources.ConfigToSyringeConverter_Convert_,
				config.HardConfig?.SyringeTypeHolder,
				config.Syringe.MaxVolume,
				config.Syringe.NeedleLength,
				config.Syringe.ScaleLength));
			if (config.Syringe.IsUpWashingEnabled)
				b.Append(PeripheryPlugin.Common.UI.Properties.Resources.ConfigToSyringeConverter_Convert___промывка_сверху);
			if(config.Syringe.IsAirSyringe)
				b.Append(PeripheryPlugin.Common.UI.Properties.Resources.ConfigToSyringeConverter_Convert___газовый);

			// The flag texts are appended before this parenthesis.
			b.Append(")");

			return b.ToString();
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Binding.DoNothing leaves the source untouched, so edits never flow back into the
			// config.
			return Binding.DoNothing;
		}

		private static ConfigToSyringeConverter _instance;

		/// <summary>
		/// One shared instance is created on first read, so XAML can reference it without declaring
		/// a resource.
		/// </summary>
		public static ConfigToSyringeConverter Instance => _instance ?? (_instance = new ConfigToSyringeConverter());
	}
}
