namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// One row of table 2 on the mixing form: display strings for molar and mass values with their
    /// uncertainties, plus the same four values as doubles for further calculation.
    /// </summary>
    public class ResultPeaksMassMolar2
    {
        /// <summary>
        /// Имя
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Молярная концентрация
        /// </summary>
        public string MolarConcentration { get; set; }
        /// <summary>
        /// Молярная неопределенность
        /// </summary>
        public string MolarUncertainty { get; set; }
        /// <summary>
        /// Массовая концентрация
        /// </summary>
        public string MassConcentration { get; set; }
        /// <summary>
        ///  Массовая неопределенность
        /// </summary>
        public string MassUncertainty { get; set; }
        /// <summary>
        /// Молярная концентрация double
        /// </summary>
        public double MolarConcentrationDouble { get; set; }
        /// <summary>
        /// Массовая концентрация double
        /// </summary>
        public double MassConcentrationDouble { get; set; }
        /// <summary>
        /// Молярная неопределенность double
        /// </summary>
        public double MolarUncertaintyDouble { get; set; }
        /// <summary>
        ///  Массовая неопределенность double
        /// </summary>
        public double MassUncertaintyDouble { get; set; }
    }
}
