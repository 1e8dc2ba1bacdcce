/*
 * Exposes one read-only ChromatogramPackage so callers can reach the package an object holds.
 */
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.Calculation.Classes
{
    public interface IPackage
    {
        ChromatogramPackage Package { get; }
    }
}
