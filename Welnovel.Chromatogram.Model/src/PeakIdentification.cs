using System.ComponentModel;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Chromatogram.Model
{
    /// <summary>
    /// Values follow declaration order, so inserting a member renumbers every one after it.
    /// </summary>
    [TypeConverter(typeof(ResourceEnumConverter))]
    public enum PeakIdentification
    {
        /// <summary>
        /// Display text is looked up as PeakIdentification_MemberName.
        /// </summary>
        Usual,
        Reper,
        Undetected,
        Confirmative,
        // Appended for the Combine standards (Welnovel.Analytic31.Combine: Gost31371, Gost54484, Gost57975, StoRaldeza56), in this project's order.
        Target,
        Unverified,
        EstimatedTime,
        Fake,
        UnidentifiedQualifying,
        Unidentified,
        Methane,
        Unnormed,
        Isothermal,
        Auto,
        BadTail,
        ByConcentration,
        InternalStandard
    }
}
