/*
 * Turns enum values into display text taken from the application's resources, and falls back to
 * the standard enum conversion when no resource text exists.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Text;

namespace AS2MOld.Helpers
{
	internal class ResourceEnumConverter : EnumConverter
	{
		public ResourceEnumConverter(Type type) : base(type) { }
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			string name = string.Empty;
			if (value is Enum && destinationType == typeof(string))
			{
				// The key is the enum type name, an underscore and the member name, for example
				// AnalysisStatus_Paused.
				name = Properties.Resources.ResourceManager.GetString(string.Format("{0}_{1}", value.GetType().Name, value));
			}
			if (!string.IsNullOrEmpty(name))
				return name;
			else
				return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
