/*
 * Defines one member, Calc, whose underlying value is zero.
 */
namespace Welnovel.Analytic31.ExportMiddleToEnergy
{
    using Properties;

    /// <summary>
    ///     Тип графика.
    /// </summary>
    public enum ExportMiddleToEnergyChromatogramType
    {        
        Calc
    }
}
