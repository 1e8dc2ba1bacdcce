using System;
using System.ComponentModel;
using System.Diagnostics;

namespace Welnovel.Panel.Peripheral.Common.Helpers
{
    /// <summary>
    /// Represents extended PropertyChangedEvent arguments.
    /// Property may be hidden.
    /// </summary>
    public class PropertyChangedEventArgsEx : PropertyChangedEventArgs
    {
        /// <summary>
        /// Create object.
        /// </summary>
        /// <param name="property">The property name.</param>
        /// <param name="oldValue">The previous property value.</param>
        /// <param name="newValue">The new property value.</param>
        public PropertyChangedEventArgsEx(string property, object oldValue, object newValue)
            : base(property)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        /// <summary>
        /// Старое значение свойства.
        /// </summary>
        public object OldValue { get; private set; }

        /// <summary>
        /// Новое значение свойства.
        /// </summary>
        public object NewValue { get; private set; }
    }

    /// <summary>
    /// Provides extensions for handling property changes.
    /// </summary>
    public static class PropertyExtension
    {
        /// <summary>
        /// Is property name specified.
        /// </summary>
        /// <param name="args">Event arguments.</param>
        /// <returns>If property name is not specified.</returns>
        public static bool IsAllProperties(this PropertyChangedEventArgs args) { return string.IsNullOrEmpty(args.PropertyName); }

        /// <summary>
        /// Throw exception if property doesn't exists.
        /// </summary>
        /// <param name="obj">The object whick owns a property.</param>
        /// <param name="property">The property name.</param>
        [Conditional("DEBUG")]
        [DebuggerStepThrough]
        private static void CheckProperty(this object obj, string property)
        {
            // An empty name means all properties, and "Item[]" is the name used for indexer
            // changes, so neither is looked up.
            if (string.IsNullOrEmpty(property) || property == "Item[]")
            {
                return;
            }

            // The lookup uses the object's type descriptor, so custom descriptors count; a null
            // result means the name does not exist and throws.
            var descriptor = TypeDescriptor.GetProperties(obj)[property];
            if (descriptor == null)
            {
                throw new ArgumentException(string.Format("Invalid property name {0} of {1}", property, obj));
            }
        }

        /// <summary>
        /// Инициировать событие PropertyChanged в расширенном тображении.
        /// </summary>
        /// <param name="handler">Обработчики события.</param>
        /// <param name="sender">Источник события.</param>
        /// <param name="oldValue">Прежнее значение свойства.</param>
        /// <param name="newValue">Новое значение.</param>
        /// <param name="property">Имя свойства.</param>
        internal static void RaiseEx(this PropertyChangedEventHandler handler, INotifyPropertyChanged sender, object oldValue, object newValue, string property = null)
        {
            // With no subscribers, nothing is raised and no args object is created.
            if (handler == null)
            {
                return;
            }

            // Listeners can cast the args to PropertyChangedEventArgsEx to read the old and new
            // values; a null property means all properties.
            handler(sender, new PropertyChangedEventArgsEx(property, oldValue, newValue));
        }

        /// <summary>
        /// Инициировать событие PropertyChanged.
        /// </summary>
        /// <param name="handler">Обработчики события.</param>
        /// <param name="sender">Источник.</param>
        /// <param name="properties">Имена свойств, for whick raise events.</param>
        public static void Raise(this PropertyChangedEventHandler handler, INotifyPropertyChanged sender,
            params string[] properties)
        {
            if (handler == null)
            {
                return;
            }

            // When no names are given, a single event with a null name is raised, which
            // IsAllProperties reads as every property changed.
            if (properties == null || properties.Length == 0)
            {
                properties = new[] { (string)null };
            }

            // Each name is raised as a separate event in the given order; a duplicate name is
            // raised twice.
            foreach (var property in properties)
            {
                handler(sender, new PropertyChangedEventArgs(property));
            }
        }
    }
}
