/*
 * Holds calibration data for seven gas components, each an ElementCalibration with standard-sample
 * concentrations, measured responses and an integer Level. The constructor gives every component
 * an empty calibration at level 0, so callers can append to the lists right away without null
 * checks.
 */
using System.Collections.Generic;

namespace Welnovel.Analytic31.ExportMiddleToEnergy
{
    /// <summary>
    /// 组分标定值
    /// </summary>
    public class CalibrationCharacteristic
    {
        public CalibrationCharacteristic()
        {
            // Each component gets its own instance, so adding points to one component's lists
            // leaves the others unchanged.
            H2 = new ElementCalibration(0);
            CH4 = new ElementCalibration(0);
            C2H2 = new ElementCalibration(0);
            C2H4 = new ElementCalibration(0);
            C2H6 = new ElementCalibration(0);
            CO = new ElementCalibration(0);
            CO2 = new ElementCalibration(0);
        }


        /// <summary>
        /// 氢气
        /// </summary>
        public ElementCalibration H2 { get; set; }

        /// <summary>
        /// 甲烷
        /// </summary>
        public ElementCalibration CH4 { get; set; }

        /// <summary>
        /// 乙炔
        /// </summary>
        public ElementCalibration C2H2 { get; set; }

        /// <summary>
        /// 乙烯
        /// </summary>
        public ElementCalibration C2H4 { get; set; }

        /// <summary>
        /// 乙烷
        /// </summary>
        public ElementCalibration C2H6 { get; set; }

        /// <summary>
        /// 一氧化碳(非更新)
        /// </summary>
        public ElementCalibration CO { get; set; }

        /// <summary>
        /// 二氧化碳（非更新）
        /// </summary>
        public ElementCalibration CO2 { get; set; }
    }

    /// <summary>
    /// 组分定标
    /// </summary>
    public class ElementCalibration
    {
        /// <summary>
        /// Both lists start empty and are independent objects; nothing here keeps their lengths
        /// equal, so pairing a concentration with its response is left to the caller.
        /// </summary>
        public ElementCalibration(int level = 0)
        {
            Concentrations = new List<double>();
            Responses = new List<double>();
            Level = level;
        }

        /// <summary>
        /// 浓度对应的标样值
        /// </summary>
        public List<double> Concentrations { get; set; }

        /// <summary>
        /// 响应值
        /// </summary>
        public List<double> Responses { get; set; }

        /// <summary>
        /// 系数(非更新)
        /// </summary>
        public int Level { get; set; }
    }
}
