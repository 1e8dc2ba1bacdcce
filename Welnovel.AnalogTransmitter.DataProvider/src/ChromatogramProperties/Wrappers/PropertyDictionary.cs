/*
 * Turns a property name into its display name with a "Property_" resource lookup. For example,
 * "Volume" is looked up as "Property_Volume", and a missing or empty resource falls back to the
 * raw name.
 */
using Welnovel.AnalogTransmitter.DataProvider.Properties;

namespace Welnovel.AnalogTransmitter.DataProvider.ChromatogramProperties.Wrappers
{
    internal static class PropertyDictionary
    {
        public static string GetName(string propertyName)
        {
            var name = Resources.ResourceManager.GetString(string.Format("Property_{0}",propertyName));

            return string.IsNullOrEmpty(name) ? propertyName : name;
        }
    }
}
