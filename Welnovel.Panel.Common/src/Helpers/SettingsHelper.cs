/*
 * Extension methods that store settings as strings and read them back as typed values using the
 * TypeDescriptor converter for T.
 */
using System;
using Welnovel.Panel.Common.Primitives;

namespace Welnovel.Panel.Common.Helpers
{
    public static class SettingsHelper
    {
        public static T GetValue<T>(this InstrumentSettings settings, string key, T defaultValue = default(T))
        {
            // A null settings object yields default(T), not defaultValue. A null or empty stored
            // string yields defaultValue.
            if (settings == null)
                return default(T);
            var value = settings[key];
            if (String.IsNullOrEmpty(value))
                return defaultValue;
            return (T) System.ComponentModel.TypeDescriptor.GetConverter(typeof (T)).ConvertFromString(value);
        }

        public static void SetValue(this InstrumentSettings settings, string key, object value)
        {
            settings[key] = Convert.ToString(value);
        }
    }
}
