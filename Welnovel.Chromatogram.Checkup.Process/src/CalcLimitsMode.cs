using System;
using System.ComponentModel;
using Welnovel.Chromatogram.Checkup.Process.Helpers;

namespace Welnovel.Chromatogram.Checkup.Process
{
    /// <summary>  
    /// Тип расчета метрологических параметров
    /// </summary>
    [TypeConverterAttribute(typeof(ResourceEnumConverter)), Serializable]
    public enum CalcLimitsMode
    {
        NotCalc,
        Standard,
        VolumePercents,
        Hplc,
        // The modes the checkup editor (CheckupProcessUI) names.
        Full,
        CheckLimits,
        CheckDetectability,
        Manual
    }
}
