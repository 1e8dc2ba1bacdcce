// ReSharper disable CheckNamespace

namespace Welnovel.AnalogTransmitter
// ReSharper restore CheckNamespace
{

    using System;
    using System.Xml.Serialization;

    /// <summary>
    /// Аналоговый вход
    /// </summary>
    [Serializable]
    public class AnalogDeviceChannel : ChannelBase,IRefreshableChannel
    {
        /// <summary>
        /// Диапазон
        /// </summary>
        private InputAnalogRange _range;

        /// <summary>
        /// Состояние входа
        /// </summary>
        private bool _isEnabled;

        /// <summary>
        /// Входной сигнал
        /// </summary>
        private double _value;

        /// <summary>
        /// Значение
        /// </summary>
        private double _outValue;

        /// <summary>
        /// Устройство, к которому принадлежит выходной канал
        /// </summary>
        private IE12Device _device;

        /// <summary>
        /// Тип управляющей команды
        /// </summary>
        private DigitalChannelCommandType _commandType;

        private double _diapasonMin;

        private double _diapasonMax;

        /// <summary>
        /// Диапазон
        /// </summary>
        [XmlIgnore]
        public InputAnalogRange Range
        {
            get
            {
                return _range;
            }
            set
            {
                _range = value;
                RaisePropertyChanged("Range");
            }
        }

        /// <summary>
        /// Состояние входа
        /// </summary>
        [XmlIgnore]
        public bool IsEnabled
        {
            get
            {
                return _isEnabled;
            }
            set
            {
                _isEnabled = value;
                // With no device the field changes but no PropertyChanged is raised and nothing is
                // written to the module.
                if (Device == null)
                {
                    return;
                }
                Device.E12.SetAnalogChannelInputIsActive(Number, value);
                RaisePropertyChanged("IsEnabled");
            }
        }

        /// <summary>
        /// Входной сигнал
        /// </summary>
        [XmlIgnore]
        public double Value
        {
            get { return _value; }
            set
            {
                // The raw value is stored first, then scaled, then the extremes are updated from
                // the scaled value, so MinValue and MaxValue are always in the output range.
                SetProperty(ref _value, value, () => Value);
                CalcOutValue(value);
                CalcMinMax(OutValue);
            }
        }

        /// <summary>
        /// NaN marks "no sample yet"; CalcMinMax replaces it with the first scaled value.
        /// </summary>
        private double _minValue = double.NaN;
        /// <summary>
        /// Минимальное значение
        /// </summary>
        public double MinValue
        {
            get { return _minValue; }
            set { SetProperty(ref _minValue, value, MinValuePropertyName); }
        }

        /// <summary>
        /// Свойство "Минимальное значение"
        /// </summary>
        public static string MinValuePropertyName = "MinValue";

        private double _maxValue = double.NaN;

        /// <summary>
        /// Максимальное значение
        /// </summary>
        public double MaxValue
        {
            get { return _maxValue; }
            set { SetProperty(ref _maxValue, value, MaxValuePropertyName); }
        }

        /// <summary>
        /// Свойство "Максимальное значение"
        /// </summary>
        public static string MaxValuePropertyName = "MaxValue";

        private DateTime _minMaxStartTime = DateTime.Now;

        /// <summary>
        /// Время начала отслеживания экстремумов
        /// </summary>
        public DateTime MinMaxStartTime
        {
            get { return _minMaxStartTime; }
            set { SetProperty(ref _minMaxStartTime, value, MinMaxStartTimePropertyName); }
        }

        /// <summary>
        /// Свойство "Время начала отслеживания экстремумов"
        /// </summary>
        public static string MinMaxStartTimePropertyName = "MinMaxStartTime";

        /// <summary>
        /// Сбросить минимальное и максимальное значения
        /// </summary>
        public void ResetMinMax()
        {
            // Both extremes restart at the current scaled value, not NaN, so the next sample only
            // widens them from there.
            MinValue = OutValue;
            MaxValue = OutValue;
            MinMaxStartTime = DateTime.Now;
        }

        /// <summary>
        /// Linear map of the current input onto DiapasonMin..DiapasonMax. With 4-20 mA and a 0..100
        /// range, 12 mA gives (12-4)/16*100 = 50; any other range is treated as 0-20 mA.
        /// </summary>
        private void CalcOutValue(double value)
        {
            var min = Range == InputAnalogRange.mA420 || Range == InputAnalogRange.mA420BurnOut ? 4 : 0;
            var max = 20;
            // Readings outside the current range extrapolate beyond the limits; for example 2 mA
            // on 4-20 mA with 0..100 gives -12.5.
            OutValue = ((value - min) / (max - min) * (DiapasonMax - DiapasonMin)) + DiapasonMin;
        }

        private void CalcMinMax(double value)
        {
            // Seeding from NaN is needed because Math.Min and Math.Max return NaN when either
            // argument is NaN.
            if (double.IsNaN(MinValue))
            {
                MinValue = value;
            }
            if (double.IsNaN(MaxValue))
            {
                MaxValue = value;
            }
            MinValue = Math.Min(value, MinValue);
            MaxValue = Math.Max(value, MaxValue);
        }

        /// <summary>
        /// Имя свойства "Значение"
        /// </summary>
        public static string OutValuePropertyName = "OutValue";

        /// <summary>
        /// Выходное значение
        /// </summary>
        [XmlIgnore]
        public double OutValue
        {
            get
            {
                return _outValue;
            }
            set
            {
                SetProperty(ref _outValue, value, OutValuePropertyName);               
            }
        }

        /// <summary>
        /// Устройство, к которому принадлежит выходной канал
        /// </summary>
        [XmlIgnore]
        internal IE12Device Device
        {
            get
            {
                return _device;
            }
            set
            {
                SetProperty(ref _device, value, () => Device);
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
                SetProperty(ref _commandType, value, () => CommandType);
            }
        }

        /// <summary>
        /// Нижний предел диапазона выходного значения
        /// </summary>
        public double DiapasonMin
        {
            get
            {
                return _diapasonMin;
            }
            set
            {
                SetProperty(ref _diapasonMin, value, () => DiapasonMin);
            }
        }

        /// <summary>
        /// Верхний предел диапазона выходного значения
        /// </summary>
        public double DiapasonMax
        {
            get
            {
                return _diapasonMax;
            }
            set
            {
                SetProperty(ref _diapasonMax, value, () => DiapasonMax);
            }
        }

        /// <summary>
        /// Передать последнее значение провайдер
        /// </summary>
        /// <param name="value">значение</param>
        public override void SetLastValue(double value)
        {
        }

        /// <summary>
        /// Обновление состояния
        /// </summary>
        public void Refresh()
        {
            if (Device == null || Device.E12 == null)
            {
                return;
            }
            // Range is read before Value so the new reading is scaled with the current range.
            Range = (InputAnalogRange)Device.E12.GetAnalogChannelInputRange(Number);
            Value = Device.E12.GetAnalogInputValue(Number);
            // The field is set directly to avoid the setter writing the state back to the module.
            _isEnabled = Device.E12.GetAnalogChannelInputIsActive(Number);
            RaisePropertyChanged("IsEnabled");
        }
    }
}
