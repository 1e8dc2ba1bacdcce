using Welnovel.Converter.Logger;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Properties;
using System;
using System.Diagnostics;
using System.Xml.Serialization;

namespace Welnovel.Panel.Common
{
    /// <summary>
    /// Параметр устройства/прибора.
    /// </summary>
    [Serializable]
    [DebuggerDisplay("{Id.DeviceId}[{Id.DeviceNumber}].{Id.ParamId}")]
    public class Param : DataErrorInfo, IIdentifiable<Id>, IComparable
    {
        /// <summary>
        /// Родительский прибор.
        /// </summary>
        private IInstrument _owner;

        /// <summary>
        /// ID параметра.
        /// </summary>
        protected Id _id;

        /// <summary>
        /// Информация о параметре.
        /// </summary>
        private ParamInfo _info;

        /// <summary>
        /// Назначенное значение.
        /// </summary>
        protected object _assigned;

        /// <summary>
        /// Измеренное значение.
        /// </summary>
        protected object _measured;

        /// <summary>
        /// Контролируемое значение.
        /// </summary>
        protected object _controlled;

        /// <summary>
        /// Счетчик.
        /// </summary>
        protected int _counter = -1;

        /// <summary>
        /// Declared but not read or written in the code shown.
        /// </summary>
        private int _nextCount;

        /// <summary>
        /// Флаг ошибки при приеме значения.
        /// </summary>
        protected bool _wrong;

        /// <summary>
        /// Допускаемое отклонение.
        /// </summary>
        protected object _allowableValue;

        private object _tag;
        private object _channel;

        public const string MetadataPropertyName = "Metadata";
        private object _metadata;
        
        public const string AssignedProp = "Assigned";
        public const string MeasuredProp = "Measured";
        public const string ControlledProp = "Controlled";
        public const string CounterProp = "Counter";
        public const string WrongProp = "Wrong";
        public const string AllowableValueProp = "AllowableValue";
        /// <summary>
        /// Unlike its neighbours this is a mutable static field, not a constant; IsRefParam raises
        /// change notifications under whatever value it holds at that moment.
        /// </summary>
        public static string IsRefParamPropertyName = "IsRefParam";
        public const string IsRefParamDummyPropertyName = "IsRefParamDummy";

        private string _comment;
        private bool _isReal;

        // Кое-что для onschedule компаратора
        private int _valuesCount;

        private int? _lastDelta;

        private int? _deviceNumberEx;
        private bool _isRefParamDummy;
        private bool _isRefParam;
        
        #region Public Properties

        /// <summary>
        /// Получает ID параметра.
        /// </summary>
        public Id Id
        {
            get { return _id; }
        }

        /// <summary>
        /// Родительский прибор.
        /// </summary>
        [XmlIgnore]
        [System.ComponentModel.Browsable(false)]
        public IInstrument Owner
        {
            get { return _owner; }
            set { _owner = value; }
        }

        /// <summary>
        /// Получает информацию о параметре.
        /// </summary>
        /// <remarks>
        /// Тут сеттер сделан основтельно, потому что критическое событие.
        /// В прочих полях на странице параметров используется как магнит для данных от прибора
        /// соответственно событие встает огромной гирляндой "транзитов".
        /// </remarks>
        /// <value>Информация о параметре.</value>
        public ParamInfo Info
        {
            get { return _info; }
            set
            {
                // дабл чек для того, чтобы не орать визардами + это мограция  на новый контекст
                var oldValue = _info;
                // Assigning an equal ParamInfo returns early, so no ParamInfoChanged fires and
                // Params does not re-index the parameter.
                if ((_info != null) && _info.Equals(value))
                    return;

                // The old value is captured before SetProperty so handlers can move their
                // subscriptions from the previous info to the new one.
                if (SetProperty(ref _info, value, "Info"))
                {
                    RaiseParamInfoChanged(this, oldValue);
                }
            }
        }
        
        /// <summary>
        /// Получает или задает назначенное значение.
        /// </summary>
        /// <value>Назначенное значение.</value>
        public virtual object Assigned
        {
            get { return _assigned; }
            set
            {
                try
                {
                    // Every incoming value is converted to the type declared by Info; Info must
                    // not be null or this throws. The change carries the old and new values.
                    var oldValue = _assigned;
                    _assigned = Info.ChangeType( value );
                    RaisePropertyChangedEx(oldValue, _assigned, AssignedProp);

                    var rangeInfo = Info as RangeInfo;
                    if (rangeInfo != null)
                    {
                        // For a RangeInfo the converted value is checked against Minimum and
                        // Maximum, and the error is set or cleared for Assigned; an out-of-range
                        // value is still stored.
                        SetError(!rangeInfo.Validate(_assigned), AssignedProp,
                           Properties.Resources.Param_Assigned_Validation, rangeInfo.Minimum, rangeInfo.Maximum);
                    }
                }
                catch (Exception)
                {
                    // Any failure, including a null Info or a failed conversion, is rethrown as a
                    // type mismatch naming device and parameter, and the original exception is
                    // dropped.
                    throw new Exception(string.Format("{0}.{1} - Несоответствие типов параминфо и реального", _id.DeviceId, _id.ParamId));
                }
            }
        }

        
        protected object _oldMEasured;
        
        /// <summary>
        /// Получает или задает измеренное значение.
        /// </summary>
        /// <value>Измеренное значение.</value>
        public virtual object Measured
        {
            get { return _measured; }

            set
            {
                // Keeps the previous reading so the change event can report both old and new
                // values.
                _oldMEasured = _measured;
                _measured = Info.ChangeType(value);
                // The new value is passed unconverted while _measured holds the converted one, so
                // listeners may receive a differently typed object.
                RaisePropertyChangedEx(_oldMEasured, value, MeasuredProp);
            }
        }




        /// <summary>
        /// Получает или задает контролируемое значение.
        /// </summary>
        /// <value>Контролируемое значение.</value>
        public virtual object Controlled
        {
            get { return _controlled; }

            // Conversion happens before SetProperty, so equality is judged on the converted value.
            set { SetProperty(ref _controlled, Info.ChangeType( value ), ControlledProp); }
        }

        /// <summary>
        /// Счетчик.
        /// </summary>
        public virtual int Counter
        {
            get { return _counter; }
            set
            {
                // PreviousCounter is updated on every assignment, even when SetProperty finds no
                // change.
                PreviousCounter = _counter;
                    SetProperty(ref _counter, value, CounterProp);
            }
        }

        public int PreviousCounter { get; private set; }

        /// <summary>
        /// Флаг ошибки при приеме значения.
        /// </summary>
        public virtual bool Wrong
        {
            get { return _wrong; }
            set
            {
                _wrong = value;
                RaisePropertyChanged(WrongProp);
            }
        }

        /// <summary>
        /// Получает или задает допускаемое отклонение.
        /// </summary>
        /// <value>Допускаемое отклонение.</value>
        public virtual object AllowableValue
        {
            get { return _allowableValue; }
            set { SetProperty(ref _allowableValue, value, AllowableValueProp); }
        }
        

        /// <summary>
        /// Служебная информация, прикрепленная к параметру.
        /// </summary>
        [XmlIgnore]
        [System.ComponentModel.Browsable(false)]
        public object Tag
        {
            get { return _tag;}
            set { SetProperty(ref _tag, value, "Tag"); }
        }

        [XmlIgnore]
        [System.ComponentModel.Browsable(false)]
        public object Channel
        {
            get { return _channel; }
            set { SetProperty(ref _channel, value, "Channel"); }
        }

        /// <summary>
        /// Служебная информация, прикрепленная к параметру.
        /// </summary>
        [XmlIgnore]
        [System.ComponentModel.Browsable(false)]
        public object Metadata
        {
            get { return _metadata; }
            set { SetProperty(ref _metadata, value, MetadataPropertyName); }
        }

        /// <summary>
        /// Коментарий.
        /// </summary>
        public string Comment
        {
            get { return _comment; }
            set { SetProperty(ref _comment, value, "Comment"); }
        }

        /// <summary>
        /// Признак того, что параметр существует в реальности.
        /// </summary>
        public bool IsReal
        {
            get { return _isReal; }
            set { SetProperty(ref _isReal, value, "IsReal"); }
        }

        public bool IsRefParamDummy
        {
            get { return _isRefParamDummy; }
            set { SetProperty(ref _isRefParamDummy, value, IsRefParamDummyPropertyName); }
        }

        public bool IsRefParam
        {
            get { return _isRefParam; }
            set { SetProperty(ref _isRefParam, value, IsRefParamPropertyName); }
        }

        /// <summary>
        /// Номер прибора.
        /// </summary>
        [XmlIgnore]
        public int? DeviceNumberEx
        {
            get { return _deviceNumberEx; }
            set { SetProperty(ref _deviceNumberEx, value, "DeviceNumberEx"); }
        }

    
        #endregion Public Properties

        #region Constructor(s)

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="Param"/>.
        /// </summary>
        /// <param name="deviceId">ID устройства.</param>
        /// <param name="deviceNumber">Номер устройства.</param>
        /// <param name="paramId">ID параметра.</param>
        /// <param name="infos">Информации о параметре.</param>
        /// <param name="owner">Прибор-владелец параметра.</param>
        public Param(string deviceId, int deviceNumber, string paramId, ParamInfos infos, IInstrument owner = null)
        {
            _owner = owner;
            _id = new Id(deviceId, deviceNumber, paramId);
            // A parameter unknown to the catalogue gets a fallback info in category New, named by
            // its paramId, so Info is never null after construction.
            _info = infos[deviceId, paramId] ?? new ParamInfo(deviceId, paramId, new DeviceInfo(deviceId, DeviceCategory.New, null))
            {
                Name = paramId
            };
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="Param"/>.
        /// </summary>
        /// <param name="deviceId">ID устройства.</param>
        /// <param name="deviceNumber">Номер устройства.</param>
        /// <param name="paramId">ID параметра.</param>
        /// <param name="info">Информация о параметре.</param>
        /// <param name="owner">Прибор-владелец параметра.</param>
        public Param(string deviceId, int deviceNumber, string paramId, ParamInfo info, IInstrument owner = null)
        {
            _owner = owner;
            _id = new Id(deviceId, deviceNumber, paramId);
            // Same fallback as above when no info is supplied.
            _info = info ?? new ParamInfo(deviceId, paramId, new DeviceInfo(deviceId, DeviceCategory.New, null))
            {
                Name = paramId
            };
        }
        
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="Param"/> по другому <paramref name="param"/>.
        /// </summary>
        /// <param name="param">Параметр, по которому инициализируется клон.</param>
        public Param(Param param)
        {
            // Info is set first because the setters below convert through Info.ChangeType. Owner
            // is not copied and stays null.
            _info = param.Info;
            _id = new Id(param.Id.DeviceId, param.Id.DeviceNumber, param.Id.ParamId);
            // Virtual setters run here, so a derived class's overrides execute during base
            // construction before its own constructor body.
            Measured = param.Measured;
            Controlled = param.Controlled;
            Assigned = param.Assigned;
            Wrong = param.Wrong;
            AllowableValue = param.AllowableValue;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Orders parameters of the same device by number, using DeviceNumberEx when set;
        /// everything else, including equal numbers, is ordered by Info.OrderNumber. A non-Param
        /// object sorts first.
        /// </summary>
        int IComparable.CompareTo(object obj)
        {
            var second = obj as Param;

            if (second == null)
                return 1;

            int firstDevId, secondDevId;
            firstDevId = DeviceNumberEx ?? (Id).DeviceNumber;
            secondDevId = second.DeviceNumberEx ?? second.Id.DeviceNumber;

            // Example: DeviceId "P" with numbers 1 and 2 compare by number, 1 before 2; different
            // device ids fall through to OrderNumber.
            if (((Id).DeviceId == second.Id.DeviceId) && (firstDevId != secondDevId))
                return firstDevId.CompareTo(secondDevId);

            return Info.OrderNumber.CompareTo(second.Info.OrderNumber);
        }

        /// <summary>
        /// Строковое представление параметра.
        /// </summary>
        /// <returns>
        /// Строка, описывающая данный объект.
        /// </returns>
        public override string ToString()
        {
            return string.Format("{0}-{1} {2} Type={3}", Id.DeviceId, Id.DeviceNumber, Id.ParamId, Info.Type);
        }

        #endregion

        #region Events
        /// <summary>
        /// Событие изменения.
        /// </summary>
        public event Action<Param, ParamInfo> ParamInfoChanged;
        /// <summary>
        /// Raised only from the Info setter, after the new info is stored; receives the previous
        /// info.
        /// </summary>
        protected internal virtual void RaiseParamInfoChanged(Param sender, ParamInfo oldValue)
        {
            var handler = ParamInfoChanged;
            if (handler != null)
            {
                handler(sender, oldValue);
            }
        }

        /// <summary>
        /// Lets Params repropagate a ParamInfo property change as a Measured change so bindings
        /// refresh.
        /// </summary>
        internal void RaiseChanged()
        {
            RaisePropertyChanged(MeasuredProp);
        }
        #endregion Events
    }
}
