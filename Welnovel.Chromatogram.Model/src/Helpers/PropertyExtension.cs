/*
 * Extensions that raise PropertyChanged events, either plain or as PropertyChangedEventArgsEx
 * carrying old and new values, and that in debug builds check each named property exists on the
 * sender.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;

namespace Welnovel.Chromatogram.Model.Helpers
{
    public class PropertyChangedEventArgsEx : PropertyChangedEventArgs
    {
        public object OldValue { get; private set; }

        public object NewValue { get; private set; }

        public PropertyChangedEventArgsEx(string property, object oldValue, object newValue)
            : base(property)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }
    }

    public static class PropertyExtension
    {
        /// <summary>
        /// A null or empty name is the INotifyPropertyChanged signal that all properties changed.
        /// </summary>
        public static bool IsAllProperties(this PropertyChangedEventArgs args)
        {
            return string.IsNullOrEmpty(args.PropertyName);
        }

        /// <summary>
        /// Calls are compiled only in DEBUG builds; empty names and the collection indexer name
        /// "Item[]" pass unchecked, and any other name unknown to TypeDescriptor throws
        /// ArgumentException.
        /// </summary>
        [Conditional("DEBUG")]
        [DebuggerStepThrough]
        private static void CheckProperty(this object obj, string property)
        {
            if (string.IsNullOrEmpty(property)
                || property == "Item[]") return;

            if (TypeDescriptor.GetProperties(obj)[property] == null)
                throw new ArgumentException(string.Format("Invalid property name {0} of {1}", property, obj));
        }

        internal static void RaiseEx(this PropertyChangedEventHandler handler, INotifyPropertyChanged sender, object oldValue, object newValue, string property = null)
        {
            if (handler == null) return;
            sender.CheckProperty(property);
            handler(sender, new PropertyChangedEventArgsEx(property, oldValue, newValue));
        }

        public static void Raise(this PropertyChangedEventHandler handler, INotifyPropertyChanged sender, params string[] properties)
        {
            if (handler == null) return;
            // With no names given, one event with a null name is raised, meaning all properties.
            if (properties == null || properties.Length == 0) properties = new string[1];
            foreach (var i in properties)
            {
                sender.CheckProperty(i);
                handler(sender, new PropertyChangedEventArgs(i));
            }
        }
    }
}
