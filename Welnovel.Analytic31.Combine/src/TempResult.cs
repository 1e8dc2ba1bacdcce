using System.Collections.Generic;
using Welnovel.Reference;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// Holds the intermediate results of one combining session: inputs, display tables, homogeneity
    /// flag, chromatogram sets for the acceptability tables and messages.
    /// </summary>
    public class TempResult
    {
        /// <summary>
        /// Справочник компонентов
        /// </summary>
        public Welnovel.Reference.Components ReferenceComponents { get; set; }

        /// <summary>
        /// Хроматограммы показываемые на форме ввода
        /// </summary>
        public List<Chromatogram1> InputCh1 { get; set; }

        /// <summary>
        /// Все пики для отображения в таблице 2 на форме
        /// смешения
        /// </summary>
        public List<ResultPeaksMassMolar2> PeaksComponentsShowTable2 { get; set; }

        public List<PeakComponent2> PeaksComponentsShow { get; set; }

        public List<PeakComponent2> PeaksComponentsShowGrad { get; set; }
        /// <summary>
        /// Хроматограммы на которых распространяется единообразие
        /// </summary>
        public bool IsHomogenious { get; set; }
        /// <summary>
        /// Хроматограммы, с помощью которых получают диапазон приемлемости
        /// </summary>
        public System.Collections.Generic.ICollection<ChromatogramWrapper1> Gost33012ChromatogramsCalc { get; set; }
        /// <summary>
        /// Хроматограммы, по которым рассчитывают калибровочные коэфициенты для заполнения таблицы приемлемаости 
        /// </summary>
        public System.Collections.Generic.ICollection<ChromatogramWrapper1> Gost33012ChromatogramsCalibration { get; set; }

        /// <summary>
        /// Калибровочные хроматограммы для заполнения Таблицы приемлемости
        /// </summary>
        public System.Collections.Generic.ICollection<ChromatogramWrapper1> CalibrationChromatograms { get; set; }
        /// <summary>
        /// Numbers of the chromatograms holding the extreme Rk and Rx values.
        /// </summary>
        public string RkmaxChromatogram { get; set; }
        public string RkminChromatogram { get; set; }
        public string RxmaxChromatogram { get; set; }
        public string RxminChromatogram { get; set; }
        /// <summary>
        /// Сообщения по компонентам и их калибровкам
        /// </summary>
        public string ComponentsMessage{get;set;}
        /// <summary>
        /// Сообщения по ошибкам в таблице концентраций
        /// </summary>
        public string ErrorConcentrationsMessage{get;set;}
    }
}
