/*
 * Base for models that notify property changes, optionally carrying old and new values, with an
 * initialization mode that holds back notifications until EndInit raises one event for all
 * properties.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Welnovel.Chromatogram.Model.Helpers
{
    [Serializable]
    public abstract class NotifyPropertyChanged : INotifyPropertyChanged, ISupportInitialize
    {
        /// <summary>
        /// Subscribers are not serialized, so a deserialized instance starts without any.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        [NonSerialized]
        private bool _isInitInProgress;
        [NonSerialized]
        private object _initOldValue;

        [XmlIgnore, Browsable(false)]
        public bool BlockPropertyChanged { get; set; }

        protected void RaisePropertyChanged(params string[] properties)
        {
            if (_isInitInProgress) return;
            PropertyChanged.Raise(this, properties);
        }

        /// <summary>
        /// Returns true whenever the stored value changed, even if initialization or
        /// BlockPropertyChanged suppressed the events; the extra names are raised only when the
        /// main change was.
        /// </summary>
        protected bool SetProperty<T>(ref T value, T newValue, string property = null, params string[] properties)
        {
            if (Equals(value, newValue)) return false;

            var oldValue = value;
            value = newValue;

            if (!_isInitInProgress && !BlockPropertyChanged)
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
            // The null property name tells listeners that all properties changed, with the value
            // given to BeginInit as the old value.
            PropertyChanged.RaiseEx(this, _initOldValue, newValue);
        }

        void ISupportInitialize.BeginInit() { BeginInit(); }

        void ISupportInitialize.EndInit() { EndInit(); }
    }
}
