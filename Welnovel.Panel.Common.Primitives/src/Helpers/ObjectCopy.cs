/*
 * Copies public property values by name from any object onto a target through reflection, and lets
 * a callback take over individual properties.
 */
using System;
using System.Linq;
using System.Reflection;

namespace Welnovel.Panel.Common.Primitives.Helpers
{
    public static class ObjectCopy
    {
        public static T CopyTo<T>(this object source, T target, Func<string, Action<object>, bool> customCopy = null)
        {
            // A null source returns the target unchanged. A null target throws at
            // target.GetType().
            if (source == null) return target;
            var sourceProperties =
                source.GetType()
                    .GetProperties()
                    .Where(PropertyFilter);

            var targetType = target.GetType();
            foreach (var sourceProperty in sourceProperties)
            {
                var targetProperty = targetType.GetProperty(sourceProperty.Name);
                // Target properties that are missing or read-only are skipped without notice. A
                // value of an incompatible type makes SetValue throw.
                if (targetProperty == null || !targetProperty.CanWrite) continue;
                // customCopy receives the property name and a setter bound to the target.
                // Returning true means it has handled the property, and the default copy is
                // skipped.
                if (customCopy != null && customCopy(sourceProperty.Name, o => targetProperty.SetValue(target, o, null)))
                    continue;
                targetProperty.SetValue(target,sourceProperty.GetValue(source,null),null);
            }
            return target;
        }


        private static bool PropertyFilter(PropertyInfo prop)
        {
            return prop.CanWrite && prop.CanRead;
        }
    }
}
