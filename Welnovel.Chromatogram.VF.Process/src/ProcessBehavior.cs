/*
 * Defines the two process modes and a converter that shows each enum value as a localized resource
 * string. The converter falls back to the default enum text when no resource matches.
 */
using System;
using System.Text;

using Welnovel.Chromatogram.Model.Helpers;
using System.ComponentModel;
using Welnovel.Chromatogram.VF.Process.Properties;
using System.Globalization;

namespace Welnovel.Chromatogram.VF.Process
{
  [TypeConverter(typeof(ResourceEnumConverter))]
  public enum ProcessBehavior
  {
    Streaming,
    Classic
  }

  class ResourceEnumConverter : EnumConverter
  {
    public ResourceEnumConverter(Type type)
      : base(type)
    { }

    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
      string str = String.Empty;

      if (value is Enum && (destinationType == typeof(string))) {
        // The key is the type name and value joined by an underscore, so Classic looks up
        // ProcessBehavior_Classic in the given culture. A missing or empty entry falls through to
        // the base converter.
        str = Resources.ResourceManager.GetString(String.Format(@"{0}_{1}", value.GetType().Name, value), culture);
      }

      if (!String.IsNullOrEmpty(str))
        return str;

      return base.ConvertTo(context, culture, value, destinationType);
    }
  }
}
