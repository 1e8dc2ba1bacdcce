/*
 * Compiles expression trees into delegates that read or write a property on an instance typed as
 * object. Each call compiles anew, so callers can keep the delegate and reuse it.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;

namespace Welnovel.Panel.Common.Helpers
{
    internal static class PropertyInfoExtensions
    {
        public static Func<object, T> GetValueGetter<T>(this PropertyInfo propertyInfo)
        {
            // Only a public getter counts; without one the result is null.
            if (!propertyInfo.CanRead || propertyInfo.GetGetMethod() == null)
            {
                return null;
            }

            if (propertyInfo.DeclaringType == null)
            {
                return null;
            }

            var instance = Expression.Parameter(typeof(object), "instance");
            // ConvertChecked means an instance of the wrong type throws InvalidCastException when
            // the delegate runs.
            var property = Expression.Property(Expression.ConvertChecked(instance, propertyInfo.DeclaringType), propertyInfo);
            var convert = Expression.Convert(property, typeof(T));
            var lambda = Expression.Lambda(typeof(Func<object, T>), convert, instance);

            return (Func<object, T>)lambda.Compile();
        }

        public static Action<object, T> GetValueSetter<T>(this PropertyInfo propertyInfo)
        {
            if (!propertyInfo.CanWrite || propertyInfo.GetSetMethod() == null)
            {
                return null;
            }

            if (propertyInfo.DeclaringType == null)
            {
                return null;
            }

            var instance = Expression.Parameter(typeof(object), "instance");
            var instanceCast = Expression.ConvertChecked(instance, propertyInfo.DeclaringType);
            var value = Expression.Parameter(typeof(T), "value");
            var lambda = Expression.Lambda<Action<object, T>>(
                Expression.Call(instanceCast, propertyInfo.GetSetMethod(), Expression.Convert(value, propertyInfo.PropertyType)),
                instance, value
                );

            return lambda.Compile();
        }
    }
}
