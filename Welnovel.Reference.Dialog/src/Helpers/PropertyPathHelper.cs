/*
 * Reads and writes values along WPF binding paths by binding one hidden dependency object to the
 * target and reading or setting its single property. Reflection finds the type of the last
 * property on the path, so a written value can be converted first. Also gives a compile-time type
 * query and a reverse lookup from a resource string to its key.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Data;

namespace Welnovel.Reference.Dialog.Helpers
{
    public static class PropertyPathHelper
    {
        private class Dummy : DependencyObject
        {
            public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
                "Value",
                typeof(object),
                typeof(Dummy),
                new UIPropertyMetadata(null)
            );
        }
        
        /// <summary>
        /// One instance is shared by every call, and each call replaces the previous binding. Being
        /// a DependencyObject, it must only be used from the thread that first touches this class.
        /// </summary>
        private static readonly Dummy _dummy = new Dummy();

        public static object GetValue(this object obj, string propertyPath)
        {
            var binding = new Binding(propertyPath)
            {
                Mode = BindingMode.OneTime,
                Source = obj
            };
            BindingOperations.SetBinding(_dummy, Dummy.ValueProperty, binding);
            return _dummy.GetValue(Dummy.ValueProperty);
        }

        public static void SetValue(this object obj, string propertyPath, object value)
        {
            var property = obj.GetProperty(propertyPath);
            var binding = new Binding(propertyPath)
            {
                Mode = BindingMode.OneWayToSource,
                Source = obj
            };
            BindingOperations.SetBinding(_dummy, Dummy.ValueProperty, binding);
            // With OneWayToSource, setting the dummy's value pushes it into the target. If
            // GetProperty cannot resolve the path, the target type falls back to object and the
            // value is passed on unconverted.
            _dummy.SetValue(Dummy.ValueProperty, ConvertValue(value, property == null ? typeof(object) : property.PropertyType));
        }

        /// <summary>
        /// For a Nullable&lt;T&gt; target, converts to T; for example, the string "5" for an int?
        /// property becomes the int 5. Null, values already of the target type, and values that are
        /// not IConvertible pass through unchanged. A failed conversion throws.
        /// </summary>
        private static object ConvertValue(object value, Type targetType)
        {
            if (value == null)
                return null;
            if (targetType.IsInstanceOfType(value) || !(value is IConvertible))
                return value;
            if (targetType.IsGenericType && targetType.GetGenericTypeDefinition() == typeof(Nullable<>))
            {
                var type = targetType.GetGenericArguments()[0];
                return System.Convert.ChangeType(value, type);
            }
            return System.Convert.ChangeType(value, targetType);
        }

        /// <summary>
        /// Returns the static type at the call site: for object o = "x", o.GetDeclaredType() is
        /// object.
        /// </summary>
        public static Type GetDeclaredType<TSelf>(this TSelf self)
        {
            return typeof(TSelf);
        }

        /// <summary>
        /// Follows each dot-separated part as a public property name. An unknown part, an indexer
        /// or a null obj causes an exception that is turned into null.
        /// </summary>
        public static PropertyInfo GetProperty(this object obj, string propertyPath)
        {
            try
            {
                if (string.IsNullOrEmpty(propertyPath))
                    return null;
                var paths = propertyPath.Split('.');
                var type = obj.GetType();
                var property = type.GetProperty(paths[0]);
                type = property.PropertyType;
                for (var i = 1; i < paths.Length; i++)
                {
                    property = type.GetProperty(paths[i]);
                    type = property.PropertyType;
                }
                return property;
            }
            catch
            {
                return null;
            }
        }

        // ReSharper disable once InconsistentNaming
        public static string GetResourceKey(this string value, string keyPrefix = "")
        {
            // Returns the first key that contains keyPrefix anywhere and whose value equals value,
            // searching the UI culture's resources with fallback to parent cultures. Returns an
            // empty string if nothing matches.
            var currentCulture = Thread.CurrentThread.CurrentUICulture;
            var rcEnumerator = Properties.Resources.ResourceManager.GetResourceSet(currentCulture, true, true).GetEnumerator();
            while (rcEnumerator.MoveNext())
            {
                var key = rcEnumerator.Key as string;
                var rcValue = rcEnumerator.Value as string;
                if (key != null && rcValue != null)
                    if (string.IsNullOrEmpty(keyPrefix) || key.Contains(keyPrefix))
                        if (rcValue == value)
                            return key;
            }
            return "";
        }
    }
}
