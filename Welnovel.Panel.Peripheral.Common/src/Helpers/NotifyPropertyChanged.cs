using System.ComponentModel;
using System;
using System.Xml.Serialization;

namespace Welnovel.Panel.Peripheral.Common.Helpers
{
    /// <summary>
    /// The abstract base class provides a possibility to handle changing of it properties.
    /// Класс обеспечивает возможность обработки изменения свойств класса его наследников.
    /// </summary>
    [Serializable]
    [XmlType("PeripheryCommonNotifyPropertyChanged")]
    public abstract class NotifyPropertyChanged : INotifyPropertyChanged, ISupportInitialize
    {
        /// <summary>
        /// Идет пакетная инициализация свойств.
        /// </summary>
        [NonSerialized]
        private bool _isInitInProgress;

        /// <summary>
        /// Значение property, для которого производится инициализация при считывании сериализованного представления.
        /// </summary>
        [NonSerialized]
        private object _initOldValue;

        /// <summary>
        /// Raise event for a set of properties.
        /// This method used when object has a complex properties.
        /// </summary>
        /// <param name="properties">The list of properties.</param>
        protected void RaisePropertyChanged(params string[] properties)
        {
            PropertyChanged.Raise(this, properties);
        }

        /// <summary>
        /// This method is used for assignment values to property with a check for actual changing and raise event.
        /// </summary>
        /// <typeparam name="T">The type the property.</typeparam>
        /// <param name="value">Начальное значение.</param>
        /// <param name="newValue">The new value for assignment.</param>
        /// <param name="property">The property name.</param>
        /// <param name="properties">Other raised proeprties with property.</param>
        /// <returns>Логическое значение, true если значение property changed and event raised.</returns>
        protected bool SetProperty<T>(ref T value, T newValue, string property = null,
            params string[] properties)
        {
            // This is the static object.Equals, so two nulls count as equal and the overridden
            // Equals is used; an unchanged value returns false and raises nothing.
            if (Equals(value, newValue))
            {
                return false;
            }

            var old = value;
            value = newValue;

            // During batch initialization the field still changes, but no events are raised;
            // EndInit raises one event for the whole batch instead.
            if (!_isInitInProgress)
            {
                // The named property is raised first with its old and new values, then each
                // dependent name as a plain event.
                PropertyChanged.RaiseEx(this, old, newValue, property);
                if (properties != null && properties.Length > 0)
                {
                    RaisePropertyChanged(properties);
                }
            }

            return true;
        }

        /// <summary>
        /// Инициализировать пакетное изменение свойств.
        /// В режиме инициализации события не генерируются.
        /// </summary>
        /// <param name="oldValue">Property vaue before initialization (may be used in EndInit event).</param>
        public void BeginInit(object oldValue = null)
        {
            // Calls do not nest: a second BeginInit overwrites the stored old value, and the first
            // EndInit turns events back on.
            _isInitInProgress = true;
            _initOldValue = oldValue;
        }

        /// <summary>
        /// Завершить пакетное изменение значений свойств.
        /// </summary>
        /// <param name="newValue">Значение, после которого инициализация квойства завершена.</param>
        public void EndInit(object newValue = null)
        {
            _isInitInProgress = false;
            // The property name is null, so listeners read this as every property changed; the old
            // value is the one given to BeginInit.
            PropertyChanged.RaiseEx(this, _initOldValue, newValue);
        }

        /// <summary>
        /// The interface calls pass no values, so this EndInit reports null as both the old and the
        /// new value.
        /// </summary>
        void ISupportInitialize.BeginInit()
        {
            BeginInit();
        }

        void ISupportInitialize.EndInit()
        {
            EndInit();
        }
        #region INotifyPropertyChanged Члены

        /// <summary>Событие изменения свойства.</summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
