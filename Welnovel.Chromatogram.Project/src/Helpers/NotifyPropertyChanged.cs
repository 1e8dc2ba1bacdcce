/*
 * Supplies change-notification plumbing. It provides an event-args type that carries old and new
 * values, extension helpers that raise PropertyChanged only when a handler exists, and an abstract
 * serializable base for derived models. SetProperty assigns a backing field only when Equals
 * reports a difference. It then raises one extended notification plus any dependent plain ones.
 * Between BeginInit and EndInit every notification from the base is suppressed. EndInit then
 * raises one all-properties notification carrying the values passed to the two calls. The init
 * state and the handlers are excluded from serialization.
 */
using System;
using System.ComponentModel;

namespace Welnovel.Chromatogram.Project.Helpers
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
        /// A null or empty name is the INotifyPropertyChanged convention for all properties
        /// changed.
        /// </summary>
        public static bool IsAllProperties(this PropertyChangedEventArgs args)
        {
            return string.IsNullOrEmpty(args.PropertyName);
        }
        [System.Diagnostics.DebuggerStepThrough]
        [System.Diagnostics.Conditional("DEBUG")]
        private static void CheckProperty(this object obj, string property)
        {
            if (!string.IsNullOrEmpty(property) && property != "Item[]" &&
                TypeDescriptor.GetProperties(obj)[property] == null)
                throw new ArgumentException(string.Format("Invalid property name {0} of {1}", property, obj));
        }
        /// <summary>
        /// With the default null property, this raises an all-properties notification that still
        /// carries the old and new values.
        /// </summary>
        internal static void RaiseEx(this PropertyChangedEventHandler handler, INotifyPropertyChanged sender, object oldValue,
                                     object newValue, string property = null)
        {
            if (handler == null)
                return;
            handler(sender, new PropertyChangedEventArgsEx(property, oldValue, newValue));
        }

        public static void Raise(this PropertyChangedEventHandler handler, INotifyPropertyChanged sender, params string[] properties)
        {
            if (handler == null)
                return;
            // Passing no names raises a single all-properties notification instead of none.
            if (properties == null || properties.Length == 0)
                properties = new string[] {null};
            foreach (var property in properties)
                handler(sender, new PropertyChangedEventArgs(property));
        }
    }

    /// <summary>
    /// Implementation of property changed events. Derivated classes
    /// must use <see cref="RaisePropertyChanged"/> method to raise the
    /// <see cref="PropertyChanged"/> event.
    /// </summary>
    [Serializable]
    public abstract class NotifyPropertyChanged : INotifyPropertyChanged, ISupportInitialize
    {
        /// <summary>
        /// Not serialized, so a deserialized object always starts outside an init block.
        /// </summary>
        [NonSerialized]
        bool _isInitInProgress;
        [NonSerialized]
        object _initOldValue;
        /// <summary>
        /// The field: target keeps subscribers out of the serialized graph along with the event's
        /// backing delegate.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        protected void RaisePropertyChanged(params string[] properties)
        {
            if (!_isInitInProgress)
                PropertyChanged.Raise(this, properties);
        }

        /// <summary>
        /// Example: a field holding 3 set to 3 returns false and raises nothing. Set to 5, it
        /// raises extended args with OldValue 3 and NewValue 5, then one plain event per extra
        /// name. Inside an init block the field still changes, but no event fires.
        /// </summary>
        protected bool SetProperty<T>(ref T value, T newValue, string property = null, params string[] properties)
        {
            if (Equals(value, newValue))
                return false;
            var oldValue = value;
            value = newValue;
            if (!_isInitInProgress)
            {
                PropertyChanged.RaiseEx(this, oldValue, newValue, property);
                if (properties != null && properties.Length != 0)
                    RaisePropertyChanged(properties);
            }
            return true;
        }

        /// <summary>
        /// A second BeginInit before EndInit overwrites the stored old value.
        /// </summary>
        public void BeginInit(object oldValue = null)
        {
            _isInitInProgress = true;
            _initOldValue = oldValue;
        }
        /// <summary>
        /// Raises its notification even when no BeginInit preceded it.
        /// </summary>
        public void EndInit(object newValue = null)
        {
            _isInitInProgress = false;
            PropertyChanged.RaiseEx(this, _initOldValue, newValue);
        }

        /// <summary>
        /// The interface form passes null for both values.
        /// </summary>
        void ISupportInitialize.BeginInit()
        {
            BeginInit(null);
        }

        void ISupportInitialize.EndInit()
        {
            EndInit(null);
        }
    }
}
