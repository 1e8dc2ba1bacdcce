using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace Welnovel.Msd.AutoTune.Helpers
{
    /// <summary>
    /// Property access by name or dotted path, for queue files that store only settings objects.
    /// </summary>
    public static class Reflector
    {
        private static Type GetPathType(Type type, string[] names)
        {
            foreach (var name in names)
            {
                var property = type.GetProperty(name);
                if (property == null)
                    return null;
                type = property.PropertyType;
            }
            return type;
        }

        /// <summary>
        /// A type whose members cannot be loaded here (a view type where WPF is missing) is no
        /// candidate.
        /// </summary>
        private static bool IsCreatable<T>(Type type)
        {
            try
            {
                return typeof(T).IsAssignableFrom(type) && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null;
            }
            catch (TypeLoadException)
            {
                return false;
            }
        }

        /// <summary>
        /// Creates the concrete type of T's assembly whose property at the path has exactly the
        /// type of the value, and sets the value there; null when no type fits.
        /// </summary>
        public static T CreateAndSetProperty<T>(string path, object value) where T : class
        {
            if (value == null)
                return null;
            var names = path.Split('.');
            Type[] types;
            try
            {
                types = typeof(T).Assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException exception)
            {
                types = exception.Types.Where(t => t != null).ToArray();
            }
            var type = types.FirstOrDefault(t => IsCreatable<T>(t) && GetPathType(t, names) == value.GetType());
            if (type == null)
                return null;
            var result = (T)Activator.CreateInstance(type);
            object target = result;
            foreach (var name in names.Take(names.Length - 1))
                target = target.GetType().GetProperty(name).GetValue(target, null);
            target.GetType().GetProperty(names.Last()).SetValue(target, value, null);
            return result;
        }

        public static T GetProperty<T>(object obj, string path, T defaultValue)
        {
            foreach (var name in path.Split('.'))
            {
                var property = obj?.GetType().GetProperty(name);
                if (property == null)
                    return defaultValue;
                obj = property.GetValue(obj, null);
            }
            return obj is T ? (T)obj : defaultValue;
        }

        /// <summary>
        /// Sets a property from its text (invariant culture); false when there is no such writable
        /// property or the text does not convert.
        /// </summary>
        public static bool SetProperty(object obj, string name, string value)
        {
            var property = obj.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
            if (property == null || !property.CanWrite)
                return false;
            try
            {
                var converted = value == null
                    ? null
                    : TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString(value);
                property.SetValue(obj, converted, null);
                return true;
            }
            catch (Exception exception)
            {
                Log.Instance.Error(exception);
                return false;
            }
        }
    }
}
