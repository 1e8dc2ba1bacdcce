/*
 * Creates a default instance of a type as an extension method, yielding null instead of throwing
 * when construction fails.
 */
using System;

namespace Welnovel.Panel.UI.Helpers
{
    public static class ActivatorHelper
    {
        public static object CreateInstance(this Type type)
        {
            try
            {
                // String has no parameterless constructor, so an empty char array picks the char[]
                // overload.
                if (type == typeof(string))
                    return Activator.CreateInstance(type, new char[0]);
                return Activator.CreateInstance(type);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
