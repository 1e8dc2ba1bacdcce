/*
 * Helpers for raising PropertyChanged, and an event-args type that also carries the old and new
 * values. Raise sends one plain notification per name, while RaiseEx sends a single
 * PropertyChangedEventArgsEx. Both do nothing when no handler is attached.
 */
using System;
using System.ComponentModel;

namespace Welnovel.Panel.Periphery.Common
{
    public static class PropertyExtension
    {
        /// <summary>
        /// A null or empty name is the convention for "every property changed".
        /// </summary>
        public static bool IsAllProperties(this PropertyChangedEventArgs args)
        {
            return String.IsNullOrEmpty(args.PropertyName);
        }

        /// <summary>
        /// Calls to this method are compiled only into DEBUG builds.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        [System.Diagnostics.DebuggerStepThrough]
        private static void CheckProperty(this object obj, string property)
        {
            // Empty names and "Item[]", the name used for indexer changes, are accepted without a
            // lookup.
            if (String.IsNullOrEmpty(property) || property == "Item[]")
            {
                return; //ничего не бросаем
            }
            if (TypeDescriptor.GetProperties(obj)[property] == null)
            {
                throw new ArgumentException(String.Format("Invalid property name {0} of {1}", property, obj));
            }
        }

        internal static void RaiseEx(this PropertyChangedEventHandler handler, INotifyPropertyChanged sender, object oldValue, object newValue, string property = null)
        {
            if (handler == null) return;
            handler(sender, new PropertyChangedEventArgsEx(property, oldValue, newValue));
        }

        public static void Raise(this PropertyChangedEventHandler handler, INotifyPropertyChanged sender, params string[] properties)
        {
            if (handler == null) return;
            // No names means one notification with a null name, which stands for all properties.
            if (properties == null || properties.Length == 0) properties = new[] { (string)null };
            foreach (string property in properties)
            {
                handler(sender, new PropertyChangedEventArgs(property));
            }
        }
    }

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
}
