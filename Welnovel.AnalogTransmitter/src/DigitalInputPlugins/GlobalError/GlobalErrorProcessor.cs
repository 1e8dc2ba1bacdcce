/*
 * Mirrors a digital input onto one bit of a global error bus, with the bit and bus channel chosen
 * by GlobalErrorSettings. SetInputValue publishes each input value through
 * GlobalErrorProcessorManager and records which bit and channel it last set. When the settings are
 * edited to point elsewhere, GlobalErrorSettingsChanged uses that record to clear the old bit
 * before it raises SettingsChanged. A NeedUpdateValue event triggers a delayed republish of the
 * channel's current input, which relies on Init having stored the channel first.
 */
using System;
using System.Windows.Controls;

using Welnovel.AnalogTransmitter.DataProvider.Helpers;
using Welnovel.Panel.Common.Helpers;
using NotifyPropertyChanged = Welnovel.AnalogTransmitter.DataProvider.Helpers.NotifyPropertyChanged;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.GlobalError.Storage;

namespace Welnovel.AnalogTransmitter.DigitalInputPlugins.GlobalError
{
    static class GlobalErrorProcessorManager
    {
        public static void SetBit(Bits bit, bool value, int channel)
        {
            // When no bus exists for the channel number, the call does nothing; bits are always
            // written under the AnalogTransmitter owner, with the Bits value cast to uint.
            GlobalErrorsBus bus = GlobalErrorsBuses.Instance.Get(channel);
            if (bus != null)
                bus.SetBits(GlobalErrorOwner.AnalogTransmitter, (uint)bit, value);
        }

        public static event Action NeedUpdateValue;
    }

    class GlobalErrorProcessor : NotifyPropertyChanged, IDigitalInputProcessor
    {
        #region Fields

        /// <summary>
        /// Guards _setBit and _setChannel, which SetInputValue and the settings change handler may
        /// touch from different threads.
        /// </summary>
        private readonly object               _setSync        = new object();

        private DigitalDeviceChannel          _channel;
        private GlobalErrorSettings           _globalErrorSettings = new GlobalErrorSettings();

        /// <summary>
        /// The bit and channel this processor last drove high; null when no bit is recorded as set.
        /// </summary>
        private Bits? _setBit;
        private int _setChannel;
        #endregion

        #region Settings property

        public const String GlobalErrorSettingsPropertyName = "GlobalErrorSettings";
  
        #endregion

        #region Constructor

        public GlobalErrorProcessor()
        {
            GlobalErrorSettings.PropertyChanged += GlobalErrorSettingsChanged;

            GlobalErrorProcessorManager.NeedUpdateValue += () =>
                {
                    // Runs as a queued background item and waits 3000 ms before republishing
                    // _channel.DigInput with the settings current at that moment.
                    PanelThreadHelper.QueueUserWorkItem(() =>
                        {
                            System.Threading.Thread.Sleep(3000);
                            GlobalErrorProcessorManager.SetBit(GlobalErrorSettings.Bit, _channel.DigInput, GlobalErrorSettings.Channel);
                        });
                };
        }

        #endregion

        #region IDigitalInputProcessor members

        public void Init(DigitalDeviceChannel channel)
        {
            _channel = channel;
        }

        public void SetInputValue(Boolean value, DigitalDeviceChannel channel)
        {
            Bits bit = GlobalErrorSettings.Bit;
            int channel_ = GlobalErrorSettings.Channel;
            // The bus is updated before the bookkeeping, so the lock covers only the record and
            // not the bus call.
            GlobalErrorProcessorManager.SetBit(bit, value, channel_);

            lock (_setSync)
            {
                // A true value records the target; a false value clears the record only when it
                // matches the target just written. Example: true on bit A, channel 1 records
                // (A,1); a later false on (A,1) sets it back to null.
                if (value)
                {
                    _setBit = bit;
                    _setChannel = channel_;
                }
                else if (_setBit == bit && _setChannel == channel_)
                    _setBit = null;
            }
        }

        // Настройки устройства
        public String Settings
        {
            get { return GlobalErrorSettings.SerializeToStrig(); }
            set
            {
                try
                {
                    // The parsed values are copied into the existing settings object instead of
                    // replacing it, so its subscription is kept and each changed property runs
                    // GlobalErrorSettingsChanged. A null result or a parse error leaves the
                    // current settings untouched.
                    var settings = Welnovel.Panel.Common.Primitives.Helpers.Serializer.DeserializeFromString<GlobalErrorSettings>(value);
                    if (settings == null)
                        return;
                    GlobalErrorSettings.Bit = settings.Bit;
                    GlobalErrorSettings.Channel = settings.Channel;
                }
                catch (Exception)
                {
                }
            }
        }

        public event Action<IDigitalInputProcessor> SettingsChanged;

        public UserControl Presenter
        {
            get { return new GlobalErrorPluginControl { DataContext = GlobalErrorSettings }; }
        }

        #endregion

        private void GlobalErrorSettingsChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            Bits? bit = null;
            int channel = 0;
            lock (_setSync)
            {
                // Example: (A,1) is recorded and Channel is edited to 2; the mismatch copies (A,1)
                // out and clears the record, and bit A on channel 1 is turned off after the lock
                // is released.
                if (_setBit.HasValue && (_setBit.Value != this.GlobalErrorSettings.Bit || _setChannel != this.GlobalErrorSettings.Channel))
                {
                    bit = _setBit;
                    channel = _setChannel;
                    _setBit = null;
                }
            }

            if (bit.HasValue)
                GlobalErrorProcessorManager.SetBit(bit.Value, false, channel);

            SettingsChanged?.Invoke(this);
        }

        public GlobalErrorSettings GlobalErrorSettings
        {
            get { return _globalErrorSettings; }
            set
            {
                if (_globalErrorSettings != null)
                {
                    _globalErrorSettings.PropertyChanged -= GlobalErrorSettingsChanged;
                }

                // Replacing the object raises only this processor's PropertyChanged and does not
                // run GlobalErrorSettingsChanged, so a recorded bit is compared with the new
                // settings only on their next property change.
                _globalErrorSettings = value;
                RaisePropertyChanged(GlobalErrorSettingsPropertyName);
                
                if (_globalErrorSettings != null)
                {
                    _globalErrorSettings.PropertyChanged += GlobalErrorSettingsChanged;
                }
            }
        }
    }
}
