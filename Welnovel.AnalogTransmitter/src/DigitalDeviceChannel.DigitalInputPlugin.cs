// ReSharper disable CheckNamespace

namespace Welnovel.AnalogTransmitter
// ReSharper restore CheckNamespace
{
    using DigitalInputPlugins;

    using System.ComponentModel;
    using System.Xml.Serialization;

    public partial class DigitalDeviceChannel
    {
        /// <summary>
        /// Имя свойства "Идентификатор плагина цифрового входа"
        /// </summary>
        public const string DigitalInputPluginIdPropertyName = "DigitalInputPluginId";

        /// <summary>
        /// Идентификатор плагина цифрового входа
        /// </summary>
        public string DigitalInputPluginId
        {
            get
            {
                return _digitalInputPluginId;
            }
            set
            {
                // The id is stored first, then the plugin is looked up; an unknown id keeps the
                // current processor.
                SetProperty(ref _digitalInputPluginId, value, DigitalInputPluginIdPropertyName);
                var plugin = DigitalInputPluginManager.Instance[value];
                if (plugin == null)
                {
                    return;
                }
                // Every known id, even one equal to the current value, gets a new processor from
                // the plugin, which replaces and unhooks the old one.
                DigitalInputProcessor = plugin.GetProcessor();
            }
        }

        /// <summary>
        /// Имя свойства "Настройки плагина цифрового входа"
        /// </summary>
        public const string DigitalInputPluginSettingsPropertyName = "DigitalInputPluginSettings";

        private string _digitalInputPluginSettings;

        /// <summary>
        /// Настройки плагина цифрового входа
        /// </summary>
        public string DigitalInputPluginSettings
        {
            get { return _digitalInputPluginSettings; }
            set
            {
                SetProperty(ref _digitalInputPluginSettings, value, DigitalInputPluginSettingsPropertyName);
                // The stored settings are also handed to the current processor.
                DigitalInputProcessor.Settings = value;
            }
        }

        /// <summary>
        /// Имя свойства "Процессор цифрового входа"
        /// </summary>
        public const string DigitalInputProcessorPropertyName = "DigitalInputProcessor";

        private IDigitalInputProcessor _digitalInputProcessor;

        /// <summary>
        /// Процессор цифрового входа
        /// </summary>
        [Browsable(false)]
        [XmlIgnore]
        public IDigitalInputProcessor DigitalInputProcessor
        {
            get
            {
                return _digitalInputProcessor;
            }
            set
            {
                if (_digitalInputProcessor != null)
                {
                    // The old processor is unhooked before the field changes, so its later
                    // settings events no longer reach this channel.
                    _digitalInputProcessor.SettingsChanged -= DigitalInputProcessorSettingsChanged;
                }
                SetProperty(ref _digitalInputProcessor, value, DigitalInputProcessorPropertyName);
                if (_digitalInputProcessor != null)
                {
                    _digitalInputProcessor.SettingsChanged += DigitalInputProcessorSettingsChanged;

                    // The new processor is hooked up and given this channel through Init.
                    _digitalInputProcessor.Init(this);
                }

                // The current DigInput is fed in at once, so the processor starts from the present
                // input state rather than waiting for the next change.
                DigitalInputProcessor.SetInputValue(DigInput, this);
            }
        }

        private void DigitalInputProcessorSettingsChanged(IDigitalInputProcessor obj)
        {
            // Storing the new settings also passes them back to the processor through the
            // DigitalInputPluginSettings setter. The current input is then applied again so the
            // new settings act on it at once.
            DigitalInputPluginSettings = obj.Settings;
            DigitalInputProcessor.SetInputValue(DigInput, this);
        }
    }
}
