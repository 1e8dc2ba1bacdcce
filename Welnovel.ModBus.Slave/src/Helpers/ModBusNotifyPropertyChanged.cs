using System;
using System.ComponentModel;

namespace Welnovel.ModBus.Slave.Helpers
{
    /// <summary>
    /// Base for observable parameters. Events are not serialized, so subscribers never travel with
    /// a copy.
    /// </summary>
    [Serializable]
    public abstract class ModBusNotifyPropertyChanged : INotifyPropertyChanged, ISupportInitialize
    {
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Выполняем события у указанных свойств
        /// </summary>
        /// <param name="properties">Список свойств или null - для всех свойств</param>
        protected void RaisePropertyChanged(params string[] properties)
        {
            PropertyChanged.Raise(this, properties);
        }

        [NonSerialized] private bool _isInitInProgress;
        [NonSerialized] private object _initOldValue;

        /// <summary>
        /// Установка значения
        /// </summary>
        /// <param name="value">Значение</param>
        /// <param name="newValue">Новое значение</param>
        /// <param name="property">Домашнее свойство</param>
        /// <param name="properties">Зависимые свойства</param>
        /// <returns>Если true - значения различны и выполнено событие</returns>
        protected bool SetProperty<T>(ref T value, T newValue,
            [System.Runtime.CompilerServices.CallerMemberName] string property = null, params string[] properties)
        {
            // Equal values change nothing and raise no event, and the method returns false.
            if (Equals(value, newValue)) return false;
            var oldValue = value;
            value = newValue;
            // During init the field is still assigned but no event is raised. EndInit then raises
            // one event for all properties.
            if (_isInitInProgress) return true;
            PropertyChanged.RaiseEx(this, oldValue, newValue, property);
            if (properties != null && properties.Length > 0)
                RaisePropertyChanged(properties);
            return true;
        }

        /// <summary>
        /// Взыов до события при старте
        /// </summary>
        public void BeginInit(object oldValue = null)
        {
            _isInitInProgress = true;
            _initOldValue = oldValue;
        }

        /// <summary>
        /// Выполнить событие
        /// </summary>
        public void EndInit(object newValue = null)
        {
            _isInitInProgress = false;
            // Property is null, which listeners read as "all properties changed".
            PropertyChanged.RaiseEx(this, _initOldValue, newValue);
        }

        /// <summary>
        /// Explicit interface version for designers and loaders, with no old or new value.
        /// </summary>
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
