/*
 * Builds compiled expression-tree delegates that get or set a property on an instance passed as
 * object, so repeated access skips reflection. Both builders return null when the property has no
 * public accessor or no declaring type, so callers must check for null. PropertyInvoker pairs such
 * a getter and setter with a name and an attribute list, and its Value property forwards to them.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;

namespace Welnovel.VirtualChromatograph.Common.Helpers
{
	internal static class PropertyInfoExtensions
	{
		public static Func<object, T> GetValueGetter<T>(this PropertyInfo propertyInfo)
		{
			// GetGetMethod() with no argument returns only a public getter, so a property with a
			// non-public getter also yields null.
			if (!propertyInfo.CanRead || (propertyInfo.GetGetMethod() == null))
				return null;
			if (propertyInfo.DeclaringType == null)
				return null;

			var instance = Expression.Parameter(typeof (object), "instance");
			// ConvertChecked throws InvalidCastException at call time if the instance is not of
			// the declaring type.
			var instanceCast = Expression.ConvertChecked(instance, propertyInfo.DeclaringType);
			var propertyAccess = Expression.Property(instanceCast, propertyInfo);
			var castPropertyValue = Expression.Convert(propertyAccess, typeof(T));
			var lambda = Expression.Lambda<Func<object, T>>(castPropertyValue, instance);
			return lambda.Compile();
		}

		public static Action<object, T> GetValueSetter<T>(this PropertyInfo propertyInfo)
		{
			if (!propertyInfo.CanWrite || (propertyInfo.GetSetMethod() == null))
				return null;
			if (propertyInfo.DeclaringType == null)
				return null;

			var instance = Expression.Parameter(typeof(object), "instance");
			var instanceCast = Expression.ConvertChecked(instance, propertyInfo.DeclaringType);
			var value = Expression.Parameter(typeof(T), "value");
			// The value is converted to the property type, so T may be object for any property;
			// for example, a boxed int is unboxed for an int property.
			var lambda = Expression.Lambda<Action<object, T>>(Expression.Call(instanceCast, propertyInfo.GetSetMethod(), Expression.Convert(value, propertyInfo.PropertyType)), instance, value);
			return lambda.Compile();
		}
	}

	public class PropertyInvoker
	{
		readonly Func<object> _getter;
		readonly Action<object> _setter;

		internal PropertyInvoker(Func<object> getter, Action<object> setter, string name,
			System.Collections.Generic.IEnumerable<Attribute> attributes)
		{
			_getter = getter;
			_setter = setter;
			_attributes = attributes;
			Name = name;
		}

		public object GetValue()
		{
			return _getter();
		}

		public void SetValue(object value)
		{
			_setter(value);
		}

		public object Value
		{
			get { return GetValue(); }
			set { SetValue(value); }
		}

		public string Name { get; private set; }

		public System.Collections.Generic.IEnumerable<Attribute> _attributes;
		public System.Collections.Generic.IEnumerable<Attribute> Attributes
		{
			get { return _attributes; }
		}
	}
}
