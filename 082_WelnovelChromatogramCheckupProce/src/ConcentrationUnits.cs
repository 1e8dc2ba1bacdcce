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
        ob
    }
}
