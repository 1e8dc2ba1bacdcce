/*
 * Serves as a data value the wParam of the most recent window message whose name is set in its
 * settings. Assigning the Settings XML builds a MessageProviderSettings, and assigning that
 * subscribes to its changes and registers the message name to get the shared raiser. Any settings
 * change registers the name again and moves the subscription to the matching raiser. Each arriving
 * message stores its wParam and raises a data change, and GetDataItem returns the stored number.
 */
using System;
using System.Windows.Controls;
using Welnovel.AnalogTransmitter.DataProvider.Helpers;

namespace Welnovel.AnalogTransmitter.DataProvider.Message
{
    class MessageProvider : Provider
    {
        // --- Fields ---

        private MessageRaiser _raiser;
        private MessageProviderSettings _providerSettings;

        /// <summary>
        /// Stays 0 until the first message arrives.
        /// </summary>
        private int _value;

        // --- Ctor ---

        public MessageProvider()
        {
        }

        private MessageRaiser Raiser
        {
            get { return _raiser; }
            set
            {
                // The handler leaves the old raiser before the new one is attached, so a message
                // that is no longer configured stops updating the value.
                if (_raiser != null) _raiser.OnMessage -= OnMessage;
                _raiser = value;
                if (_raiser != null) _raiser.OnMessage += OnMessage;
            }
        }

        private void OnMessage(IntPtr wParam, IntPtr lParam)
        {
            // wParam is cut to its low 32 bits, so 0x100000005 becomes 5.
            _value = unchecked((int)wParam.ToInt64());
            RaiseDataChanged();
        }

        // --- Public properties ---

        public override UserControl Presenter
        {
            // Each read builds a new control bound to the current settings object.
            get { return new SettingsControl { Settings = ProviderSettings }; }
        }

        public override string Settings
        {
            get { return ProviderSettings == null ? null : Helpers.Serializer.Serialize(ProviderSettings) ; }
            set
            {
                // Empty or unreadable XML yields fresh settings holding the default message name.
                ProviderSettings = Welnovel.AnalogTransmitter.DataProvider.Helpers.Serializer.Deserialize<MessageProviderSettings>(value) ?? new MessageProviderSettings();
                RaisePropertyChanged("Settings");
            }
        }

        public MessageProviderSettings ProviderSettings
        {
            get { return _providerSettings; }
            set
            {
                if (_providerSettings != null) _providerSettings.PropertyChanged -= SelfSettingsChanged;
                _providerSettings = value;
                if (_providerSettings != null)
                {
                    _providerSettings.PropertyChanged += SelfSettingsChanged;
                    // Registering as soon as settings arrive makes messages flow without any call
                    // to Initialize.
                    Raiser = MessageHelper.RegisterMessage(_providerSettings.MessageName);
                }
            }
        }

        private void SelfSettingsChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Re-registering the same name returns the same cached raiser, so the handler is
            // detached and attached again rather than duplicated.
            Raiser = MessageHelper.RegisterMessage(_providerSettings.MessageName);
            RaiseSettingsChanged();
        }

        // --- Methods ---

        public override double GetDataItem()
        {
            return _value;
        }

        public override void Initialize()
        {
        }
    }
}
