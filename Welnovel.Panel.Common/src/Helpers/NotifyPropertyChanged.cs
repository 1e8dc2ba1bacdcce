/*
 * Base for objects that report property changes. SetProperty stores a new value only when it
 * differs by Equals. It then raises a PropertyChangedEventArgsEx carrying the old and new values,
 * followed by plain events for any dependent names. Between BeginInit and EndInit, SetProperty
 * still assigns but raises nothing. EndInit then raises one event with no property name, which
 * listeners treat as a change of all properties.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Xml.Serialization;

namespace Welnovel.Panel.Common.Helpers
{
    [Serializable]
    [XmlType("PanelNotifyPropertyChanged")]
    public abstract class NotifyPropertyChanged : INotifyPropertyChanged, ISupportInitialize
    {
        protected void RaisePropertyChanged(params string[] properties)
        {
            PropertyExtension.Raise(PropertyChanged, this, properties);
        }

        protected void OnPropertyChanged(string propertyName)
        {
            RaisePropertyChanged(propertyName);
        }

        protected void RaisePropertyChangedEx(object oldValue, object newValue, string property = null)
        {
            PropertyExtension.RaiseEx(PropertyChanged, this, oldValue, newValue, property);
        }

        /// <summary>
        /// Returns true whenever the field changed, even when init mode suppressed the events.
        /// </summary>
        protected bool SetProperty<T>(ref T value, T newValue, [System.Runtime.CompilerServices.CallerMemberName] string property = null, params string[] properties)
        {
            if (Equals(value, newValue))
            {
                return false;
            }
            var oldValue = value;
            value = newValue;

            if (!_isInitInProgress)
            {
                PropertyExtension.RaiseEx(PropertyChanged, this, oldValue, newValue, property);
                if (properties != null && properties.Length > 0)
                {
                    RaisePropertyChanged(properties);
                }
            }
            return true;
        }

        /// <summary>
        /// The property is named by an expression, as in SetProperty(ref _index, value, () => Index).
        /// </summary>
        protected bool SetProperty<T>(ref T value, T newValue, Expression<Func<T>> property, params string[] properties)
        {
            // The lambda body must be a member access, as () => Index gives "Index"; any other
            // body throws InvalidCastException.
            return SetProperty(ref value, newValue, ((MemberExpression)property.Body).Member.Name, properties);
        }

        /// <summary>
        /// Also raises the properties that depend on it, as in SetProperty(ref _status, value, () => Status, () => IsBusy).
        /// </summary>
        protected bool SetProperty<T>(ref T value, T newValue, Expression<Func<T>> property, Expression<Func<object>> dependent)
        {
            // A value-type dependent such as () => IsBusy is boxed to object, so its body is a
            // Convert node whose operand holds the member.
            return SetProperty(ref value, newValue, property, ((MemberExpression)(dependent.Body is UnaryExpression u ? u.Operand : dependent.Body)).Member.Name);
        }

        protected void RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            RaisePropertyChanged(((MemberExpression)property.Body).Member.Name);
        }

        public void BeginInit(object oldValue = null)
        {
            // There is no nesting count, so the first EndInit ends init mode even after several
            // BeginInit calls.
            _isInitInProgress = true;
            _initOldValue = oldValue;
        }

        public void EndInit(object newValue = null)
        {
            _isInitInProgress = false;
            // This event is raised even without a prior BeginInit.
            PropertyExtension.RaiseEx(PropertyChanged, this, _initOldValue, newValue);
        }

        void ISupportInitialize.BeginInit()
        {
            BeginInit();
        }

        void ISupportInitialize.EndInit()
        {
            EndInit();
        }

        /// <summary>
        /// NonSerialized keeps subscribers and init state out of serialized copies.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        [NonSerialized]
        private bool _isInitInProgress;
        [NonSerialized]
        private object _initOldValue;
    }
}
