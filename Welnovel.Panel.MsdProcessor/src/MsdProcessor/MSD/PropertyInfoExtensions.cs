/*
 * Compiles expression-tree delegates that get or set a property on an instance passed as object,
 * avoiding reflection on each call. Each method returns null when the property lacks a public
 * accessor of that kind or a declaring type.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;

namespace Welnovel.Panel.MsdProcessor.MSD
{
    internal static class PropertyInfoExtensions
    {
        public static Func<object, T> GetValueGetter<T>(this PropertyInfo propertyInfo) 
        { 
            if(!propertyInfo.CanRead || propertyInfo.GetGetMethod() == null) 
            { 
                return null;
            }
            
            if (propertyInfo.DeclaringType == null)
            {
                return null;
            }

            var instance = Expression.Parameter(typeof(object), "instance"); 

            // The instance is cast to the declaring type and the result converted to T, so with T
            // as object an int property comes back boxed.
            return (Func<object, T>)Expression.Lambda( 
                Expression.Convert( 
                    Expression.Property( 
                        Expression.ConvertChecked(instance, propertyInfo.DeclaringType), propertyInfo), typeof(T)), instance).Compile(); 
        } 

        public static Action<object, T> GetValueSetter<T>(this PropertyInfo propertyInfo) 
        { 
            if(!propertyInfo.CanWrite || propertyInfo.GetSetMethod() == null) 
            { 
                return null;
            }

            if (propertyInfo.DeclaringType == null)
            {
                return null;
            }

            var instance = Expression.Parameter(typeof(object), "instance"); 
            var castedInstance = Expression.ConvertChecked(instance, propertyInfo.DeclaringType);
            var value = Expression.Parameter(typeof(T), "value");

            // The value is converted to the property type, so a boxed int unboxes into an int
            // property, while a mismatched type throws at call time.
            return Expression.Lambda<Action<object, T>>(
                Expression.Call(
                    castedInstance, propertyInfo.GetSetMethod(), Expression.Convert(value, propertyInfo.PropertyType)), instance, value).Compile(); 
        }
    }
}
