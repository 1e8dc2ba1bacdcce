/*
 * Helpers for raising and inspecting PropertyChanged events, where a null or empty property name
 * stands for all properties.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;

namespace Welnovel.Msd.Communication.Helpers
{
    public static class PropertyExtension
    {		
        public static bool IsAllProperties(this PropertyChangedEventArgs args)
        {
            return string.IsNullOrEmpty(args.PropertyName);
        }

        /// <summary>
        /// Compiled only into DEBUG builds; elsewhere its calls vanish. Empty names and the indexer
        /// name Item[] pass, and any other name must be a property TypeDescriptor finds on obj.
        /// </summary>
        [Conditional("DEBUG")]
        [DebuggerStepThrough]
        private static void CheckProperty(this object obj, string property)
        {            
            if (string.IsNullOrEmpty(property) || property == "Item[]")
            {
                return;
            }
            if (TypeDescriptor.GetProperties(obj)[property] == null) 
            {
                throw new ArgumentException(string.Format("Invalid property name {0} of {1}", property, obj));
            }
        }
		
		internal static void RaiseEx(this PropertyChangedEventHandler handler, INotifyPropertyChanged sender, object oldValue, object newValue, string property = null) 
		{
			// With no subscribers there is nothing to raise, so no arguments object is built.
			if (handler == null) 
			{
				return;
			}
			handler(sender, new PropertyChangedEventArgsEx(property, oldValue, newValue));
		}
		
        /// <summary>
        /// Raises one event per name, in order. With no names it raises a single event with a null
        /// name, meaning all properties.
        /// </summary>
        public static void Raise(this PropertyChangedEventHandler handler, INotifyPropertyChanged sender, params string[] properties)
        {
            if (handler == null)
            {
                return;
            }
            if (properties == null || properties.Length == 0)
            {
                properties = new string[] { null };
            }
            foreach (var property in properties) 
            {
                handler(sender, new PropertyChangedEventArgs(property));
            }
        }
    }
}
