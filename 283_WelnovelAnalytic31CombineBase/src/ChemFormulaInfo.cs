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
    }
}
