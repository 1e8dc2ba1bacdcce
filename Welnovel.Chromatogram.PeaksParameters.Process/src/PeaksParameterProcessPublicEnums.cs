/*
 * Public enums selecting a plates calculation method and an asymmetry formula; both route type
 * conversion through ResourceEnumConverter instead of the default enum converter.
 */
using System.ComponentModel;

namespace Welnovel.Chromatogram.PeaksParameters.Process {
    [TypeConverter( typeof( ResourceEnumConverter ) )]
    public enum PlatesCalcMethod {
        AreaHeightMethod,

        HalfPeakHeightMethod,

        TangentLineMethod,

        EmgMethod,
    }

    [TypeConverter( typeof( ResourceEnumConverter ) )]
    public enum AsymmetryFormula {
        Basic,

        Pharma,
    }
}
