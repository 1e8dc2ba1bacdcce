/*
 * UI command codes 0 to 4; members after the first are numbered implicitly.
 */
namespace Welnovel.Periphery.TDS2
{
    public enum TdsCommandToUi
    {
        UpdateModes = 0,
        UpdateMode,
        AddMode,
        DeleteMode,
        UpdateConfig
    }
}
