/*
 * Returns the current values of the non-public instance fields that reflection reports on the
 * runtime type and whose declared type can hold T; null values are dropped.
 */
using System.Linq;

namespace Welnovel.Panel.Common.Helpers
{
    public static class ObjectHelper
    {
        public static T[] GetFields<T>(this object source)
        {
            return source
                .GetType()
                .GetFields(
                    System.Reflection.BindingFlags.Instance
                    | System.Reflection.BindingFlags.NonPublic)
                .ToArray()
                .Where(f => typeof(T).IsAssignableFrom(f.FieldType))
                .ToArray()
                .Select(f => f.GetValue(source))
                .OfType<T>()
                .ToArray();
        }
    }
}
