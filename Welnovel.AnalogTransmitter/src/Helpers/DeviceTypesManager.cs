/*
 * Lists every MoxaType enum value, building the array on first access and returning that same
 * cached array afterwards, so a change to its elements is seen by all callers.
 */
using System;
using System.Linq;
using System.Security;
using System.Xml.Serialization;

namespace Welnovel.AnalogTransmitter.Helpers
{
    public static class DeviceTypesManager
    {
        private static MoxaType[] _devices;

        public static MoxaType[] Devices
        {
            get
            {
                return _devices ?? (_devices = GetDevices());
            }
        }

        private static MoxaType[] GetDevices()
        {
            return Enum.GetValues(typeof (MoxaType)).OfType<MoxaType>().ToArray();
        }
    }
}
