/*
 * Looks up a temperature correction coefficient for a liquid density in a fixed table of 35
 * ranges, each 0.01 wide, covering 0.6500 to 1.0000. Get rounds the density to four decimals,
 * finds the row whose inclusive bounds contain it and returns that row's coefficient, or NaN when
 * no row matches. The table is static, built once and only read.
 */
using System.Collections.Generic;
using System.Linq;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// Температурные поправки для пересчета значения плотности жидкости
    /// по диапазонам плотности.
    /// </summary>
    internal static class DensityToTemperatureCorrection
    {
        /// <summary>
        /// Rows run upward in density while the coefficient strictly falls, from 0.000962 for
        /// 0.6500–0.6599 down to 0.000515 for 0.9900–1.0000. Each row ends 0.0001 below the next
        /// row's start, so only values with more than four decimals can fall between rows, and the
        /// rounding in Get removes those. The last row alone ends on a round hundredth.
        /// </summary>
        static readonly List<CorrectionItem> CorrectionItems = new List<CorrectionItem>
                                                                   {
                                                                       new CorrectionItem(densityMin: 0.6500, densityMax: 0.6599, temperatureCorrection: 0.000962),
                                                                       new CorrectionItem(densityMin: 0.6600, densityMax: 0.6699, temperatureCorrection: 0.000949),
                                                                       new CorrectionItem(densityMin: 0.6700, densityMax: 0.6799, temperatureCorrection: 0.000936),
                                                                       new CorrectionItem(densityMin: 0.6800, densityMax: 0.6899, temperatureCorrection: 0.000925),
                                                                       new CorrectionItem(densityMin: 0.6900, densityMax: 0.6999, temperatureCorrection: 0.000910),
                                                                       new CorrectionItem(densityMin: 0.7000, densityMax: 0.7099, temperatureCorrection: 0.000897),
                                                                       new CorrectionItem(densityMin: 0.7100, densityMax: 0.7199, temperatureCorrection: 0.000884),
                                                                       new CorrectionItem(densityMin: 0.7200, densityMax: 0.7299, temperatureCorrection: 0.000870),
                                                                       new CorrectionItem(densityMin: 0.7300, densityMax: 0.7399, temperatureCorrection: 0.000857),
                                                                       new CorrectionItem(densityMin: 0.7400, densityMax: 0.7499, temperatureCorrection: 0.000844),
                                                                       new CorrectionItem(densityMin: 0.7500, densityMax: 0.7599, temperatureCorrection: 0.000831),
                                                                       new CorrectionItem(densityMin: 0.7600, densityMax: 0.7699, temperatureCorrection: 0.000818),
                                                                       new CorrectionItem(densityMin: 0.7700, densityMax: 0.7799, temperatureCorrection: 0.000805),
                                                                       new CorrectionItem(densityMin: 0.7800, densityMax: 0.7899, temperatureCorrection: 0.000792),
                                                                       new CorrectionItem(densityMin: 0.7900, densityMax: 0.7999, temperatureCorrection: 0.000778),
                                                                       new CorrectionItem(densityMin: 0.8000, densityMax: 0.8099, temperatureCorrection: 0.000765),
                                                                       new CorrectionItem(densityMin: 0.8100, densityMax: 0.8199, temperatureCorrection: 0.000752),
                                                                       new CorrectionItem(densityMin: 0.8200, densityMax: 0.8299, temperatureCorrection: 0.000738),
                                                                       new CorrectionItem(densityMin: 0.8300, densityMax: 0.8399, temperatureCorrection: 0.000725),
                                                                       new CorrectionItem(densityMin: 0.8400, densityMax: 0.8499, temperatureCorrection: 0.000712),
                                                                       new CorrectionItem(densityMin: 0.8500, densityMax: 0.8599, temperatureCorrection: 0.000699),
                                                                       new CorrectionItem(densityMin: 0.8600, densityMax: 0.8699, temperatureCorrection: 0.000686),
                                                                       new CorrectionItem(densityMin: 0.8700, densityMax: 0.8799, temperatureCorrection: 0.000673),
                                                                       new CorrectionItem(densityMin: 0.8800, densityMax: 0.8899, temperatureCorrection: 0.000660),
                                                                       new CorrectionItem(densityMin: 0.8900, densityMax: 0.8999, temperatureCorrection: 0.000647),
                                                                       new CorrectionItem(densityMin: 0.9000, densityMax: 0.9099, temperatureCorrection: 0.000633),
                                                                       new CorrectionItem(densityMin: 0.9100, densityMax: 0.9199, temperatureCorrection: 0.000620),
                                                                       new CorrectionItem(densityMin: 0.9200, densityMax: 0.9299, temperatureCorrection: 0.000607),
                                                                       new CorrectionItem(densityMin: 0.9300, densityMax: 0.9399, temperatureCorrection: 0.000594),
                                                                       new CorrectionItem(densityMin: 0.9400, densityMax: 0.9499, temperatureCorrection: 0.000581),
                                                                       new CorrectionItem(densityMin: 0.9500, densityMax: 0.9599, temperatureCorrection: 0.000567),
                                                                       new CorrectionItem(densityMin: 0.9600, densityMax: 0.9699, temperatureCorrection: 0.000554),
                                                                       new CorrectionItem(densityMin: 0.9700, densityMax: 0.9799, temperatureCorrection: 0.000541),
                                                                       new CorrectionItem(densityMin: 0.9800, densityMax: 0.9899, temperatureCorrection: 0.000528),
                                                                       new CorrectionItem(densityMin: 0.9900, densityMax: 1.0000, temperatureCorrection: 0.000515)
                                                                   };

        /// <summary>
        /// One table row: inclusive lower and upper density bounds and the coefficient for them;
        /// the values are set only through the constructor.
        /// </summary>
        class CorrectionItem
        {
            public CorrectionItem(double densityMin, double densityMax, double temperatureCorrection)
            {
                DensityMin = densityMin;
                DensityMax = densityMax;
                TemperatureCorrection = temperatureCorrection;
            }

            internal double DensityMin { get; set; }
            internal double DensityMax { get; set; }
            internal double TemperatureCorrection { get; set; }
        }

        /// <summary>
        /// Returns the coefficient of the row containing the rounded density, e.g. 0.73456 rounds
        /// to 0.7346, falls in 0.7300–0.7399 and yields 0.000857.
        /// </summary>
        public static double Get(double density)
        {
            // Rounding closes the 0.0001 gaps between rows: 0.65994 becomes 0.6599 and gets
            // 0.000962, while 0.65996 becomes 0.6600 and gets 0.000949; unrounded, both would miss
            // every row. Ties move away from zero rather than to the even digit.
            density = System.Math.Round(density, 4, System.MidpointRounding.AwayFromZero);
            // A linear scan over the 35 rows with both bounds inclusive; since rows don't overlap,
            // at most one can match.
            var item = CorrectionItems.FirstOrDefault(ci => ci.DensityMin <= density && ci.DensityMax >= density);
            // NaN marks densities outside 0.6500–1.0000 after rounding, such as 0.6499 or 1.0001,
            // and also a NaN input, since every comparison with NaN is false.
            return item == null ? double.NaN : item.TemperatureCorrection;
        }
    }
}
