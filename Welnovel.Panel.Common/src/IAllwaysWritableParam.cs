namespace Welnovel.Panel.Common
{
    /// <summary>
    /// A param whose values are written at its own frequency, whatever the device's rate.
    /// </summary>
    public interface IAllwaysWritableParam
    {
        double Frequency { get; }
    }
}
