/*
 * Base for bindable objects. SetProperty stores a new value and raises change events carrying the
 * old and new values, while BeginInit and EndInit suspend those events during bulk setup and end
 * with one all-properties event. The event field is excluded from serialization, so subscribers
 * are not serialized with the object.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Welnovel.ModBus.Helpers
{


    /// <summary>
    /// NotifyPropertyChanged
    /// </summary>
    [Serializable]
    [XmlType("PanelNotifyPropertyChanged")]
    public abstract class NotifyPropertyChanged : INotifyPropertyChanged, ISupportInitialize
    {
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        [NonSerialized]
        private bool _isInitInProgress;

        [NonSerialized]
        private object _initOldValue;

        /// <summary>
        /// устанавливает проперти новое значение и вызывает RaisePropertyChanged
        /// </summary>
        protected bool SetProperty<T>(ref T value, T newValue, string property = null, params string[] properties)
        {
            // Uses object.Equals, so an equal value returns false with no event. During init the
            // field still changes but nothing is raised. Extra names in properties get plain
            // events after the main one.
            if (Equals(value, newValue))
                return false;
            var oldValue = value;
            value = newValue;
            if (!_isInitInProgress)
            {
                PropertyChanged.RaiseEx(this, oldValue, newValue, property);
                if (properties != null && properties.Length > 0)
                    RaisePropertyChanged(properties);
            }
            return true;
        }

        protected void RaisePropertyChanged(params string[] properties)
        {
            PropertyChanged.Raise(this, properties);
        }

        protected void RaisePropertyChangedEx(object oldValue, object newValue, string property = null)
        {
            PropertyChanged.RaiseEx(this, oldValue, newValue, property);
        }

        public void BeginInit(object oldValue = null)
        {
            _isInitInProgress = true;
            _initOldValue = oldValue;
        }

        /// <summary>
        /// Raises a single event with a null property name, meaning all properties, carrying the
        /// old value given to BeginInit.
        /// </summary>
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
