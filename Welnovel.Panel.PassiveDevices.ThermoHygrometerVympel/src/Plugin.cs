/*
 * Supplies the Vympel thermo-hygrometer plugin with a fixed id, a display name and a factory that
 * builds a new VympelDeviceNew on each call.
 */
using Welnovel.Panel.PassiveDevices.Common;

namespace Welnovel.Panel.PassiveDevices.ThermoHygrometerVympel
{
    /// <summary>
    /// Plugin entry that creates Vympel thermo-hygrometer devices.
    /// </summary>
    public class Plugin : IPassiveDevicePlugin
    {
        const string ID = "Welnovel.Panel.PassiveDevices.ThermoHygrometerVympel";
        public string Id { get { return ID; } }

        public string Name
        {
            get { return "Термогигрометр Вымпел"; }
        }

        public IPassiveDevice GetDevice(string connectionId)
        {
            // The connection id is ignored, so every connection gets its own fresh device.
            return new VympelDeviceNew();
        }
    }
}
