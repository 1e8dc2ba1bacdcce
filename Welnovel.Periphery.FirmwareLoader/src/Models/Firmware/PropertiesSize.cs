/*
 * Byte widths of the text fields in Info's serialized block.
 */
namespace Welnovel.Periphery.FirmwareLoader.Models.Firmware
{
    public class PropertiesSize
    {
        public const int Name = 51;
        public const int Version = 21;
        public const int Comment = 256;
        public const int Hex = 51;
        public const int Rst = 51;
    }
}
