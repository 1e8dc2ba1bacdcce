using System;
using Welnovel.Panel.Common.Primitives;

namespace Welnovel.Panel.Common
{
    /// <summary>
    /// Параметр устройства/прибора.
    /// </summary>
    public class AdjustableParam : Param, IDisposable
    {
        /// <summary>
        /// Получатель назначенного значения.
        /// </summary>
        private Func<object> _assignedGetter;

        /// <summary>
        /// Установщик назначенного значения.
        /// </summary>
        private Action<object> _assignedSetter;

        /// <summary>
        /// Получатель измеренного значения.
        /// </summary>
        private Func<object> _measuredGetter;

        /// <summary>
        /// Установщик измеренного значения.
        /// </summary>
        private Action<object> _measuredSetter;

        /// <summary>
        /// Получатель контролируемого значения.
        /// </summary>
        private Func<object> _controlledGetter;

        /// <summary>
        /// Установщик контролируемого значения.
        /// </summary>
        private Action<object> _controlledSetter;

        /// <summary>
        /// Получатель счетчика.
        /// </summary>
        private Func<int> _counterGetter;

        /// <summary>
        /// Установщик счетчика.
        /// </summary>
        private Action<int> _counterSetter;

        /// <summary>
        /// Получатель флага ошибки при приеме значения.
        /// </summary>
        private Func<bool> _wrongGetter;

        /// <summary>
        /// Установщик флага ошибки при приеме значения.
        /// </summary>
        private Action<bool> _wrongSetter;

        #region Public Methods

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="AdjustableParam"/>.
        /// </summary>
        /// <param name="deviceId">ID устройства.</param>
        /// <param name="deviceNumber">Номер устройства.</param>
        /// <param name="paramId">ID параметра.</param>
        /// <param name="infos">Информации о параметре.</param>
        /// <param name="owner">Родительский инструмент.</param>
        public AdjustableParam(string deviceId, int deviceNumber, string paramId, ParamInfos infos, IInstrument owner) :
            base(deviceId, deviceNumber, paramId, infos, owner)
        {
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="AdjustableParam"/>.
        /// </summary>
        /// <param name="deviceId">ID устройства.</param>
        /// <param name="deviceNumber">Номер устройства.</param>
        /// <param name="paramId">ID параметра.</param>
        /// <param name="info">Информация о параметре.</param>
        /// <param name="owner">Родительский инструмент.</param>
        public AdjustableParam(string deviceId, int deviceNumber, string paramId, ParamInfo info, IInstrument owner) :
            base(deviceId, deviceNumber, paramId, info, owner)
        {

        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="AdjustableParam"/> по другому <paramref name="param"/>.
        /// </summary>
        /// <param name="param">Параметр, по которому инициализируется клон.</param>
        public AdjustableParam(Param param) : base(param)
        {
        }




        #endregion


        #region Public Properties

        /// <summary>
        /// Получает или задает назначенное значение.
        /// </summary>
        /// <value>Назначенное значение.</value>
        public override object Assigned
        {
            // Reads go through a replaceable getter; by default it returns the base field with no
            // conversion.
            get { return AssignedGetter.Invoke(); }
            set
            {
                // Unlike the base setter, this performs no type conversion or range validation
                // unless the installed setter does.
                AssignedSetter.Invoke(value);
                // Change notification is raised unconditionally, even when the value is unchanged.
                RaisePropertyChanged(AssignedProp);
            }
        }

        /// <summary>
        /// Получатель назначенного значения.
        /// </summary>
        /// <value>Получатель назначенного значения.</value>
        public Func<object> AssignedGetter
        {
            // A null getter falls back to the base field, so assigning null restores default
            // behaviour.
            get { return _assignedGetter ?? (() => _assigned); }
            set { _assignedGetter = value; }
        }

        /// <summary>
        /// Установщик назначенного значения.
        /// </summary>
        /// <value>Установщик назначенного значения.</value>
        public Action<object> AssignedSetter
        {
            // The default setter stores the value raw into the base field.
            get { return _assignedSetter ?? (o => _assigned = o); }
            set { _assignedSetter = value; }
        }

        /// <summary>
        /// Получает или задает измеренное значение.
        /// </summary>
        /// <value>Измеренное значение.</value>
        public override object Measured
        {
            get { return MeasuredGetter.Invoke(); }
            set
            {
                // The base class keeps the old reading for its event; this path does not update it
                // and raises a plain change event.
                MeasuredSetter.Invoke(value);
                RaisePropertyChanged(MeasuredProp);
            }
        }

        /// <summary>
        /// Получатель измеренного значения.
        /// </summary>
        /// <value>Получатель измеренного значения.</value>
        public Func<object> MeasuredGetter
        {
            get { return _measuredGetter ?? (() => _measured); }
            set { _measuredGetter = value; }
        }

        /// <summary>
        /// Установщик измеренного значения.
        /// </summary>
        /// <value>Установщик измеренного значения.</value>
        public Action<object> MeasuredSetter
        {
            get { return _measuredSetter ?? (o => _measured = o); }
            set { _measuredSetter = value; }
        }

        /// <summary>
        /// Счетчик.
        /// </summary>
        public override int Counter
        {
          // The default getter returns the base field; base Counter bookkeeping such as
          // PreviousCounter is not updated here.
          get { return CounterGetter.Invoke(); }

          set
          {
              // Unlike the base setter, this does not update PreviousCounter.
              CounterSetter.Invoke(value);
              RaisePropertyChanged(CounterProp);
          }
        }

        /// <summary>
        /// Получатель счетчика.
        /// </summary>
        /// <value>Получатель счетчика.</value>
        public Func<int> CounterGetter
        {
          // A null getter falls back to the base counter field.
          get { return _counterGetter ?? (() => _counter); }
          set { _counterGetter = value; }
        }

        /// <summary>
        /// Установщик счетчика.
        /// </summary>
        /// <value>Установщик счетчика.</value>
        public Action<int> CounterSetter
        {
          get { return _counterSetter ?? (o => _counter = o); }
          set { _counterSetter = value; }
        }

        /// <summary>
        /// Получает или задает контролируемое значение.
        /// </summary>
        /// <value>Контролируемое значение.</value>
        public override object Controlled
        {
            get { return ControlledGetter.Invoke(); }
            set
            {
                // Stored without conversion through Info unless the installed setter converts it.
                ControlledSetter.Invoke(value);
                RaisePropertyChanged(ControlledProp);
            }
        }

        /// <summary>
        /// Получатель контролируемого значения.
        /// </summary>
        /// <value>Получатель контролируемого значения.</value>
        public Func<object> ControlledGetter
        {
            get { return _controlledGetter ?? (() => _controlled); }
            set { _controlledGetter = value; }
        }

        /// <summary>
        /// Установщик контролируемого значения.
        /// </summary>
        /// <value>Установщик контролируемого значения.</value>
        public Action<object> ControlledSetter
        {
            get { return _controlledSetter ?? (o => _controlled = o); }
            set { _controlledSetter = value; }
        }

        /// <summary>
        /// Флаг ошибки при приеме значения.
        /// </summary>
        public override bool Wrong
        {
            get { return WrongGetter.Invoke(); }
            set
            {
                WrongSetter.Invoke(value);
                RaisePropertyChanged(WrongProp);
            }
        }

        /// <summary>
        /// Получатель флага ошибки при приеме значения.
        /// </summary>
        /// <value>Получатель флага ошибки при приеме значения.</value>
        public Func<bool> WrongGetter
        {
            // A null getter falls back to the base flag field.
            get { return _wrongGetter ?? (() => _wrong); }
            set { _wrongGetter = value; }
        }

        /// <summary>
        /// Установщик флага ошибки при приеме значения.
        /// </summary>
        /// <value>Установщик флага ошибки при приеме значения.</value>
        public Action<bool> WrongSetter
        {
            get { return _wrongSetter ?? (o => _wrong = o); }
            set { _wrongSetter = value; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Освобождение параметра от привязок.
        /// </summary>
        public void Dispose()
        {
            // Resets each accessor to null, which restores field-backed defaults rather than
            // disabling the property. Counter accessors are left as they are.
            AssignedGetter = null;
            AssignedSetter = null;
            ControlledGetter = null;
            ControlledSetter = null;
            MeasuredGetter = null;
            MeasuredSetter = null;
            WrongGetter = null;
            WrongSetter = null;
        }

        /// <summary>
        /// Вызвать событие изменения свойства из других сборок.
        /// </summary>
        /// <param name="propertyName">Имя свойства.</param>
        public void NotifyParamPropertyChanged(params string[] propertyName)
        {
            // Lets code outside this class raise change events for any property names given.
            RaisePropertyChanged(propertyName);
        }


        #endregion
    }
}
