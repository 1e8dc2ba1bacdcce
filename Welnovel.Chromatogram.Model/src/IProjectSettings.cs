/*
 * Project setting telling whether peak search uses extended settings.
 */
namespace Welnovel.Chromatogram.Model
{
    public interface IProjectSettings
    {
        bool PeakSearchUseExtendedSettings { get; }
    }
}
