namespace Welnovel.Analytic31.CommonClasses.UI
{
    // Represents an HSV color
    /// <summary>
    /// Значения цвета в модели HSV.
    /// </summary>
    public struct HSV
    {
        /// <summary>
        /// Channel values whose ranges are set by the code that uses them.
        /// </summary>
        public double H;
        public double S;
        public double V;
    }
}
