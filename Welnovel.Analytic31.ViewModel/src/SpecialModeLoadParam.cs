/*
 * Holds one special-mode load: IsCalcMiddle is fixed at construction, while the chromatogram info,
 * loaded chromatograms, provider list and package are settable.
 */
using System;
using System.Collections.Generic;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.ViewModel
{
    internal class SpecialModeLoadParam
    {
        public SpecialModeLoadParam(bool isCalcMiddle)
        {
            IsCalcMiddle = isCalcMiddle;
        }

        public bool IsCalcMiddle { get; private set; }

        public List<IChromatogramInfo> ChromatogramInfo { get; set; }

        /// <summary>
        /// A public delegate field, so any holder can replace or call it; it takes this object and
        /// a flag.
        /// </summary>
        public Action<SpecialModeLoadParam,bool> Finished;

        public List<Chromatogram.Model.Chromatogram> LoadedChromatograms { get; set; }

        public List<string> ProviderList { get; set; }

        public ChromatogramPackage Package { get; set; }
    }
}
