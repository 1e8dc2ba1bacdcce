using System;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// One row of the calibration-control and convergence table for a single component: Rk columns
    /// describe the spread of calibration factors, Rx columns the spread of measured contents. Each
    /// numeric value has a string twin formatted for the report, so both must be set together when
    /// a row is filled.
    /// </summary>
    public class CallibrationControlAndConvergenceTable
    {
        /// <summary>
        /// Пометка о получении компонента
        /// </summary>
        public bool GetStandard { get; set; }
        /// <summary>
        /// Имя компонента
        /// </summary>
        public string PeakName { get; set; }
        /// <summary>
        /// Хроматограмма с минимальным калибровочным коэффициетом
        /// </summary>
        public string RkMinChromNumber { get; set; }
        /// <summary>
        /// Хроматограмма с максимальным калибровочным коэффициетом
        /// </summary>
        public string RkMaxChromNumber { get; set; }
        /// <summary>
        /// Максимальный калибровочный коэффициет
        /// </summary>
        public Double RkMaxValue { get; set; }
        /// <summary>
        /// Максимальный калибровочный коэффициет
        /// для отчета
        /// </summary>
        public string RkMaxReport { get; set; }
        /// <summary>
        /// Минимальный калибровочный коэффициет
        /// </summary>
        public Double RkMinValue { get; set; }
        /// <summary>
        /// Минимальный калибровочный коэффициет
        /// для отчета
        /// </summary>
        public string RkMinReport { get; set; }
        /// <summary>
        /// Среднее арифметическое калибровочных
        /// коэффициентов
        /// </summary>
        public Double KAverageValue { get; set; }
        /// <summary>
        /// Среднее арифметическое калибровочных
        /// коэффициентов
        /// для отчета
        /// </summary>
        public string KAverageReport { get; set; }
        /// <summary>
        /// Разность калибровочных коэффициентов
        /// </summary>
        public Double RkDifferenceVaule { get; set; }
        /// <summary>
        /// Разность калибровочных коэффициентов
        /// для отчета
        /// </summary>
        public string RkDifferenceReport { get; set; }
        /// <summary>
        /// Норматив
        /// </summary>
        public Double RkNormativeValue { get; set; }
        /// <summary>
        /// Норматив
        /// для отчета
        /// </summary>
        public string RkNormativeReport { get; set; }
        /// <summary>
        /// Приемлемость
        /// </summary>
        public string CallibrationAcceptability { get; set; }
        /// <summary>
        /// Хроматограмма с минимальным значением содержания компонента
        /// </summary>
        public string RxMinChromNumber { get; set; }
        /// <summary>
        /// Хроматограмма с максимальным значением содержания компонента
        /// </summary>
        public string RxMaxChromNumber { get; set; }
        /// <summary>
        /// Максимальное значение содержания компонента
        /// </summary>
        public Double RxMaxValue { get; set; }
        /// <summary>
        /// Максимальное значение содержания компонента
        /// для отчета
        /// </summary>
        public string RxMaxReport { get; set; }
        /// <summary>
        /// Минимальное значение содержания компонента
        /// </summary>
        public Double RxMinValue { get; set; }
        /// <summary>
        /// Минимальное значение содержания компонента
        /// для отчета
        /// </summary>
        public string RxMinReport { get; set; }
        /// <summary>
        /// Среднее арифметическое
        /// концентраций
        /// </summary>
        public Double AverageConcentration { get; set; }
        /// <summary>
        /// Среднее арифметическое
        /// концентраций
        /// для отчета
        /// </summary>
        public string AverageConcentrationReport { get; set; }
        /// <summary>
        /// Разность содержаний
        /// </summary>
        public Double RxDifferenceVaule { get; set; }
        /// <summary>
        /// Разность содержаний
        /// для отчета
        /// </summary>
        public string RxDifferenceReport { get; set; }
        /// <summary>
        /// Норматив
        /// </summary>
        public Double RxNormativeValue { get; set; }
        /// <summary>
        /// Норматив
        /// для отчета
        /// </summary>
        public string RxNormativeReport { get; set; }
        /// <summary>
        /// Приемлемось
        /// </summary>
        public string ConvergenceAcceptability { get; set; }
    }
}
