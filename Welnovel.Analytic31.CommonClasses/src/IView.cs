/*
 * Exposes a read-only chromatogram package for a view.
 */
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.CommonClasses
{
    public interface IView
    {
        ChromatogramPackage ChromatogramPackage { get; }
    }

}
