/*
 * Holds one explosive-gas result section as plain settable properties with no logic or validation,
 * so the code that fills it must keep the values consistent.
 */
using Welnovel.Chromatogram.Model;

namespace Welnovel.Chromatogram.Report2.Sections
{
    public class ExplosiveResult
    {
        /// <summary>
        /// Stays null until assigned, and nothing here checks or interprets the string content.
        /// </summary>
        public string CowardDiagram { get; set; }

        public string ElicottDiagram { get; set; }

        // 画布宽
        public double Width { get; set; }

        // 画布高
        public double Height { get; set; }

        /// <summary>
        /// Like the other flags, this defaults to false, so an unset instance reports false rather
        /// than unknown.
        /// </summary>
        public bool IsDiluentGasN2 { get; set; }

        public bool IsCalcForG3 { get; set; }

        // 稀释气体类型
        public string DiluentGas { get; set; }

        // 气体计算类型（N2/CO2）
        public string CalcForGases { get; set; }

        // 爆炸性气体百分比
        public double ComPercentExplosiveGases { get; set; }

        /// <summary>
        /// The bottom, top and middle limits are set independently, and nothing here keeps them in
        /// order.
        /// </summary>
        public double BotExposiveLimitForMixedGas { get; set; }

        public double TopExposiveLimitForMixedGas { get; set; }

        public double MiddleExposiveLimitForMixedGas { get; set; }

        public double ExcessNitrogen { get; set; }

        public double ExcessCarbonDioxide { get; set; }

        public double OxygenPercentWhenN2 { get; set; }

        public double OxygenPercentWhenCo2 { get; set; }

        /// <summary>
        /// An unset numeric property reads as 0, which cannot be told apart from a computed zero.
        /// </summary>
        public double CoordinateX { get; set; }

        public double CoordinateY { get; set; }

        public double RatioGraham { get; set; }

        public double RatioYoung { get; set; }

        public double RatioWillet { get; set; }

        public double RatioMorris { get; set; }

        public double RatioJones { get; set; }

        public double RatioCoCo2 { get; set; }

        public double RatioCh { get; set; }

        public double DesorbedHydrocarbonsIndex { get; set; }

        public double ResidualGasRelation { get; set; }

        /// <summary>
        /// This point pair is stored separately from CoordinateX and CoordinateY, and the class
        /// does not link the two pairs.
        /// </summary>
        public double EllicottPointX { get; set; }

        public double EllicottPointY { get; set; }
    }
}
