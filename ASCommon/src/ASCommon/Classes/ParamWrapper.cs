using System;
using Welnovel.Common.CadrWrapper;

namespace ASCommon.Classes {
    /// <summary>
    /// Обёртка конкретной реализации интерфейса <see cref="IParameter"/> (используется для Js).
    /// </summary>
    public class ParamWrapper : IParameter {
        /// <summary>
        /// Обработчик получения значения.
        /// </summary>
        private readonly Func<object> _getter;
        
        /// <summary>
        /// Обработчик изменения значения.
        /// </summary>
        private readonly Action<object> _setter;


        /// <summary>
        /// Идентификатор параметра.
        /// </summary>
        public int Id { get; private set; }

        /// <summary>
        /// Значение параметра.
        /// </summary>
        public object ObjectValue {
            // No value is stored here. Every read and write goes straight to the delegates given
            // at construction, so a null getter or setter fails only on first use.
            get { return _getter(); }
            set { _setter(value); }
        }

        /// <summary>
        /// Конструктор обёртки конкретной реализации интерфейса <see cref="IParameter"/> (используется для Js).
        /// </summary>
        /// <param name="id">Идентификатор параметра.</param>
        /// <param name="getter">Обработчик получения значения.</param>
        /// <param name="setter">Обработчик изменения значения.</param>
        public ParamWrapper(Enum id, Func<object> getter, Action<object> setter) {
            _getter = getter;
            _setter = setter;
            // Boxing and unboxing to int only works for enums whose underlying type is int. Any
            // other underlying type throws InvalidCastException.
            Id = (int)(object)id;
        }
    }
}
