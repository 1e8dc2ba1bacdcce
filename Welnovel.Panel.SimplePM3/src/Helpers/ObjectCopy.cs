/*
 * Copies public properties from one object to another by reflection. A source property is copied
 * only if it is both readable and writable, and only onto a target property of the same name that
 * exists and is writable. An optional callback receives each property name and a setter for the
 * target. If the callback returns true, the default copy is skipped, so the callback can supply
 * its own value or leave the target unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Welnovel.Panel.SimplePM3.Helpers
{
    /// <summary>
    /// Представляет операции над объектами
    /// </summary>
    internal static class ObjectCopy
    {
        /// <summary>
        /// Копирование одноименных свойств
        /// </summary>
        /// <param name="source">Объект-источник</param>
        /// <param name="target">Целевой объект</param>
        /// <param name="customCopy">Пре/пост-копирование в калбеке</param>
        public static void CopyTo(this object source, object target, Func<string, Action<object>, bool> customCopy = null)
        {
            IEnumerable<PropertyInfo> properties = source.GetType().GetProperties().Where(PropertyFilter);
            Type type = target.GetType();
            foreach (PropertyInfo property in properties)
            {
                PropertyInfo targetProperty = type.GetProperty(property.Name);
                if (targetProperty == null)
                    continue;
                if (!targetProperty.CanWrite)
                    continue;
                // Returning false lets the plain copy below still run.
                if (customCopy != null && customCopy(property.Name, o => targetProperty.SetValue(target, o, null)))
                    continue;
                targetProperty.SetValue(target, property.GetValue(source, null), null);
            }
        }

        private static bool PropertyFilter(PropertyInfo prop)
        {
            return prop.CanWrite && prop.CanRead;
        }
    }
}
