using System.Collections.Generic;

namespace Welnovel.Analytic31.Combine.Base
{
    /// <summary>
    /// Разбор химической формулы компонента (атомы, молярная масса); разбор - из
    /// TemperatureFractions.ChemFormulaInfo.
    /// </summary>
    public class ChemFormulaInfo : global::TemperatureFractions.ChemFormulaInfo
    {
        public ChemFormulaInfo(string formula)
            : base(formula)
        {
        }

        /// <summary>
        /// Пустая формула (без атомов), до заполнения из справочника.
        /// </summary>
        public ChemFormulaInfo()
            : base(string.Empty)
        {
        }

        /// <summary>
        /// Пикам всех списков, которым справочник не дал формулу, - формула, разобранная из имени пика.
        /// </summary>
        public static void SetFormulaByName(params IEnumerable<PeakWrapper>[] peakLists)
        {
            foreach (var peaks in peakLists)
            {
                foreach (var peak in peaks)
                {
                    if (peak.ChemFormula == null)
                    {
                        peak.ChemFormula = new ChemFormulaInfo(peak.Name);
                    }
                }
            }
        }
    }
}
