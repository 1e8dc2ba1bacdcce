/*
 * Named command codes with explicit values 0 to 4. Unlike the other enums, it has no DataContract
 * attribute.
 */
namespace Welnovel.Panel.IPC
{
    public enum PanelCommand
    {
        Sleep = 0,
        Close = 1,
        Disconnect = 2,
        CalculationComplete = 3,
        ReleaseAnalytic = 4,
    }
}
