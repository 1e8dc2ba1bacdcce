/*
 * Shows enum values as localized text taken from the project's resources.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Welnovel.Panel.Profile.Properties;

namespace Welnovel.Panel.Profile.Helpers
{
	internal class ResourceEnumConverter : EnumConverter
	{
		public ResourceEnumConverter(Type type)
			: base(type)
		{
		}

		public override object ConvertTo(ITypeDescriptorContext context , CultureInfo culture , Object value , Type destinationType)
		{
			var cv = string.Empty;
			// The resource key is the enum type name, an underscore and the value name, for
			// example "SchedulerType_MultiMode".
			if(value is Enum && destinationType == typeof(string)) cv = Resources.ResourceManager.GetString(string.Format("{0}_{1}" , value.GetType().Name , value) , culture);
			if(!string.IsNullOrEmpty(cv)) return cv;
			// A missing or empty resource string, or any other value or target type, falls back to
			// the standard enum conversion.
			return base.ConvertTo(context , culture , value , destinationType);
		}
	}
}
