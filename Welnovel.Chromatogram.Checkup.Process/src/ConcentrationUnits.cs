using System;
using System.ComponentModel;
using Welnovel.Chromatogram.Checkup.Process.Helpers;

namespace Welnovel.Chromatogram.Checkup.Process
{
    /// <summary> 
    /// Единицы измерения концентрации
    /// </summary>
    [TypeConverterAttribute(typeof(ResourceEnumConverter)), Serializable]
    public enum ConcentrationUnits
    {
        mgml,
        ob,
        // The units the checkup editor (CheckupProcessUI) names.
        mkg,
        Mg,
        μkg,
        μg_min,
        mg_min
    }
}
