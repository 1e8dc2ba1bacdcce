/*
 * Serializable slave settings whose setters raise change notifications through SetProperty.
 * IsEnabled, DeviceNumber and AddressType are persisted to XML, while EditorActive is excluded.
 */
using System.Xml.Serialization;

namespace Welnovel.ModBus.Slave
{
    using System;
    using Helpers;

    [Serializable]
    public class Settings : ModBusNotifyPropertyChanged
    {
        /// <summary>
        /// This field is static and writable, so EditorActive notifications use whatever name it
        /// holds at that moment.
        /// </summary>
        public static string EditorActivePropertyName = nameof(EditorActive);

        private bool _isEnabled;

        private byte _deviceNumber;

        private AddressType _addressType;

        private bool _editorActive;

        public bool IsEnabled
        {
            get => _isEnabled;
            set => SetProperty(ref _isEnabled, value);
        }

        public byte DeviceNumber
        {
            get => _deviceNumber;
            set => SetProperty(ref _deviceNumber, value);
        }

        public AddressType AddressType
        {
            get => _addressType;
            set => SetProperty(ref _addressType, value);
        }

        [XmlIgnore]
        public bool EditorActive
        {
            get => _editorActive;
            set => SetProperty(ref _editorActive, value, EditorActivePropertyName);
        }
    }
}
