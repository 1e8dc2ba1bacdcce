/*
 * Message that carries a chromatogram package to save; it is set once in the constructor.
 */
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.ViewModel
{
    /// <summary>
    /// WCF Grad Save Message
    /// </summary>
    internal class GradSave
    {
        public GradSave(ChromatogramPackage package)
        {
            Package = package;
        }
        public ChromatogramPackage Package { get; private set; }
    }
}
