/*
 * Extends DhaPeakWrapper with a synonym test that is true only when the peak has a component whose
 * names contain the given name.
 */
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Reference.Helpers;

namespace Welnovel.Analytic31.Combine.Calculations
{
    internal static class SynonimHelper
    {
        public static bool IsSynonim(this DhaPeakWrapper peak, string name)
        {
            return peak.Component != null && peak.Component.Names.IsContains(name);
        }
    }
}
