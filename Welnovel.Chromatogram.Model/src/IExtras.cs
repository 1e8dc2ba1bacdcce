/*
 * Exposes the Extras object held by the implementing object.
 */
namespace Welnovel.Chromatogram.Model
{
    public interface IExtras
    {
        Extras Extras { get; }
    }
}
