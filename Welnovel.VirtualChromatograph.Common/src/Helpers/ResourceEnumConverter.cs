/*
 * Enum type converter that shows enum values as resource strings looked up by the key
 * TypeName_ValueName, for example SerialBaudRate_Baud9600. It falls back to the default enum
 * conversion when no string is found.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Welnovel.VirtualChromatograph.Common.Helpers
{
	class ResourceEnumConverter: EnumConverter
	{
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			var result = string.Empty;
			
			if (value is Enum && destinationType == typeof(string))
			{
				result = Properties.Resources.ResourceManager.GetString(string.Format("{0}_{1}", value.GetType().Name, value));
			}

			return string.IsNullOrEmpty(result) ? base.ConvertTo(context, culture, value, destinationType) : result;
		}

		public ResourceEnumConverter(Type type)
			: base(type)
		{
		}
	}
}
