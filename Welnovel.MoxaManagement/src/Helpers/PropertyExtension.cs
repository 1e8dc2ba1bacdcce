/*
 * Helpers for raising PropertyChanged, either as plain events by name or as
 * PropertyChangedEventArgsEx events that also carry the old and new value; a null handler does
 * nothing.
 */
namespace Welnovel.MoxaManagement.Helpers
{
	using System;
	using System.ComponentModel;
	using System.Diagnostics;

	public class PropertyChangedEventArgsEx : PropertyChangedEventArgs
	{
        public object OldValue { get; private set; }

        public object NewValue { get; private set; }

        public PropertyChangedEventArgsEx(string property, object oldValue, object newValue)
            : base(property)
        {
            this.OldValue = oldValue;
            this.NewValue = newValue;
        }
	}

	public static class PropertyExtension
	{
		/// <summary>
		/// A null or empty name is the all-properties notification, which Raise sends when given no
		/// names and EndInit sends.
		/// </summary>
		public static bool IsAllProperties(this PropertyChangedEventArgs args)
		{ return string.IsNullOrEmpty(args.PropertyName); }

		/// <summary>
		/// Calls are removed outside DEBUG builds. A name that TypeDescriptor does not report as a
		/// property of obj throws, while empty names and the indexer name Item[] pass.
		/// </summary>
		[Conditional("DEBUG"), DebuggerStepThrough]
		private static void CheckProperty(this object obj, string property)
		{
			if (string.IsNullOrEmpty(property) || property == "Item[]")
				return;

			if (TypeDescriptor.GetProperties(obj)[property] == null)
				throw new ArgumentException(string.Format("Invalid property name {0} of {1}", property, obj));
		}

		internal static void RaiseEx(this PropertyChangedEventHandler handler, INotifyPropertyChanged sender, object oldValue, object newValue, string property = null)
		{
			if (handler == null) return;
		    handler(sender, new PropertyChangedEventArgsEx(property, oldValue, newValue));
		}

		public static void Raise(this PropertyChangedEventHandler handler, INotifyPropertyChanged sender, params string[] properties)
		{
			if (handler == null) return;
			// No names means one event with a null name, that is, all properties changed.
			if (properties == null || properties.Length == 0)
				properties = new string[1];
			foreach (string property in properties)
				handler(sender, new PropertyChangedEventArgs(property));
		}
	}
}
