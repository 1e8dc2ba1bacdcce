/*
 * Extends property-change notifications with old and new values and adds the raising helpers
 * NotifyPropertyChanged uses. Events raised through RaiseEx can be cast to
 * PropertyChangedEventArgsEx to read both values, and a null or empty property name stands for all
 * properties.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;

namespace Welnovel.ModBus.Helpers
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
        public static bool IsAllProperties(this PropertyChangedEventArgs args)
        {
            return string.IsNullOrEmpty(args.PropertyName);
        }

        /// <summary>
        /// Calls compile only in DEBUG builds. It checks a name against the object's TypeDescriptor
        /// properties, skipping empty names and the indexer name Item[].
        /// </summary>
        [Conditional("DEBUG")]
        [DebuggerStepThrough]
        static void CheckProperty(this object obj, string property)
        {
            if (string.IsNullOrEmpty(property) || property == "Item[]")
                return;
            if (TypeDescriptor.GetProperties(obj)[property] == null)
                throw new ArgumentException(string.Format("Invalid property name {0} of {1}", property, obj));
        }

        /// <summary>
        /// With no subscribers nothing is raised and no arguments object is built.
        /// </summary>
        internal static void RaiseEx(this PropertyChangedEventHandler handler, INotifyPropertyChanged sender,
            object oldValue, object newValue, string property = null)
        {
            if (handler == null)
                return;
            handler(sender, new PropertyChangedEventArgsEx(property, oldValue, newValue));
        }


        /// <summary>
        /// вызывает изменения свойств для обновления
        /// </summary>
        public static void Raise(this PropertyChangedEventHandler handler, INotifyPropertyChanged sender,
            params string[] properties)
        {
            // A null or empty list becomes one null name, raising a single all-properties event;
            // otherwise each name gets its own event in order.
            if (handler == null)
                return;
            if (properties == null || properties.Length == 0)
                properties = new string[1];
            foreach (var property in properties)
            {
                var s = property;
                handler(sender, new PropertyChangedEventArgs(s));
            }
        }
    }
}
