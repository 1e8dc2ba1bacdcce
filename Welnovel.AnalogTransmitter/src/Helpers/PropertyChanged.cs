/*
 * Event-argument type that carries old and new values, plus extension methods that raise
 * PropertyChanged for one or many property names. NotifyPropertyChanged uses RaiseEx from
 * SetProperty and Raise for its plain notifications.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;

namespace Welnovel.AnalogTransmitter.Helpers
{
    public class ExPropertyChangedEventArgs : PropertyChangedEventArgs
    {
        public Object OldValue { get; private set; }
        public Object NewValue { get; private set; }

        public ExPropertyChangedEventArgs(String property, Object oldValue, Object newValue) : base(property)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }
    }

    public static class PropertyExtension
    {
        /// <summary>
        /// A one-element array whose only entry is null; a null property name tells WPF bindings
        /// that every property changed.
        /// </summary>
        static readonly String[] AllProperties = new String[1];

        [Conditional("DEBUG")]
        [DebuggerStepThrough]
        private static void CheckProperty(this Object obj, String property)
        {
            if (String.IsNullOrEmpty(property))
                return;

            if (TypeDescriptor.GetProperties(obj)[property] == null)
                throw new ArgumentException(String.Format("Invalid property name {0} of {1}", property, obj));
        }

        internal static void RaiseEx(this PropertyChangedEventHandler eventHandler, INotifyPropertyChanged sender, Object oldValue, Object newValue, String property)
        {
            // A null handler means there are no subscribers, so nothing is raised.
            if (eventHandler == null)
                return;

            eventHandler(sender, new ExPropertyChangedEventArgs(property, oldValue, newValue));
        }

        public static void Raise(this PropertyChangedEventHandler eventHandler, INotifyPropertyChanged sender, params String[] properties)
        {
            if (eventHandler == null)
                return;

                // Null or empty input becomes AllProperties, so one null-named event is sent;
                // otherwise one event goes out per name, in order, e.g. ("A", "B") raises A and
                // then B.
                if (properties == null)
                    properties = AllProperties;
                else if (properties.Length == 0)
                    properties = AllProperties;

                foreach (var p in properties)
                {
                    eventHandler.Invoke(sender, new PropertyChangedEventArgs(p));
                }

        }
    }
}
