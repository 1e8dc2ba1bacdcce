using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Welnovel.Reference.Dialog.Helpers
{
	internal static class PropertyChangedExtension
	{
		/// <summary>
		/// Raises PropertyChanged for the property the expression names (() => Name).
		/// </summary>
		public static void Raise<T>(this PropertyChangedEventHandler handler, INotifyPropertyChanged sender, Expression<Func<T>> property)
		{
			if (handler == null)
				return;

			handler(sender, new PropertyChangedEventArgs(((MemberExpression)property.Body).Member.Name));
		}
	}
}
