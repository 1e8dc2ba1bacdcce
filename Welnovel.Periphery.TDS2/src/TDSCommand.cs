/*
 * Command codes numbered from zero; reordering members changes their values.
 */
namespace Welnovel.Periphery.TDS2
{
    public enum TdsCommand
    {
        AddMode = 0,
        DeleteMode,
        RefreshMode,
        RunMode,
        SaveConfig,
        UploadFirmware,
    }
}
