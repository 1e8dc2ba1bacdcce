/*
 * Declares operations on a Firmware: saving it to a file path, preparing it, and checking or
 * loading it from a stream, with boolean results.
 */
using System.IO;
using Welnovel.Periphery.FirmwareLoader.Models.Firmware;

namespace Welnovel.Periphery.FirmwareLoader.Services
{
    public interface IFileService
    {
        void SaveToPrg(string filePath, Firmware firmware);
        bool Prepare(Firmware firmware);
        bool CheckHex(Stream stream, Firmware firmware);
        bool CheckSave(Stream stream, Firmware firmware);
        bool LoadBin(Stream stream, Firmware firmware);
    }
}
