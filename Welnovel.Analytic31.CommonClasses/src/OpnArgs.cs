namespace Welnovel.Analytic31.CommonClasses
{
    /// <summary>
    /// Represents input args for OPN
    /// </summary>
    public class OpnArgs
    {
        /// <summary>
        /// Gets or sets evaluating expression
        /// </summary>
        public string Expression { get; set; }

        /// <summary>
        /// Gets or sets x parameter
        /// </summary>
        public double X { get; set; }

        /// <summary>
        /// Gets or sets y parameter
        /// </summary>
        public double Y { get; set; }

        /// <summary>
        /// Gets or sets Z parameter
        /// </summary>
        public double Z { get; set; }

        /// <summary>
        /// Gets or sets flag of empty formula (not assigned)
        /// </summary>
        public bool IsEmptyFormula { get; set; }
    }
}
