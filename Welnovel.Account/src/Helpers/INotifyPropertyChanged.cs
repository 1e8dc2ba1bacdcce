using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Welnovel.Account.Helpers
{
    /// <summary>
    ///	 Extended args for the event PropertyChanged, the versions which has old item value
    /// </summary>
    public class PropertyChangedEventArgsEx : PropertyChangedEventArgs
    {
        #region Public

        /// <summary>
        ///	 Old value property
        /// </summary>
        public object OldValue { get; private set; }

        /// <summary>
        ///	 New value property
        /// </summary>
        public object NewValue { get; private set; }
        
        #endregion
        #region CTORS

        /// <summary>
        ///	 Creating of argument with old and new values 
        /// </summary>
        public PropertyChangedEventArgsEx(string property, object oldValue, object newValue) : base(property)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        #endregion
    }

    /// <summary>
    ///	 Extensions for INotifyPropertyChanged
    /// </summary>
    public static class PropertyExtension
    {
        #region Public
        
        /// <summary>
        ///	 Check whether PropertyChangedEventArgs is all properties (can be uses only with int PropertyChanged event)
        /// </summary>
        public static bool IsAllProperties(this PropertyChangedEventArgs args)
        {
            // A null or empty name is the convention for "all properties changed", so both count
            // here.
            return string.IsNullOrEmpty(args.PropertyName);
        }

        /// <summary>
        ///	 Verify that property name exist (can be uses only with int PropertyChanged event)
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        [System.Diagnostics.DebuggerStepThrough]
        static void CheckProperty(this object obj, string property)
        {
            if (string.IsNullOrEmpty(property) || property == "Item[]")
                return;

            if (TypeDescriptor.GetProperties(obj)[property] == null)
                throw new ArgumentException(string.Format("Invalid property name {0} of {1}", property, obj));
        }

        #endregion
        #region Internal

        /// <summary>
        ///	 Raise PropertyChangedEventHandler
        /// </summary>
        internal static void RaiseEx(this PropertyChangedEventHandler handler, INotifyPropertyChanged sender, object oldValue, object newValue, string property = null)
        {
            if (handler == null)
                return;

            // The property defaults to null, so a call without it reports all properties and still
            // carries the old and new values.
            handler.Invoke(sender, new PropertyChangedEventArgsEx(property, oldValue, newValue));
        }

        /// <summary>
        ///	 Raise one or more PropertyChangedEventArgss
        /// </summary>
        public static void Raise(this PropertyChangedEventHandler handler, INotifyPropertyChanged sender, params string[] properties)
        {
            if (handler == null)
                return;

            // A single null entry raises one notification that means all properties changed.
            string[] allProperties = { null };

            // Null and empty lists both fall back to that single all-properties notification.
            if (properties == null)
                properties = allProperties;
            else if (properties.Length == 0)
                properties = allProperties;

            // One event is raised per name, in the given order, and duplicates are raised again.
            foreach (string property in properties)
            {
                handler.Invoke(sender, new PropertyChangedEventArgs(property));
            }
        }
        
        #endregion
    }

    /// <summary>
    ///	 Class which implements INotifyPropertyChanged
    /// </summary>
    [Serializable]
    public abstract class NotifyPropertyChanged : INotifyPropertyChanged, ISupportInitialize
    {
        #region Public

        /// <summary>
        ///	 Implementation for PropertyChanged
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        ///	 Raise property changed event
        /// </summary>
        protected void RaisePropertyChanged(params string[] properties)
        {
            // While BeginInit is in effect, notifications are dropped, not queued. EndInit later
            // raises one all-properties event instead.
            if (!_isInitInProgress)
                PropertyChanged.Raise(this, properties);
        }

        /// <summary>
        ///	 Set value to the callee's field and raise PropertyChanged again for other properties
        /// </summary>
        protected bool SetProperty<T>(ref T value, T newValue, string property = null, params string[] properties)
        {
            // This uses object.Equals, so reference types compare through their own Equals
            // override and two nulls count as equal. In that case nothing is raised and false is
            // returned.
            if (Equals(value, newValue))
                return false;

            T oldValue = value;
            // The field is written even during initialisation; only the notifications are
            // suppressed.
            value = newValue;

            if (!_isInitInProgress)
            {
                // The main property's event carries old and new values, and dependent properties
                // follow as plain notifications.
                PropertyChanged.RaiseEx(this, oldValue, newValue, property);

                if (properties != null && properties.Length > 0)
                    RaisePropertyChanged(properties);    
            }
                
            return true;
        }

        /// <summary>
        ///	 Impelementation for stop / begin notify pattern
        /// </summary>
        public void BeginInit(object oldValue = null)
        {
            // Calls do not nest. A second BeginInit overwrites the stored old value, and the first
            // EndInit re-enables notifications.
            _isInitInProgress = true;
            _initOldValue = oldValue;
        }

        /// <summary>
        ///	 Impelementation for stop / begin notify pattern
        /// </summary>
        public void EndInit(object newValue = null)
        {
            _isInitInProgress = false;
            // This is raised even without a prior BeginInit, with a null property name so
            // listeners refresh everything.
            PropertyChanged.RaiseEx(this, _initOldValue, newValue);
        }

        #endregion
        #region Private

        /// <summary>
        ///	 Notify capability is inhibited
        /// </summary>
        [NonSerialized]
        bool _isInitInProgress;

        /// <summary>
        ///	 Old value of the BeginInit/EndInit pattern
        /// </summary>
        [NonSerialized]
        object _initOldValue;

        /// <summary>
        ///	 Explicit ISupportInitialize implementation
        /// </summary>
        void ISupportInitialize.BeginInit()
        {
            // Through the interface, both the old and new values are null.
            BeginInit();
        }

        /// <summary>
        ///	 Explicit ISupportInitialize implementation
        /// </summary>
        void ISupportInitialize.EndInit()
        {
            EndInit();
        }

        #endregion
    }

    /// <summary>
    ///	 Class wich implements IDataErrorInfo interface
    /// </summary>
    [Serializable]
    public abstract class DataErrorInfo : NotifyPropertyChanged, IDataErrorInfo
    {
        #region Constants
        
        /// <summary>
        ///	 Compound key separator
        /// </summary>
        const string Separator = ".";
        
        #endregion
        #region Internal

        /// <summary>
        ///	 Set together or clear validation error  
        /// </summary>
        internal bool SetError(bool condition, string property, string message, params object[] args)
        {
            var clearAll = string.IsNullOrEmpty(property);
            // The key joins the property and the unformatted template, so one property can hold
            // one error per template. For example, "Name" and "{0} is required" give "Name.{0} is
            // required".
            string key = property + Separator + message;
            // Formatting happens after the key is built, so different arguments for the same
            // template replace each other instead of adding entries.
            message = string.Format(message, args);

            bool result = true;
            
            // A true condition whose formatted message is empty falls through to removal.
            if (condition && !string.IsNullOrEmpty(message))
            {
                string currentMessage;
                if (_errors.TryGetValue(key, out currentMessage))
                    result = currentMessage != message;

                _errors[key] = message;
            }
	        else if (!clearAll)
                result = _errors.Remove(key);
	        else
	        {
	            // An empty property name clears every error, and this reports a change only if
	            // something was removed.
	            result = _errors.Count > 0;
                _errors.Clear();
	        }

            // IsValid and Error are both derived from _errors, so any change to it notifies both.
            if (result)
                RaisePropertyChanged("IsValid", "Error");

            return result;
        }

        #endregion
        #region Public

        /// <summary>
        ///	 Entity is valid?
        /// </summary>
        public bool IsValid
        {
            get { return _errors.Count == 0;  }
        }
        
        /// <summary>
        ///	 Implementation for IDataErrorInfo
        /// </summary>
        string IDataErrorInfo.this[string property]
        {
            // Several errors for one property are joined by new lines, and a property without
            // errors yields an empty string.
            get { return string.Join(Environment.NewLine, from e in _errors where e.Key.StartsWith(property + Separator) select e.Value); }
        }

        /// <summary>
        ///	 Get error string for all properties
        /// </summary>
        public string Error
        {
            get { return string.Join(Environment.NewLine, from e in _errors select e.Value); }
        }

        #endregion
        #region Private

        /// <summary>
        ///	 Dictionary with key-value pairs as property-error message
        /// </summary>
        readonly Dictionary<string, string> _errors = new Dictionary<string, string>();
        
        #endregion
    }
}
