/*
 * Chromatograph models and detector kinds for the checkup process; both enums display through
 * ResourceEnumConverter, which looks up resource text keyed as type name, underscore and member
 * name.
 */
using System;
using System.ComponentModel;
using Welnovel.Chromatogram.Checkup.Process.Helpers;

namespace Welnovel.Chromatogram.Checkup.Process
{
    /// <summary>  
    /// Тип хроматографа
    /// </summary>
    [TypeConverterAttribute(typeof(ResourceEnumConverter)), Serializable]
    public enum ChromatographType
    {
        Crystal2000M,
        Crystal5000,
        Crystal7000,
        Crystal9000,
        GasChrom2000,
        BsdCrystal,
        Hplc2014
    }

    /// <summary>
    /// Detectors.GetDetectorType maps detector names to these members and returns None when nothing
    /// matches.
    /// </summary>
    [TypeConverterAttribute(typeof(ResourceEnumConverter))]
    public enum DetectorType
    {
        None,
        Pid,
        Ecd,
        Pfd,
        Dtp,
        Fid,
        Tid,
        Dtx,
        Pdd,
        Hid,
        Cld,
        Uvd,
        Dad,
        Rid,
        Cd,
        Elsd,
        Echd,
        Fld,
        Msd,
        Pfpd
    }
}
