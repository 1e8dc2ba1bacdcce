using System.ComponentModel;
using Welnovel.VirtualChromatograph.Common.Helpers;
using Welnovel.VirtualChromatograph.Common.Interfaces;
using Welnovel.VirtualChromatograph.Welratra.Common;
using Welnovel.VirtualChromatograph.Welratra.Helpers;

namespace Welnovel.VirtualChromatograph.Welratra.Autosampler
{
    /// <summary>
    /// Информация об автодозаторе
    /// </summary>
    public class AutosamplerInstrumentInformation : IDevicePart
    {
        #region Поля, события и свойства

        #region
        /// <summary>
        /// Identity strings read from the start of the register map.
        /// </summary>
        private string _manufacturerDeviceId;
        private string _manufacturerId;
        private string _oemDeviceId;
        private string _oemId;
        private string _serial;
        private LcDeviceClass _deviceClass;

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region
        /// <summary>
        /// The information area begins at register 0.
        /// </summary>
        private const ushort Address = 0x0000;
        /// <summary>
        /// 0x2D = 45. If the string lengths in Serialize are register counts and the enum takes one
        /// register, then 10+10+10+10+4+1 = 45.
        /// </summary>
        private const ushort AreaLength = 0x2D;
        #endregion


        #region
        /// <summary>
        /// Сериализация в поток бинарных данных
        /// </summary>
        /// <param name="stream">Поток бинарных данных</param>
        public void Serialize(StreamWrapper stream)
        {
            // Order and widths must match the device layout. A changed width shifts every later
            // field, including DeviceClass.
            stream.AsString(() => ManufacturerDeviceId, val => ManufacturerDeviceId = val, 10);
            stream.AsString(() => ManufacturerId, val => ManufacturerId = val, 10);
            stream.AsString(() => OemDeviceId, val => OemDeviceId = val, 10);
            stream.AsString(() => OemId, val => OemId = val, 10);
            stream.AsString(() => Serial, val => Serial = val, 4);
            // The enum is read last, so a register value with no matching LcDeviceClass member
            // still ends up in DeviceClass as a raw number.
            stream.AsEnum(() => DeviceClass, val => DeviceClass = val);
        }
        #endregion

        #region
        /// <summary>
        /// Адрес области информации об автодозаторе в карте памяти счетчика
        /// </summary>
        public ushort StartAddress
        {
            get { return Address; }
        }
        #endregion

        #region
        /// <summary>
        /// Размер области информации об автодозаторе в карте памяти счетчика
        /// </summary>
        public ushort Length
        {
            get { return AreaLength; }
        }
        #endregion

        #region
        /// <summary>
        /// Номер ID для имени производителя в каталоге
        /// </summary>
        public string ManufacturerDeviceId
        {
            get { return _manufacturerDeviceId; }
            set { PropertyChanged.Raise(this, "ManufacturerDeviceId", value, ref _manufacturerDeviceId); }
        }
        #endregion

        #region
        /// <summary>
        /// Номер ID всей компании в Каталоге
        /// </summary>
        public string ManufacturerId
        {
            get { return _manufacturerId; }
            set { PropertyChanged.Raise(this, "ManufacturerId", value, ref _manufacturerId); }
        }
        #endregion

        #region
        /// <summary>
        /// OEM номер ID после разделения в Каталоге
        /// </summary>
        public string OemDeviceId
        {
            get { return _oemDeviceId; }
            set { PropertyChanged.Raise(this, "OemDeviceId", value, ref _oemDeviceId); }
        }
        #endregion

        #region
        /// <summary>
        /// OEM Номер ID компании в Каталоге
        /// </summary>
        public string OemId
        {
            get { return _oemId; }
            set { PropertyChanged.Raise(this, "OemId", value, ref _oemId); }
        }
        #endregion

        #region
        /// <summary>
        /// Серийный Номер
        /// </summary>
        public string Serial
        {
            get { return _serial; }
            set { PropertyChanged.Raise(this, "Serial", value, ref _serial); }
        }
        #endregion

        #region
        /// <summary>
        /// Класс устройства в Каталоге
        /// </summary>
        public LcDeviceClass DeviceClass
        {
            get { return _deviceClass; }
            set { PropertyChanged.Raise(this, "DeviceClass", value, ref _deviceClass); }
        }
        #endregion

        #endregion
    }
}
