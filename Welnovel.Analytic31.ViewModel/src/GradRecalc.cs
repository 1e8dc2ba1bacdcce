/*
 * Message that carries a chromatogram package plus flags choosing the recalculation steps; the
 * constructor sets only the package, so every flag starts false.
 */
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.ViewModel
{
    /// <summary>
    /// WCF Grad Recalc Message
    /// </summary>
    internal class GradRecalc
    {
        public GradRecalc(ChromatogramPackage package)
        {
            Package = package;
        }
        public ChromatogramPackage Package { get; set; }
        public bool IsFillComponents { get; set; }
        public bool IsFillGradLevelTable { get; set; }
        public bool IsFillProcessSettings { get; set; }
        public bool IsCalc { get; set; }
    }
}
