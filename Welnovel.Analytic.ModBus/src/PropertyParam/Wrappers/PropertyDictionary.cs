/*
 * Maps a property name to display text from the resource entry "Property_" plus the name, so
 * "Number" looks up "Property_Number", and falls back to the raw name when that entry is missing
 * or empty.
 */
using Welnovel.Analytic.ModBus.Properties;

namespace Welnovel.Analytic.ModBus.ModBusParams.PropertyParam.Wrappers
{
  static class PropertyDictionary
  {
    public static string GetName(string propertyName)
    {
      var ret = Resources.ResourceManager.GetString(string.Format("Property_{0}", propertyName));
      if (!string.IsNullOrEmpty(ret))
      {
        return ret;
      }


      return propertyName;
    }
  }


}
