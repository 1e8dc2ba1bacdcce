/*
 * Holds one stream's data for the ASTM 7169 calculation. It is a distillation package that also
 * keeps the original normalization channel, a standard flag and an Astm7169CalculationData record
 * of weights, area, response factor and residue. The methods are meant to be called in order:
 * CalculateArea fills the area, CalculateResponseFactor derives RF from it, and
 * CalculateResidueAndRC takes an RF value from the caller and derives residue and RC. Each package
 * method forwards to the data record, and the resulting residue is copied into the base package.
 */
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Analytic31.Combine.Calculations
{

    /// <summary>
    /// Класс обертка, содержащий данные для одного потока
    /// </summary>
    internal class Astm7169DistillationPackage : DistillationPackage
    {
        /// <summary>
        /// The third base argument is null. OilConc is weight as a percent of total weight, so
        /// weight 0.1 and total 10 give 1, and a zero total gives 0 instead of a division error.
        /// WeightStd is the remaining total minus weight.
        /// </summary>
        public Astm7169DistillationPackage(string packageId, DistillationChannel dNormalizationChannel, Channel normalizationChannel, double weight, double totalWeight, bool isStandard)
            : base(packageId, dNormalizationChannel, null)
        {
            IsStandard = isStandard;
            OriginalNormalizationChannel = normalizationChannel;
            Astm7169Result = new Astm7169CalculationData
            {
                Weight = weight,
                TotalWeight = totalWeight,
                OilConc = totalWeight == 0 ? 0 : weight / totalWeight * 100,
                WeightStd = totalWeight - weight,
                RF = 0,
            };
        }
        public bool IsStandard { get; }

        public Channel OriginalNormalizationChannel { get; }

        public Astm7169CalculationData Astm7169Result
        {
            get; set;
        }
        public DistillationPackageResult DistillationPackage { get; set; }
        public DistillationPackageResult CombineDistillationPackage { get; set; }

        /// <summary>
        /// Рассчитать сумму площадей
        /// </summary>
        public void CalculateArea(DistillationQfCoefficient qfCoefficient = default(DistillationQfCoefficient))
        {
            // The area is summed over the original channel passed in, not the distillation
            // channel, and the qf coefficient is applied to it.
            Astm7169Result.Area = DistillationCommonFunctions.SumAreas(OriginalNormalizationChannel, qfCoefficient, "");
        }

        public void CalculateResponseFactor()
        {
            Astm7169Result.CalculateResponseFactor();
        }

        /// <summary>
        /// Совместный расчет RC и остатка
        /// </summary>
        public void CalculateResidueAndRC(double avgRF)
        {
            // The passed RF replaces any RF computed earlier by CalculateResponseFactor, so the
            // residue always uses the caller's value.
            Astm7169Result.RF = avgRF;
            Astm7169Result.CalculateResidueAndRC();
            Residue = Astm7169Result.Residue;
            
        }
    }

    internal class Astm7169CalculationData
    {
        public double Area { get; set; }
        public double OilConc { get; set; }
        public double Weight { get; set; }
        public double WeightStd { get; set; }
        public double TotalWeight { get; set; }

        public double RC { get; set; }
        public double RCOriginal { get; set; }
        public double RCCrosslink { get; set; }
        public double RCCrosslinkOriginal { get; set; }
        public double RF { get; set; }
        public double LightPart7169 { get; set; }
        public double LightPartDifference { get; set; }
        public double Residue { get; set; }

        public void CalculateResponseFactor()
        {
            // RF = Weight / (TotalWeight * Area). For example, weight 0.1, total 10 and area 1000
            // give 1e-5. A zero or NaN area gives 0 rather than infinity.
            RF = Area.IsZeroOrNan() ? 0 : Weight / (TotalWeight * Area);
        }

        /// <summary>
        /// Совместный расчет RC и остатка
        /// </summary>
        public void CalculateResidueAndRC()
        {
            // Residue = 100 - Area*RF*TotalWeight*100/Weight. With RF 1e-5, total 10 and weight
            // 0.1, area 800 gives 100 - 80 = 20, and area 1000 gives 0. A zero or NaN RF or weight
            // yields 0.
            Residue = RF.IsZeroOrNan() || Weight.IsZeroOrNan() ? 0 : 100 - ((Area * RF * TotalWeight) * 100 / Weight);
            // RCOriginal is taken before Residue is clamped, so it can exceed 100. For example,
            // area 1200 gives residue -20, which leaves RCOriginal 120, Residue 0 and RC clamped
            // to 100.
            RCOriginal = 100 - Residue;
            if (Residue < 0) { Residue = 0; }
            RC = RCOriginal > 100 ? 100 : RCOriginal;
        }
    }
}
