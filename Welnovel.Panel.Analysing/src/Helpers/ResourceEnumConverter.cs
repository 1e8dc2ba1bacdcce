/*
 * Converts enum values to strings through the panel's resource table, using the key formed from
 * the enum type name, an underscore and the value, for example
 * AnalysisChromatogramPurpose_Calibration.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Welnovel.Panel.Analysing.Properties;

namespace Welnovel.Panel.Analysing.Helpers
{
	internal class ResourceEnumConverter : EnumConverter
	{
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			var out_value = string.Empty;

			if (value is Enum && destinationType == typeof (string))
			{
				out_value = Resources.ResourceManager.GetString(value.GetType().Name + "_" + value);
			}

			// A missing or empty resource falls back to EnumConverter's normal conversion.
			if (!string.IsNullOrEmpty(out_value))
			{
				return out_value;
			}

			return base.ConvertTo(context, culture, value, destinationType);
		}

		public ResourceEnumConverter(Type type)
			: base(type)
		{
		}
	}
}
