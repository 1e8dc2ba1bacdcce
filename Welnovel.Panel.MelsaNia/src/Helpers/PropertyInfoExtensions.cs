/*
 * Compiles expression-tree delegates that read or write a property on an instance typed as object,
 * so each access avoids reflection. Both methods return null when the property lacks a public
 * accessor or a declaring type.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;

namespace Welnovel.Panel.MelsaNia.Helpers
{
    internal static class PropertyInfoExtensions
    {
        /// <summary>
        /// 创建值获取方法
        /// </summary>
        /// <typeparam name="T">值类型</typeparam>
        /// <param name="propertyInfo">属性包</param>
        public static Func<object, T> GetValueGetter<T>(this PropertyInfo propertyInfo)
        {
            if (!propertyInfo.CanRead || propertyInfo.GetGetMethod() == null)
            {
                return null;
            }
            if (propertyInfo.DeclaringType == null)
            {
                return null;
            }
            var instance = Expression.Parameter(typeof(object), "instance");
            // The instance is cast to the declaring type, so a wrong object throws
            // InvalidCastException; the result is converted to T, so an int property read as
            // object is boxed and one read as long is widened.
            var convert = Expression.Convert(Expression.Property(Expression.ConvertChecked(instance, propertyInfo.DeclaringType), propertyInfo), typeof(T));
            var expression = Expression.Lambda(convert, instance);
            // Each call compiles a new delegate, so callers should keep the result.
            return (Func<object, T>)expression.Compile();
        }

        /// <summary>
        /// 创建值设置方法
        /// </summary>
        /// <typeparam name="T">值类型</typeparam>
        /// <param name="propertyInfo">属性包</param>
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
            var instanceCasted = Expression.ConvertChecked(instance, propertyInfo.DeclaringType);
            var value = Expression.Parameter(typeof(T), "value");
            // The value is converted to the property type when the setter runs, so a setter built
            // with T as object unboxes into an int property and throws when given a string.
            var expression = Expression.Lambda<Action<object, T>>(
                Expression.Call(instanceCasted, propertyInfo.GetSetMethod(),
                Expression.Convert(value, propertyInfo.PropertyType)), instance, value);
            return expression.Compile();
        }
    }
}
