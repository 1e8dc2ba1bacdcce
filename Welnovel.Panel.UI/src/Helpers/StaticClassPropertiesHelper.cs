/*
 * Reads a public static property by name and type through reflection, returning default(T) when no
 * matching property exists.
 */
using System;
using System.Reflection;
using System.Windows;

namespace Welnovel.Panel.UI.Helpers
{
    public static class StaticClassPropertiesHelper
    {
        public static T GetProperty<T>(this Type staticType, string name)
        {
            PropertyInfo targetProperty = staticType.GetProperty(name, typeof(T));

            if (targetProperty == null) return default(T);

            return (T)targetProperty.GetValue(null, null);
        }
    }
}
