/*
 * Extension helpers for raising property change events. Raise sends one plain event per name,
 * RaiseEx sends one event carrying old and new values, and a null or empty name stands for all
 * properties, which IsAllProperties checks.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;

namespace Welnovel.GlobalError.Storage.Helpers
{
    public static class PropertyExtension
    {
        public static bool IsAllProperties(this PropertyChangedEventArgs args)
        {
            return string.IsNullOrEmpty(args.PropertyName);
        }

        /// <summary>
        /// Calls compile only in DEBUG builds. The method rejects names the object's type
        /// descriptor doesn't know, but lets empty names and the indexer name Item[] through.
        /// </summary>
        [Conditional("DEBUG")]
        [DebuggerStepThrough]
        private static void CheckProperty(this object obj, string property)
        {
            if (string.IsNullOrEmpty(property) || property == "Item[]") return;
            if (TypeDescriptor.GetProperties(obj)[property] == null)
                throw new ArgumentException(string.Format("Invalid property name {0} of {1}", property, obj));
        }

        internal static void RaiseEx(this PropertyChangedEventHandler handler, INotifyPropertyChanged sender, object oldValue,
            object newValue,
            string property = null)
        {
            if (handler == null) return;
            handler(sender, new PropertyChangedEventArgsEx(property, oldValue, newValue));
        }

        public static void Raise(this PropertyChangedEventHandler handler, INotifyPropertyChanged sender,
            params string[] properties)
        {
            if (handler == null) return;
            // A missing or empty list becomes a single null name, so a call with no names still
            // raises one all-properties event.
            if (properties == null) properties = new string[1];
            else if (properties.Length == 0) properties = new string[1];
            foreach (string property in properties) handler(sender, new PropertyChangedEventArgs(property));
        }
    }
}
