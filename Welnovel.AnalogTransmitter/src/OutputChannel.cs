/*
 * An analog output channel driven through an E1241. It holds a raw value from 0 to MaxValue, a
 * scale that maps a signal onto that raw range, a channel range and an active flag, and sends
 * value, range and active state to the device when it is connected. Signals arrive through
 * SetLastValue, SignalValue converts them into Value, and they are logged, with alarms for a
 * missing connection or an out-of-scale signal. On each Connected event of the assigned E1241, the
 * stored state is written back. Refresh reads the state from the device but keeps the local value
 * while the channel is active.
 */
namespace Welnovel.AnalogTransmitter
{
    using System;
    using System.ComponentModel;
    using System.Xml.Serialization;

    using Welnovel.AnalogTransmitter.Helpers;
    using Welnovel.AnalogTransmitter.Logs;
    using Welnovel.AnalogTransmitter.Properties;
    using Welnovel.Converter.Logger;

    [Serializable]
    public class OutputChannel : ChannelBase
    {
        /// <summary>
        /// Top of the raw range; Value is clamped to 0..4095.
        /// </summary>
        public const ushort MaxValue = 4095;

        private ushort _value;

        private bool _isScaleEnabled;

        private ushort _safeValue;

        private ushort _powerOnValue;

        private bool _isChannelActive;

        public bool IsChannelActive
        {
            get
            {
                return _isChannelActive;
            }
            set
            {
                // Also sets IsEnabled, so activating or deactivating the channel is sent to the
                // device.
                SetProperty(ref _isChannelActive, value);
                IsEnabled = value;
            }
        }

        public double ScaleMax
        {
            get
            {
                return _scaleMax;
            }
            set
            {
                SetProperty(ref _scaleMax, value);
                // Reassigning SignalValue recomputes Value under the new scale and writes it.
                SignalValue = SignalValue;
            }
        }

        public double ScaleMin
        {
            get
            {
                return _scaleMin;
            }
            set
            {
                SetProperty(ref _scaleMin, value);
                RaisePropertyChanged("OutputValue");
                SignalValue = SignalValue;
            }
        }

        [XmlIgnore]
        public ushort Value
        {
            get
            {
                return _value;
            }
            set
            {
                // Clamped before it is stored, so 5000 becomes 4095. OutputValue is announced only
                // when the stored value changes.
                if (SetProperty(ref _value, MathHelper.ToRange(value, (ushort)0, MaxValue)))
                {
                    RaisePropertyChanged("OutputValue");
                }

                // Written even when unchanged, so each set sends the value to a connected device
                // again.
                WriteValue();
            }
        }

        private void WriteValue()
        {
            if (E1241 == null || !E1241.IsConnected)
            {
                return;
            }

            E1241.SetValue(Number, _value);
        }

        [XmlIgnore]
        public double SignalValue
        {
            get
            {
                return _signalValue;
            }
            set
            {
                // Counts per signal unit, and a zero-width scale yields 0, so Value becomes 0.
                // With ScaleMin 0 and ScaleMax 100 it is 40.95, and signal 50 gives 2047.5,
                // truncated to 2047; a signal below ScaleMin clamps to 0.
                double mnoz = Math.Abs(ScaleMax - ScaleMin) < double.Epsilon ? 0 : MaxValue / (ScaleMax - ScaleMin);
                ushort calcVal = Convert.ToUInt16(Math.Truncate(MathHelper.ToRange((value - ScaleMin) * mnoz, (double)0, MaxValue)));
                // Value is set before _signalValue, so Value's handlers still see the previous
                // SignalValue.
                Value = calcVal;
                SetProperty(ref _signalValue, value);
            }
        }

        /// <summary>
        /// The default scale is 0 to 0.001, so until it is changed any signal of 0.001 or more
        /// drives the output to 4095.
        /// </summary>
        private double _scaleMax = 0.001;

        [XmlIgnore]
        public double OutputValue
        {
            get
            {
                // Converts the raw count for the current range: at 4095 it gives 10.0 for V0_10,
                // 20.0 for mA4_20 (16 + 4) and 20.0 for mA0_20; any other range throws.
                switch (ChannelRange)
                {
                    case ChannelRange.V0_10:
                        return 0.002442002442002442 * Value;
                    case ChannelRange.mA4_20:
                        return 0.003907203907203907 * Value + 4;
                    case ChannelRange.mA0_20:
                        return 0.004884004884004884 * Value;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        [XmlIgnore]
        public bool IsEnabled
        {
            get
            {
                return _isEnabled;
            }
            set
            {
                // Nothing is sent unless the flag actually changes.
                if (!SetProperty(ref _isEnabled, value))
                {
                    return;
                }

                if (E1241 == null || !E1241.IsConnected)
                {
                    return;
                }

                E1241.SetChannelIsActive(Number, value);
                if (value)
                {
                    // Sending the value again after enabling makes the active output match Value.
                    WriteValue();
                }
            }
        }

        [XmlIgnore]
        public ChannelRange ChannelRange
        {
            get
            {
                return _channelRange;
            }
            set
            {
                if (!SetProperty(ref _channelRange, value))
                {
                    return;
                }

                RaisePropertyChanged("OutputValue");

                if (E1241 == null || !E1241.IsConnected)
                {
                    return;
                }

                // Range first, then the value again, so the device gets the current raw count
                // under the new range.
                E1241.SetChannelRange(Number, (int)value);
                WriteValue();
            }
        }

        public bool IsScaleEnabled
        {
            get
            {
                return _isScaleEnabled;
            }
            set
            {
                SetProperty(ref _isScaleEnabled, value);
            }
        }

        public ushort SafeValue
        {
            get
            {
                return _safeValue;
            }
            set
            {
                SetProperty(ref _safeValue, value);
            }
        }

        public ushort PowerOnValue
        {
            get
            {
                return _powerOnValue;
            }
            set
            {
                SetProperty(ref _powerOnValue, value);
            }
        }

        private E1241 _e1241;

        [Browsable(false)]
        [XmlIgnore]
        public E1241 E1241
        {
            get
            {
                return _e1241;
            }
            set
            {
                // Unsubscribing from the old device leaves only the current E1241's Connected
                // event driving this channel.
                if (_e1241 != null)
                {
                    _e1241.Connected -= OnConnected;
                }

                SetProperty(ref _e1241, value);
                if (value != null)
                {
                    value.Connected += OnConnected;
                }
            }
        }

        private double _signalValue;

        private void OnConnected(object sender, EventArgs e)
        {
            Restore();
            // An empty property name tells bindings that every property may have changed.
            RaisePropertyChanged(string.Empty);
        }

        private void Restore()
        {
            if (E1241 == null || !E1241.IsConnected)
            {
                return;
            }

            // Sends range, then active state, then value, from the stored fields without going
            // through the setters.
            E1241.SetChannelRange(Number, (int)_channelRange);
            E1241.SetChannelIsActive(Number, _isEnabled);
            WriteValue();
        }

        private ChannelRange _channelRange;

        [Browsable(false)]
        [XmlIgnore]
        public AnalogDevice AnalogDevice
        {
            get
            {
                return _analogDevice;
            }
            set
            {
                _analogDevice = value;
            }
        }

        private AnalogDevice _analogDevice;

        private double _scaleMin;

        private bool _isEnabled;

        public void Refresh()
        {
            try
            {
                if (E1241 == null || !E1241.IsConnected)
                {
                    return;
                }

                // Backing fields are written directly so that the setters do not send the values
                // just read back to the device.
                _channelRange = (ChannelRange)E1241.GetChannelRange(Number);
                _isEnabled = E1241.GetChannelIsActive(Number);
                ushort newValue = E1241.GetValue(Number);
                // If the channel is active and the device value differs, the local value is sent
                // again, so local state wins; otherwise the device value is adopted.
                if (IsChannelActive && newValue != _value)
                {
                    WriteValue();
                }
                else
                {
                    _value = newValue;
                }
                RaisePropertyChanged("ChannelRange", "IsEnabled", "OutputValue", "Value");
            }
            catch (Exception e)
            {
                EventsLogger.Error(this, e, "{B91B1FF8-5613-446C-9CB4-E66C1686AFC8}");
            }
        }

        public override void SetLastValue(double value)
        {
            // An inactive channel ignores the signal and makes sure IsEnabled is false.
            if (!IsChannelActive)
            {
                IsEnabled = false;
                return;
            }
            // NaN is treated as 0.
            SignalValue = double.IsNaN(value) ? 0 : value;
            ChannelLog.SignalLog(this);
            if (AnalogDevice != null)
            {
                if (AnalogDevice.Connection == null || !AnalogDevice.Connection.IsConnected)
                {
                    ChannelLog.AlarmLog(this, Resources.NoConnection);
                }
            }
            // The check uses the unclamped signal: with a 0..100 scale an input of 120 writes 4095
            // and still raises the alarm.
            if (SignalValue > ScaleMax || SignalValue < ScaleMin)
            {
                ChannelLog.AlarmLog(
                    this,
                    string.Format(Resources.ConcentrationOutOfRange, SignalValue, ScaleMin, ScaleMax));
            }
        }

    }
}
