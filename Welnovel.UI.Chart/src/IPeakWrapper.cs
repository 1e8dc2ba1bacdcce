/*
 * Exposes read-only Peak, Channel and ChromatogramPackage values under one contract.
 */
using Welnovel.Chromatogram.Model;


namespace Welnovel.UI.Chart
{
    public interface IPeakWrapper
    {
        Peak Peak { get; }
        Channel Channel { get; }
        ChromatogramPackage Package { get; }
    }
}
