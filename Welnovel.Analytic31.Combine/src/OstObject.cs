namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// Концентрации компонента
    /// </summary>
    public class OstObject
    {
        /// <summary>
        /// Название компонента
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Молярная концентрация идеального газа, %
        /// </summary>
        public double CIdealGasMolar { get; set; }
        /// <summary>
        /// Молярная концентрация реального газа, %
        /// </summary>
        public double CRealGasMolar { get; set; }
        /// <summary>
        /// Молярная концентрация б/р, %
        /// </summary>
        public double COstGasMolar { get; set; }
        /// <summary>
        /// Массовая концентрация идеального газа, %
        /// </summary>
        public double CIdealGasMass { get; set; }
        /// <summary>
        /// Массовая концентрация реального газа, %
        /// </summary>
        public double CRealGasMass { get; set; }
        /// <summary>
        /// Массовая концентрация б/р, %
        /// </summary>
        public double COstGasMass { get; set; }
    }
}
