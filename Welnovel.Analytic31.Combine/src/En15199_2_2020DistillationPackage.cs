/*
 * Holds one chromatogram's weights and calculation results for the EN 15199-2:2020 residue method.
 * The calls must run in order. CalculateArea sums the normalization channel's areas first.
 * Standards then get a response factor from CalculateResponseFactor. Finally CalculateResidueAndRC
 * applies the averaged factor and copies the residue into the base package's Residue.
 */
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Analytic31.Combine.Calculations
{
    internal class En15199_2_2020DistillationPackage : DistillationPackage
    {
        public bool IsStandard { get; }
        public Channel OriginalNormalizationChannel { get; }
        public En15199_2_2020CalculationData En15199_2_2020Result { get; set; }
        public DistillationPackageResult DistillationPackage { get; set; }

        public En15199_2_2020DistillationPackage(string packageId, DistillationChannel dNormalizationChannel, Channel normalizationChannel, double weight, double totalWeight, bool isStandard)
            : base(packageId, dNormalizationChannel)
        {
            IsStandard = isStandard;
            OriginalNormalizationChannel = normalizationChannel;                        
            En15199_2_2020Result = new En15199_2_2020CalculationData()
            {
                Weight = weight,
                TotalWeight = totalWeight,
                OilConc = totalWeight == 0 ? 0 : weight / totalWeight * 100,
                WeightStd = totalWeight - weight,
                RF = 0
            };
        }

        public void CalculateArea(DistillationQfCoefficient qfCoefficient = default(DistillationQfCoefficient))
        {
            En15199_2_2020Result.Area = DistillationCommonFunctions.SumAreas(OriginalNormalizationChannel, qfCoefficient);
        }

        public void CalculateResponseFactor()
        {
            En15199_2_2020Result.CalculateResponseFactor();
        }

        /// <summary>
        /// This overwrites any RF computed earlier with the averaged value. For example, with Area
        /// 800, Weight 0.1, TotalWeight 1 and RF 1e-4, the residue is 100 - 80 = 20.
        /// </summary>
        public void CalculateResidueAndRC(double avgRF)
        {
            En15199_2_2020Result.RF = avgRF;
            En15199_2_2020Result.CalculateResidueAndRC();
            Residue = En15199_2_2020Result.Residue;
        }
    }

    internal class En15199_2_2020CalculationData
    {
        public double Area { get; set; }
        public double OilConc { get; set; }
        public double Weight { get; set; }
        public double WeightStd { get; set; }
        public double TotalWeight { get; set; }
        public double RC { get; set; }
        public double RCOriginal { get; set; }
        public double RF { get; set; }
        public double Residue { get; set; }

        public void CalculateResponseFactor()
        {
            // A zero or NaN area gives RF 0. With weight 0.1, total 1 and area 1000, RF is 1e-4.
            RF = Area.IsZeroOrNan() ? 0 : Weight / (TotalWeight * Area);
        }

        public void CalculateResidueAndRC()
        {
            Residue = RF.IsZeroOrNan() || Weight.IsZeroOrNan() ? 0 : 100 - Area * RF * TotalWeight * 100 / Weight;
            // RCOriginal is taken before the clamp below, so it keeps the unclamped value. For
            // example, a residue of -10 gives RCOriginal 110, while Residue becomes 0 and RC
            // becomes 100.
            RCOriginal = 100 - Residue;
            if (Residue < 0)
            {
                Residue = 0;
            }
            RC = RCOriginal > 100 ? 100 : RCOriginal;
        }
    }
}
