/*
 * Minimal contract for a settings item: one readable and writable Name.
 */
namespace Welnovel.Chromatogram.Checkup.Process
{
    public interface ISettingsItem
    {
        string Name { get; set; }
    }
}
