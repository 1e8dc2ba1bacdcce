/*
 * Three overloads that raise PropertyChanged; the expression overload reads the member name from
 * its lambda and forwards to the ref overload, which compares, stores and then raises.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Welnovel.VirtualChromatograph.Common.Helpers
{
	/// <summary>
	/// Setter helpers of the device parts: store the value and notify only on a real change.
	/// </summary>
	public static class PropertyChangedExtension
	{
		public static void Raise(this PropertyChangedEventHandler handler, object sender, string property)
		{
			handler?.Invoke(sender, new PropertyChangedEventArgs(property));
		}

		public static void Raise<T>(this PropertyChangedEventHandler handler, INotifyPropertyChanged sender, string property, T value, ref T target)
		{
			// Equals compares by value, so setting the same value, or null over null, raises
			// nothing.
			if (Equals(target, value)) return;
			target = value;
			handler?.Invoke(sender, new PropertyChangedEventArgs(property));
		}

		public static void Raise<T>(this INotifyPropertyChanged sender, PropertyChangedEventHandler handler, Expression<Func<T>> property, T value, ref T target)
		{
			// The lambda must be a plain member access such as () => Name; any other body makes
			// this cast throw.
			handler.Raise(sender, ((MemberExpression)property.Body).Member.Name, value, ref target);
		}
	}
}
