/*
 * Holds one chromatogram's inputs and results for the internal-standard distillation calculation,
 * and derives the factor used to scale its concentrations.
 */
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.Combine.Calculations
{
    internal class Astm5442_17DistillationPackage : DistillationPackage
    {
        public Astm5442_17DistillationPackage(string packageId, DistillationChannel dNormalizationChannel) : base(packageId, dNormalizationChannel, null)
        {
        }

        public double Area { get; set; }

        public double AreaStd { get; set; }

        public double ConcStd { get; set; }

        public DistillationPackageResult DistillationPackage { get; set; }

        public double Weight { get; set; }

        public double WeightStd { get; set; }

        public double NParaffinSum { get; set; }

        public double NonParaffinSum { get; set; }


        /// <summary>
        /// Returns ConcStd / AreaStd / Weight × WeightStd, or NaN when AreaStd or Weight is zero.
        /// For example, 2 / 400 / 0.5 × 10 = 0.1.
        /// </summary>
        public double Coeff5442()
        {
            if (AreaStd != 0 && Weight != 0)
            {
                return ConcStd / AreaStd / Weight * WeightStd;
            }
            return double.NaN;
        }
    }
}
