/*
 * Supplies property-change plumbing for view models: event args that carry old and new values,
 * helpers that raise events, and a base class whose SetProperty stores a value and announces it.
 * Between BeginInit and EndInit values are stored silently, and EndInit then raises a single event
 * with no property name, which listeners read as every property having changed.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Welnovel.LogViewer.Helpers
{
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
        public static bool IsAllProperties(this PropertyChangedEventArgs args)
        {
            // A null or empty name means every property changed.
            return string.IsNullOrEmpty(args.PropertyName);
        }

        /// <summary>
        /// Calls are compiled only in DEBUG builds; they throw when the name is not a property of
        /// the object, skipping the empty name and the indexer name Item[].
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG"), System.Diagnostics.DebuggerStepThrough]
        static void CheckProperty(this object obj, string property)
        {
            if (string.IsNullOrEmpty(property) || property == "Item[]") return;
            if (TypeDescriptor.GetProperties(obj)[property] == null) throw new ArgumentException(string.Format("Invalid property name {0} of {1}", property, obj));
        }

        internal static void RaiseEx(this PropertyChangedEventHandler handler, INotifyPropertyChanged sender, object oldValue, object newValue, string property = null)
        {
            if (handler == null) return;
            handler(sender, new PropertyChangedEventArgsEx(property, oldValue, newValue));
        }

        public static void Raise(this PropertyChangedEventHandler handler, INotifyPropertyChanged sender, params string[] properties)
        {
            if (handler == null) return;
            // With no names given, one event with a null name is raised, meaning all properties.
            if (properties == null || properties.Length == 0) properties = new string[1];
            foreach (var property in properties)
            {
                handler(sender, new PropertyChangedEventArgs(property));
            }
        }
    }

    [Serializable]
    public abstract class NotifyPropertyChanged : INotifyPropertyChanged, ISupportInitialize
    {
        [NonSerialized]
        private bool _isInitInProgress;
        [NonSerialized]
        private object _initOldValue = null;
        
        /// <summary>
        /// The field: target marks the event's backing field, so subscribers are left out of
        /// serialisation.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(params string[] properties)
        {
            if (this._isInitInProgress) return;
            this.PropertyChanged.Raise(this, properties);
        }

        protected bool SetProperty<T>(ref T value, T newValue, [CallerMemberName] string property = null, params string[] properties)
        {
            // Equal values, compared with object.Equals so nulls are handled, raise nothing and
            // return false.
            if (object.Equals(value, newValue)) return false;

            var oldValue = value;
            value = newValue;
            if (this._isInitInProgress == false)
            {
                // The main property gets old and new values; extra names follow as plain events,
                // e.g. TotalPages then HasPages.
                this.PropertyChanged.RaiseEx(this, oldValue, newValue, property);
                if (properties != null && properties.Length > 0) this.RaisePropertyChanged(properties);
            }
            return true;
        }

        public void BeginInit(object oldValue = null)
        {
            // The flag does not nest: one EndInit ends initialisation however many BeginInit calls
            // came before.
            this._isInitInProgress = true;
            this._initOldValue = oldValue;
        }

        public void EndInit(object newValue = null)
        {
            this._isInitInProgress = false;
            // The event is raised even if nothing changed during initialisation.
            this.PropertyChanged.RaiseEx(this, this._initOldValue, newValue);
        }

        void ISupportInitialize.BeginInit()
        {
            this.BeginInit(null);
        }

        void ISupportInitialize.EndInit()
        {
            this.EndInit(null);
        }
    }
}
