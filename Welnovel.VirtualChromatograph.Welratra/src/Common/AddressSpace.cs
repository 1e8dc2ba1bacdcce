/*
 * Binds one device part to its Modbus register block, which starts at the part's StartAddress and
 * spans Length 16-bit registers. Update reads the block and loads it into the part. When the part
 * reports a change, a holding-register block is re-serialized and written back, while an
 * input-register block is left alone. _isUpdating is set under the same lock as the read, so
 * change notifications the part raises while loading are not written straight back to the device.
 */
using System;
using System.IO;

using Welnovel.VirtualChromatograph.Welratra.Helpers;
using Welnovel.VirtualChromatograph.Welratra.ModBus;

namespace Welnovel.VirtualChromatograph.Welratra.Common
{
    public class AddressSpace
    {
        private readonly IDevicePart _devicePart;
        private readonly ModBusMaster _modBus;
        private readonly RegistersType _registersType;
        /// <summary>
        /// Byte image of the block last read or written, two bytes per register.
        /// </summary>
        private byte[] _data;
        private bool _isUpdating = false;
        private readonly object _sync = new object();

        public AddressSpace(
            IDevicePart devicePart,
            ModBusMaster modBus,
            RegistersType registersType)
        {
            _devicePart = devicePart;
            if (devicePart != null)
            {
                // Removing the handler before adding it ensures this instance is subscribed at
                // most once.
                _devicePart.PropertyChanged -= DevicePartPropertyChanged;
                _devicePart.PropertyChanged += DevicePartPropertyChanged;
            }
            _modBus = modBus;
            _registersType = registersType;
        }   

        private void DevicePartPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            lock (_sync)
            {
                // The lock is re-entrant on the same thread, so a notification raised by Update's
                // own load re-enters here, sees _isUpdating set and returns without writing.
                if (_isUpdating)
                    return;

                // Two bytes per 16-bit register: for example, a part of Length 4 gets an 8-byte
                // buffer.
                _data = new byte[_devicePart.Length*2];
                _devicePart.Serialize(new WriteWrapper(new MemoryStream(_data)));
           
                switch (_registersType)
                {
                    case RegistersType.Holding:
                        _modBus.WriteMultipleRegister(_devicePart.StartAddress, _devicePart.Length, _data);
                        break;
                    case RegistersType.Input:
                        // Input registers are read-only in Modbus, so changes to these parts stay
                        // local.
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Called on each polling pass. It picks the read function that matches the register kind
        /// and loads the bytes into the part only when the read succeeds.
        /// </summary>
        public void Update()
        {
            lock (_sync)
            {
                _isUpdating = true;
                try
                {
                    ModBusFuncResult result;
                    switch (_registersType)
                    {
                        case RegistersType.Holding:
                            result = _modBus.ReadHoldingRegisters(_devicePart.StartAddress, _devicePart.Length, out _data);
                            break;
                        case RegistersType.Input:
                            result = _modBus.ReadInputRegisters(_devicePart.StartAddress, _devicePart.Length, out _data);
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                    // On a failed read the part keeps its previous values until a later pass
                    // succeeds.
                    if (result != ModBusFuncResult.Ok)
                        return;

                    _devicePart.Serialize(new ReadWrapper(new MemoryStream(_data)));
                }
                finally
                {
                    // The flag is reset even if the read or the load throws; otherwise later host
                    // edits would never be written to the device.
                    _isUpdating = false;
                }
            }
        }
    }
}
