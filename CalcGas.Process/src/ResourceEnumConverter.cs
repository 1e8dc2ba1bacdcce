/*
 * Shows enum values by names looked up in the plugin resources, falling back to the standard enum
 * text.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace CalcGas
{
  class ResourceEnumConverter : EnumConverter
  {
    public ResourceEnumConverter(Type type)
      : base(type)
    { }

    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
      string result = string.Empty;

      if ((value is Enum) && (destinationType == typeof(string)))
        result = Properties.Resources.ResourceManager.GetString(String.Format("{0}_{1}", value.GetType().Name, value), culture);
      // A missing resource or a non-string target leaves the result empty, so the base converter
      // is used.
      if (!string.IsNullOrEmpty(result))
      {
        return result;
      }
      else
      {
        return base.ConvertTo(context, culture, value, destinationType);
      }
    }
  }
}
