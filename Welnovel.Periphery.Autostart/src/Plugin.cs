/*
 * Entry point that creates the autostart Device and its Settings, and describes the current vial
 * by work mode. Each call to GetPeripheralDevice builds a new Device on the given communication
 * and does not use deviceId.
 */
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Panel.Plugin.Common;
using Welnovel.Periphery.Autostart.Properties;

namespace Welnovel.Periphery.Autostart
{
    public class Plugin : IPassivePeripheralPlugin, ICustomVialPlugin, IVolumeEditingPlugin
    {
        public const string ID = "Welnovel.Periphery.Autostart";
        public string Id => ID;

        public bool CheckSupport(byte[] data)
        {
            // Always false, so no data is recognised as belonging to this plugin.
            return false;
        }

        public string Name => Properties.Resources.Plugin_Name;

        public IPeripheralDevice GetPeripheralDevice(IPeripheralCommunication communication, string deviceId)
        {
            return new Device(communication);
        }

        public IPeripheralSettings GetPeripheralSettings(IPeripheralDevice device)
        {
            return new Settings(device);
        }

        public string Icon => Resources.Icon;

        /// <summary>
        /// Settings of another type, or a mode other than the two handled here, give an empty
        /// LocalizableString; each of the two modes maps to its own resource text.
        /// </summary>
        public LocalizableString GetCurrentVialInfo(IPeripheralSettings settings)
        {
            var sett = settings as Settings;

            if (sett == null)
                return new LocalizableString();
            if (sett.InternalSettings.WorkMode == WorkMode.Autostart)
                return new LocalizableString(Resources.VialInfo_Autostart, Ph.P());
            if (sett.InternalSettings.WorkMode == WorkMode.StartWaiting)
                return new LocalizableString(Resources.VialInfo_StartWaiting, Ph.P());
            return new LocalizableString();
        }
    }
}
