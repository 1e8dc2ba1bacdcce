using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq.Expressions;

namespace Welnovel.Panel.UI.Common.Helpers
{
	public static class PropertyExtension
	{
		/// <summary>
		/// Checks whether args are refer to all properties
		/// </summary>
		/// <param name="args">Instance of the event args.</param>
		/// <remarks>
		/// The properties are may be none, taken from Binding.Path = "." or 'string.Empty',
		/// for example, in case if Binding for collection.
		/// </remarks>
		public static bool IsAllProperties(this PropertyChangedEventArgs args)
		{
			return string.IsNullOrEmpty(args.PropertyName);
		}

		[Conditional("DEBUG")]
		[DebuggerStepThrough]
		private static void CheckProperty(this object obj, string property)
		{
			// "Item[]" is the name WPF uses for indexer changes, so it is accepted though no such
			// property exists.
			if (string.IsNullOrEmpty(property) || property == "Item[]")
				return;

			if (TypeDescriptor.GetProperties(obj)[property] == null)
				throw new ArgumentException(string.Format("Invalid property name {0} of {1}", property, obj));
		}

		/// <summary>
		/// Sends nothing when no handler is attached, so callers need not check for subscribers.
		/// </summary>
		internal static void RaiseEx(this PropertyChangedEventHandler handler, INotifyPropertyChanged sender, object oldValue, object newValue, string property = null)
		{
			if (handler == null)
				return;

			handler(sender, new PropertyChangedEventArgsEx(property, oldValue, newValue));
		}

		public static void Raise(this PropertyChangedEventHandler handler, INotifyPropertyChanged sender, params string[] properties)
		{
			if (handler == null)
				return;

			// An empty or null list becomes one null-named event, which WPF reads as all
			// properties changed.
			if (properties == null)
				properties = new[] { (string)null }; // null property matches all properties
			else if (properties.Length == 0)
				properties = new[] { (string)null }; // null property matches all properties

			foreach (string property in properties)
				handler(sender, new PropertyChangedEventArgs(property));
		}
	}
}
