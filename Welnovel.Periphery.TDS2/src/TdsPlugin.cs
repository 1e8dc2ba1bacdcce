/*
 * Plugin entry point that recognises TDS devices and creates their device and settings objects.
 * CheckSupport accepts data whose ASCII text contains TDSA. GetCurrentVialInfo reports the first
 * tube from TdsSettings. The default connection string is a serialized ConnectionParameters with
 * port 2019.
 */
using System.Linq;
using System.Text;
using Welnovel.Panel.CommonPM3;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Panel.Plugin.Common;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Periphery.TDS2.Properties;

namespace Welnovel.Periphery.TDS2
{
    public class TdsPlugin : IDirectConnectedPlugin, ICustomVialPlugin
    {
        public const string ID = "Welnovel.Periphery.TDS2";

        public string Id { get { return ID; } }

        public bool CheckSupport(byte[] data)
        {
            // ASCII decoding maps each byte to one character, so a TDSA marker anywhere in the
            // buffer is found.
            var dataString = Encoding.ASCII.GetString(data);
            if (!dataString.Contains("TDSA")) return false;
            var commands = new CommandSerializer().ReadCommands(data);
            var cmds = commands.ToArray();
            return true;
        }

        public string Name { get { return Resources.TDA; } }

        public IPeripheralDevice GetPeripheralDevice(IPeripheralCommunication communication, string deviceId)
        {
            return new TdsDevice(communication, deviceId, Name);
        }

        public IPeripheralSettings GetPeripheralSettings(IPeripheralDevice device)
        {
            return new TdsSettings(device);
        }

        public string Icon => Resources.Icon;

        public LocalizableString GetCurrentVialInfo(IPeripheralSettings settings)
        {
            var tdsSettings = settings as TdsSettings;
            if (tdsSettings != null)
                return new LocalizableString(Resources.Tube, Ph.P(tdsSettings.Internal.Tube1));
            // Settings of any other type give null, not an empty string.
            return null;
        }

        public string DefaultConnectionParameters
        {
            get { return new ConnectionParameters() { Port = 2019 }.SerializeToStrig(); }
        }


        public string PluginSvg { get; set; }
    }
}
