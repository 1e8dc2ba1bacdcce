/*
 * Declares the event kinds, shown as localized text through ResourceEnumConverter, and an internal
 * two-valued retention kind, time or index.
 */
using System.ComponentModel;
using Welnovel.Chromatogram.Recognition.Process.Helpers;

namespace Welnovel.Chromatogram.Recognition.Process
{
    /// <summary>
    /// The converter looks up a resource such as EventType_Width and falls back to the plain member
    /// name when none exists.
    /// </summary>
    [TypeConverter(typeof(ResourceEnumConverter))]
    public enum EventType
    {
        Disable2Time,
        Single2Time,
        HorzBackward2Time,
        HorzForward2Time,
        Merge2Time,

        Valley2Time,
        Width,
        Threshold,
        Asymmetry,
        MinHeight,
        MinArea,
        MinWidth,

        Rider,
        Base,
        Plateau,

        Through2Time
    }

    internal enum RetentionType
    {
        Time,
        Index
    }
}
