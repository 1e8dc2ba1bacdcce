/*
 * Raises property change events, either plain events per name or events carrying old and new
 * values, and does nothing when no handler is attached.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;

namespace Welnovel.Panel.Scheduler.Log.Helpers
{
	public static class PropertyExtension
	{
		/// <summary>
		/// A null or empty name means all properties changed.
		/// </summary>
		public static bool IsAllProperties(this PropertyChangedEventArgs args)
		{
			return string.IsNullOrEmpty(args.PropertyName);
		}

		/// <summary>
		/// Calls are compiled only in DEBUG builds. It throws when the name is not a property of
		/// the object.
		/// </summary>
		[Conditional("DEBUG")]
		[DebuggerStepThrough]
		private static void CheckProperty(this object obj, string property)
		{
			// Fix DataGrid property invalid exception
			if (string.IsNullOrEmpty(property) || property == "Item[]")
				return;

			if (TypeDescriptor.GetProperties(obj)[property] == null)
				throw new ArgumentException(string.Format("Invalid property name {0} of {1}", property, obj));
		}

		internal static void RaiseEx(this PropertyChangedEventHandler handler, INotifyPropertyChanged sender, object oldValue,
			object newValue, string property = null)
		{
			if (handler == null)
				return;

			handler(sender, new PropertyChangedEventArgsEx(property, oldValue, newValue));
		}

		public static void Raise(this PropertyChangedEventHandler handler, INotifyPropertyChanged sender,
			params string[] properties)
		{
			if (handler == null)
				return;

			// With no names, a single event with a null name is raised, signalling that all
			// properties changed.
			foreach (var property in properties == null || properties.Length == 0 ? new string[1] : properties)
				handler(sender, new PropertyChangedEventArgs(property));
		}
	}
}
