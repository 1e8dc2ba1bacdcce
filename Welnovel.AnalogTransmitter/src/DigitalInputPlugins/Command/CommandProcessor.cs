/*
 * Digital input processor that acts on its configured command type when input arrives, and for
 * ResetOutput puts the channel's output back to its normal state. Settings travel as a serialized
 * string through Settings. Edits made on the CommandSettings object, for example through the bound
 * Presenter control, reach listeners as SettingsChanged via CommandSettingsChanged.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Controls;

using Welnovel.AnalogTransmitter.DataProvider.Helpers;
using Welnovel.Panel.Common.Primitives.Helpers;

namespace Welnovel.AnalogTransmitter.DigitalInputPlugins.Command
{
    class CommandProcessor : NotifyPropertyChanged, IDigitalInputProcessor
    {
        #region Settings property

        public const String CommandSettingsPropertyName = "CommandSettings";
        private CommandSettings _commandSettings = new CommandSettings();

        #endregion

        #region Constructor

        public CommandProcessor()
        {
            // The initial settings object is assigned to the field directly, so the subscription
            // that the property setter would make is made here instead.
            _commandSettings.PropertyChanged += CommandSettingsChanged;
        }

        #endregion

        #region IDigitalInputProcessor members

        private const string Message = "WM_TRANSMITTER";

        public void Init(DigitalDeviceChannel channel)
        {
        }

        public void SetInputValue(Boolean value, DigitalDeviceChannel channel)
        {

            // The input value is not read: every call runs the configured command, whether the
            // input went on or off.
            switch (CommandSettings.CommandType)
            {
                case DigitalChannelCommandType.ResetOutput:
                    {
                        channel.DigOut = channel.NormalState;
                        return;
                    }
                case DigitalChannelCommandType.None:
                    {
                        return;
                    }
                
                default:
                    {
                        // Any command type without a case here throws, so a new enum member needs
                        // its own branch.
                        throw new ArgumentOutOfRangeException();
                    }
            }
        }

        // Настройки устройства
        public String Settings
        {
            get { return CommandSettings.SerializeToStrig(); }
            set
            {
                try
                {
                    // Assigning through the property moves the change subscription to the
                    // deserialized instance; a string that fails to parse resets to default
                    // settings rather than keeping the old ones.
                    CommandSettings = Welnovel.Panel.Common.Primitives.Helpers.Serializer.DeserializeFromString<CommandSettings>(value);
                }
                catch (Exception)
                {
                    CommandSettings = new CommandSettings();
                }
            }
        }

        public event Action<IDigitalInputProcessor> SettingsChanged;

        public UserControl Presenter
        {
            // Each read builds a new control bound to the current settings object; a control
            // created before CommandSettings is replaced stays bound to the old object.
            get { return new CommandPluginControl { DataContext = CommandSettings }; }
        }

        #endregion

        private void CommandSettingsChanged(object sender,
            System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only changes inside the settings object reach SettingsChanged; swapping the whole
            // object raises just this processor's PropertyChanged.
            SettingsChanged?.Invoke(this);
        }

        public CommandSettings CommandSettings
        {
            get { return _commandSettings; }
            set
            {
                // Detach before the swap and attach after it so only the current object can
                // trigger SettingsChanged; null is accepted and leaves nothing subscribed.
                if (_commandSettings != null)
                {
                    _commandSettings.PropertyChanged -= CommandSettingsChanged;
                }

                SetProperty(ref _commandSettings, value, CommandSettingsPropertyName);

                if (_commandSettings != null)
                {
                    _commandSettings.PropertyChanged += CommandSettingsChanged;
                }
            }
        }
    }
}
