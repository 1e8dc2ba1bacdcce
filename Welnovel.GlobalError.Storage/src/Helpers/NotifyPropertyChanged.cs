/*
 * Base class for change notifications, where SetProperty assigns a backing field and reports the
 * old and new values. Between BeginInit and EndInit those notifications are held back. EndInit
 * then raises one all-properties event carrying the old value passed to BeginInit and the new
 * value passed to EndInit.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Welnovel.GlobalError.Storage.Helpers
{
    [Serializable]
    [XmlType("PanelNotifyPropertyChanged")]
    public abstract class NotifyPropertyChanged : INotifyPropertyChanged, ISupportInitialize
    {
        [NonSerialized] private bool _isInitInProgress;
        [NonSerialized] private object _initOldValue;

        /// <summary>
        /// The delegate field is excluded from serialization, so subscribers are not serialized
        /// along with the object.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(params string[] properties)
        {
            PropertyChanged.Raise(this, properties);
        }

        protected void RaisePropertyChangedEx(object oldValue, object newValue,
            string property = null)
        {
            PropertyChanged.RaiseEx(this, oldValue, newValue, property);
        }

        protected bool SetProperty<T>(ref T value, T newValue, string property = null, params string[] properties)
        {
            // Equals(object, object) also handles null, so setting null over null returns false
            // and raises nothing.
            if (Equals(value, newValue)) return false;
            T oldValue = value;
            value = newValue;
            if (!_isInitInProgress)
            {
                PropertyChanged.RaiseEx(this, oldValue, newValue, property);
                if (properties != null && properties.Length > 0) RaisePropertyChanged(properties);
            }
            return true;
        }

        public void BeginInit(object oldValue = null)
        {
            _isInitInProgress = true;
            _initOldValue = oldValue;
        }

        public void EndInit(object newValue = null)
        {
            _isInitInProgress = false;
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
    }
}
