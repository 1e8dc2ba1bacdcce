/*
 * Declares starting a firmware load over given connection data, and stopping it.
 */
using Welnovel.Periphery.FirmwareLoader.Client;
using Welnovel.Periphery.FirmwareLoader.Models.Firmware;

namespace Welnovel.Periphery.FirmwareLoader.Services
{
    public interface ILoadService
    {
        void Load(Firmware firmware, ConnectionData data);
        void Stop();
    }
}
