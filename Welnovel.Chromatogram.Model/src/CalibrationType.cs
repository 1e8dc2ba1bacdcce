/*
 * Calibration methods with localized display names. In XML the first three members are written
 * under other names: ExternalStandard as Absolute, InternalStandard as ExternalStandard.
 */
using System.ComponentModel;
using System.Xml.Serialization;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Chromatogram.Model
{
    [TypeConverter(typeof(ResourceEnumConverter))]
    public enum CalibrationType
    {
        [XmlEnum(Name = "Absolute")]
        ExternalStandard,

        [XmlEnum(Name = "ExternalStandard")]
        InternalStandard,

        [XmlEnum(Name = "InternalStandard")]
        InternalStandardWithEffectiveVolume,

        None,

        Normalization,
        AutoCalibration,
        AutoIsotopeCalibration,
    }
}
