/*
 * Holds one temperature range, a label built from its two bounds, and a list of named fractions
 * that starts empty.
 */
using System.Collections.Generic;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// 汇总报表 温度馏程类型
    /// </summary>
    internal class ReportTempRange
    {
        /// <summary>
        /// 馏程 起始温度
        /// </summary>
        public double BeginTemperature { get; set; }

        /// <summary>
        /// 馏程 终止温度
        /// </summary>
        public double EndTemperature { get; set; }

        /// <summary>
        /// 馏程名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        ///组分
        /// </summary>
        public List<System.Tuple<string, DistTemperatureFraction>> Fractions { get; set; }

        public ReportTempRange(double beginTemperature, double endTemperature)
        {
            BeginTemperature = beginTemperature;
            EndTemperature = endTemperature;
            // Name is set only here, so later changes to BeginTemperature or EndTemperature do not
            // update it.
            Name = GetName(beginTemperature, endTemperature);
            Fractions = new List<System.Tuple<string, DistTemperatureFraction>>();
        }

        public static string GetName(double beginTemperature, double endTemperature)
        {
            // Each bound uses default double formatting under the current culture, so GetName(100,
            // 200.5) gives "100 - 200.5" where the decimal separator is a point.
            return $"{beginTemperature} - {endTemperature}";
        }
    }
}
