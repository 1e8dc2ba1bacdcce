/*
 * Base class for change-notifying models. SetProperty assigns a backing field and raises an
 * ExPropertyChangedEventArgs carrying the old and new values, plus any extra property names.
 * Between BeginInit and EndInit those notifications are held back, and EndInit replaces them with
 * one all-properties notification.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Welnovel.AnalogTransmitter.Helpers
{
    [Serializable]
    public abstract class NotifyPropertyChanged : INotifyPropertyChanged, ISupportInitialize
    {
        /// <summary>
        /// Marked NonSerialized so subscribers are not carried along when the object is serialized.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

       
        /// <summary>
        /// Calls through here are not held back during init; only SetProperty checks the flag.
        /// </summary>
        protected void RaisePropertyChanged(params String[] properties)
        {
            PropertyChanged.Raise(this, properties);
        }

        protected Boolean SetProperty<T>(ref T value, T newValue, String property = null, params String[] properties)
        {
            // Returns false with no event when Object.Equals finds the value unchanged; during
            // init it still assigns and returns true but raises nothing.
            if (Object.Equals(value, newValue))
                return false;
            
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

        /// <summary>
        /// The same with the property named by a lambda (() => Name).
        /// </summary>
        protected Boolean SetProperty<T>(ref T value, T newValue, System.Linq.Expressions.Expression<Func<object>> property)
        {
            // A value-type property in the lambda arrives wrapped in a Convert node, e.g. () =>
            // Count for an int, so the node is unwrapped to reach the member name.
            var body = property.Body as System.Linq.Expressions.UnaryExpression;
            var member = (System.Linq.Expressions.MemberExpression)(body != null ? body.Operand : property.Body);
            return SetProperty(ref value, newValue, member.Member.Name);
        }

        private Boolean _isInitInProgress;

        public void BeginInit()
        {
            _isInitInProgress = true;
        }

        public void EndInit()
        {
            _isInitInProgress = false;
            // With no names, Raise sends a single notification with a null property name, which
            // means all properties.
            RaisePropertyChanged();
        }
    }
}
