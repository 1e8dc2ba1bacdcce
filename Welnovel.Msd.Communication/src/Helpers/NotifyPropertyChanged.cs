/*
 * Base class for objects that report property changes, with a way to batch updates. Between
 * BeginInit and EndInit every notification is suppressed, and EndInit then raises a single event
 * with no property name that carries the given old and new values. SetProperty assigns a field and
 * notifies with old and new values through PropertyChangedEventArgsEx.
 */
using System;
using System.ComponentModel;

namespace Welnovel.Msd.Communication.Helpers
{
    [Serializable]
    public abstract class NotifyPropertyChanged : INotifyPropertyChanged, ISupportInitialize
    {
        /// <summary>
        /// Not serialized, so a deserialized object starts outside any init batch.
        /// </summary>
        [NonSerialized]
        private bool _isInitInProgress;
        [NonSerialized]
        private object _initOldValue;
        
        /// <summary>
        /// Handlers are excluded from serialization so subscribers are not carried along with the
        /// object.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(params string[] properties) 
		{            
            if (!_isInitInProgress)
			{
				PropertyChanged.Raise(this, properties);
			}
        }

        /// <summary>
        /// Compares with object.Equals, so an equal value returns false without notifying. During
        /// init the field is still assigned but no event is raised. Extra names in properties are
        /// announced after the main one.
        /// </summary>
        protected bool SetProperty<T>(ref T value, T newValue, string property = null, params string[] properties)
        {
            if (Equals(value, newValue)) 
            {
                return false;
            }
            var oldValue = value;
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

        public void BeginInit(object oldValue = null)
        {
            _isInitInProgress = true;
            _initOldValue = oldValue;
        }

        /// <summary>
        /// Raises one event with a null property name, meaning all properties may have changed.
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
