/*
 * Base classes for bindable, serializable models. NotifyPropertyChanged stores a value and raises
 * change events carrying the old and new values, and can hold them back between BeginInit and
 * EndInit. DataErrorInfo adds a table of validation messages that IDataErrorInfo consumers read
 * per property. SetError is the only way entries are added or removed. Each change to the table is
 * announced as a change to IsValid and Error.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

namespace Welnovel.Panel.Periphery.Common
{
    [Serializable]
    [XmlType("PeripheryCommonNotifyPropertyChanged")]
    public abstract class NotifyPropertyChanged : INotifyPropertyChanged, ISupportInitialize
    {
        /// <summary>
        /// While true, SetProperty still stores values but sends no notifications. The flag is not
        /// serialized.
        /// </summary>
        [NonSerialized]
        bool _isInitInProgress;

        [NonSerialized]
        object _initOldValue;

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(params string[] properties)
        {
            PropertyChanged.Raise(this, properties);
        }

        /// <summary>
        /// Returns false and raises nothing when the values are equal by Object.Equals. Otherwise
        /// it raises one PropertyChangedEventArgsEx for property, then a plain notification for
        /// each extra name in properties.
        /// </summary>
        protected bool SetProperty<T>(ref T value, T newValue, string property = null, params string[] properties)
        {
            if (Object.Equals(value, newValue))
            {
                return false;
            }

            T oldValue = value;
            value = newValue;

            if (!_isInitInProgress)
            {
                PropertyChanged.RaiseEx(this, oldValue, newValue, property);
                if (properties != null && properties.Length > 0)
                {
                    RaisePropertyChanged(properties);
                }
            }
            return true;
        }

        #region ISupportInitialize Members
        /// <summary>
        /// Pair with EndInit. The given old value is kept for the single notification that EndInit
        /// raises.
        /// </summary>
        public void BeginInit(object oldValue = null)
        {
            _isInitInProgress = true;
            _initOldValue = oldValue;
        }

        public void EndInit(object newValue = null)
        {
            _isInitInProgress = false;
            // This notification has a null name, so listeners treat it as a change to every
            // property.
            PropertyChanged.RaiseEx(this, _initOldValue, newValue);
        }
        void ISupportInitialize.BeginInit()
        {
            BeginInit();
        }

        void ISupportInitialize.EndInit()
        {
            EndInit();
        }
        #endregion
    }

    [Serializable]
    public abstract class DataErrorInfo : NotifyPropertyChanged, IDataErrorInfo
    {
        private const string Separator = ".";
        readonly System.Collections.Generic.Dictionary<string, string> _errors =
            new System.Collections.Generic.Dictionary<string, string>();

        //return true, if the set of errors has changed
        public bool SetError(bool condition, string property, string message, params object[] args)
        {
            var clearAll = String.IsNullOrEmpty(property);
            // The key joins the property and the unformatted message, such as "Volume.Must be
            // under {0}". A later call with the same template and new args therefore replaces the
            // text rather than adding another entry.
            property += Separator + message;

            message = String.Format(message, args);
            bool hasChanged = true;

            if (condition && !String.IsNullOrEmpty(message))
            {
                string errorMessage;
                if (_errors.TryGetValue(property, out errorMessage))
                {
                    hasChanged = errorMessage != message;
                }
                _errors[property] = message;
            }
            else
                if (!clearAll)
                {
                    hasChanged = _errors.Remove(property);
                }
                else
                {
                    // With an empty property and a false condition, every error is cleared. A
                    // change is reported only if there were entries to clear.
                    hasChanged = _errors.Count > 0;
                    _errors.Clear();
                }

            if (hasChanged) RaisePropertyChanged("IsValid", "Error");

            return hasChanged;
        }

        public bool IsValid
        {
            get
            {
                return _errors.Count == 0;
            }
        }

        string IDataErrorInfo.this[string property]
        {
            get
            {
                // Entries are matched by the key prefix "property.", and all messages for that
                // property are joined one per line. An unknown property gives an empty string.
                return String.Join(Environment.NewLine,
                                   _errors.Where(
                                       e => e.Key.StartsWith(property + Separator)).Select(e => e.Value));
            }
        }

        public string Error
        {
            get
            {
                return String.Join(Environment.NewLine, _errors.Select(e => e.Value));
            }
        }
    }
}
