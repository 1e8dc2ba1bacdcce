/*
 * Digital channel of a DigitalDevice. It drives its output DigOut by checking the provider's
 * latest value against ScaleMin and ScaleMax, relative to NormalState. DigInput is set by the
 * owning device's input poll and handed to the input processor. Refresh reads the output and
 * power-on states back from the device without writing them again. State changes are recorded
 * through DigitalChannelLog.
 */
namespace Welnovel.AnalogTransmitter
{
    using DigitalInputPlugins;
    using Logs;

    using System;
    using System.Xml.Serialization;

    /// <summary>
    /// Цифровой визуальный канал
    /// </summary>
    [Serializable]
    public partial class DigitalDeviceChannel :ChannelBase, IRefreshableChannel
    {
        private bool _digInput;
        private DigitalChannelCommandType _commandType;
        private double _signalValue;

        /// <summary>
        /// Constant holding "WM_TRANSMITTER"; no other code in this class uses it.
        /// </summary>
        private const string Message = "WM_TRANSMITTER";

        /// <summary>
        /// Состояние выхода
        /// </summary>
        [XmlIgnore]
        public bool DigOut
        {
            get
            {
                return _digOut;
            }
            set
            {
                // The log entry is written only when the value changes.
                if (SetProperty(ref _digOut, value, () => DigOut))
                {
                    DigitalChannelLog.Log(this);
                }

                // The state is still sent to the device on every assignment, so each SetLastValue
                // call writes the output again when a device is attached.
                if (Device == null)
                {
                    return;
                }
                Device.E12.SetDigitalChannelState(Number,value);
            }
        }

        /// <summary>
        /// Максимальное значение измеряемого канала
        /// </summary>
        public override double ScaleMax
        {
            get
            {
                return base.ScaleMax;
            }
            set
            {
                // An unchanged bound does nothing. A new bound checks the last signal again, so
                // DigOut follows the new range at once.
                if (base.ScaleMax.Equals(value))
                {
                    return;
                }
                base.ScaleMax = value;
                SetLastValue(SignalValue);
            }
        }

        /// <summary>
        /// Минимальное значение измеряемого канала
        /// </summary>
        public override double ScaleMin
        {
            get
            {
                return base.ScaleMin;
            }
            set
            {
                if (base.ScaleMin.Equals(value))
                {
                    return;
                }
                base.ScaleMin = value;
                SetLastValue(SignalValue);
            }
        }

        /// <summary>
        /// The constructor assigns this same value again. Because the setter looks up the plugin
        /// whether or not the value changed, that assignment is what creates the initial processor.
        /// </summary>
        private string _digitalInputPluginId = @"CommandPlugin";

        /// <summary>
        /// Конструктор
        /// </summary>
        public DigitalDeviceChannel()
        {
            DigitalInputPluginId = "CommandPlugin";
        }

        /// <summary>
        /// Имя свойсва "Состояние в отключённом состоянии"
        /// </summary>
        public const string NormalStatePropertyName = "NormalState";

        private bool _normalState;

        /// <summary>
        /// Состояние в отключённом состоянии
        /// </summary>
        public bool NormalState
        {
            get
            {
                return _normalState;
            }
            set
            {
                // A change is logged; the power-on value is sent to the device when one is
                // attached, and the output is then checked again against the new NormalState.
                if (SetProperty(ref _normalState, value, NormalStatePropertyName))
                {
                    DigitalChannelLog.Log(this);
                }

                if (Device != null)
                {
                    Device.E12.SetDigitalChannelPowerOnValue(Number, value);
                }

                SetLastValue(SignalValue);
            }
        }

      

        /// <summary>
        /// Состояние входа
        /// </summary>
        [XmlIgnore]
        public bool DigInput
        {
            get
            {
                return _digInput;
            }
            set
            {
                // Logging and processor input happen only on an actual change, so the 100 ms poll
                // does not repeat them for a steady input.
                if (SetProperty(ref _digInput, value, () => DigInput))
                {
                    DigitalChannelLog.Log(this);

                    DigitalInputProcessor?.SetInputValue(value, this);
                }
            }
        }

        private IE12Device _device;

        /// <summary>
        /// Устройство, к которому принадлежит выходной канал
        /// </summary>
        [XmlIgnore]
        internal IE12Device Device
        {
            // Keeps the list of devices that is saved to and loaded from XML, and starts a timer
            // in the constructor that checks every 10 seconds that each device is connected. When
            // any check fails it broadcasts the window message "WM_TransmitterConnectionError".
            // Initialize walks the channels of the analog devices and starts each channel's data
            // provider.
            get
            {
                return _device;
            }
            set
            {
                // The device is stored without a change notification, and a log entry is written
                // only when a device is attached.
                _device = value;
                if (value != null)
                {
                    DigitalChannelLog.Log(this);
                }
            }
        }

        /// <summary>
        /// Тип управляющей команды
        /// </summary>
        public DigitalChannelCommandType CommandType
        {
            get
            {
                return _commandType;
            }
            set
            {
                _commandType = value;
                RaisePropertyChanged("CommandType");
            }
        }

        /// <summary>
        /// Сигнал
        /// </summary>
        [XmlIgnore]
        public double SignalValue
        {
            get
            {
                return _signalValue;
            }
            set
            {
                _signalValue = value;
                RaisePropertyChanged("SignalValue");
                DigitalChannelLog.Log(this);
            }
        }

        /// <summary>
        /// Передать значение провайдера
        /// </summary>
        /// <param name="value">значение</param>
        public override void SetLastValue(double value)
        {
            // A NaN value counts as 0. Values outside the inclusive range [ScaleMin, ScaleMax] set
            // DigOut to the opposite of NormalState. For example, with range 0 to 10 and
            // NormalState false, 12 gives DigOut true, while 10 and 5 give false. With the default
            // range 0 to 0.001, any negative value or value above 0.001 counts as outside.
            SignalValue = double.IsNaN(value)?0:value;
            if (SignalValue > ScaleMax || SignalValue < ScaleMin)
            {
                DigOut = !NormalState;
            }
            else
            {
                DigOut = NormalState;
            }
            
        }

        /// <summary>
        /// Обновление состояния
        /// </summary>
        public void Refresh()
        {
            // With no device the output counts as off. The field is written directly, not through
            // DigOut, so reading the state never sends it back to the device.
            var active = Device != null && Device.E12.GetDigitalChannelOutState(Number);
            var x = !_digOut.Equals(active);
            _digOut = active;
            // The output change is logged and notified only when the state read back differs from
            // the stored one.
            if (x)
            {
                DigitalChannelLog.Log(this);
                RaisePropertyChanged("DigOut");
            }
            // The power-on value is also read back directly, but its notification is raised on
            // every refresh.
            _normalState = Device != null && Device.E12.GetDigitalChannelPowerOnValue(Number);
            RaisePropertyChanged(NormalStatePropertyName);
        }
    }
}
