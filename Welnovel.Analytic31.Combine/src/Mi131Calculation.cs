using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Chromatogram.Checkup;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Quantitation;
using Welnovel.Controls.Common;
using System.Data;
using Welnovel.ReportHelper;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// Rounding and uncertainty options for the reports. RoundFormat and RoundByRule3 are separate
    /// settings and are not reconciled here.
    /// </summary>
    public class Mi131Settings
    {
        /// <summary>
        /// Формат округления отчетов
        /// </summary>
        public string RoundFormat { get; set; }

        /// <summary>
        /// Флаг округления отчетов по правилам округления.
        /// </summary>
        public bool RoundByRule3 { get; set; }

        /// <summary>
        /// Доля вероятности для неопределенных вариантов
        /// </summary>
        public Gost31369UncertaintyOutOfRange UndefinesVariants { get; set; }
    }
    /// <summary>
    /// Flat carrier for the per-component values held by ComponentAllChromsConcResult. It has no
    /// derivation logic, so the values are whatever the caller copies in.
    /// </summary>
    public class DataInput
    {
        public int AmountOfMeasurements { get; set; }
        public List<SingleChromResult> ChromResults { get; set; }
        public Peak Component { get; set; }
        public string ComponentName { get; set; }
        public double ConcAvg { get; set; }
        public string Group { get; set; }
        public double PreConcAvg { get; set; }
    }
    /// <summary>
    /// Groups the input chromatograms, the coefficient table and the acceptability table for one
    /// calibration report sheet.
    /// </summary>
    public class ReportCalibrationControl
    {
        public string ReportListName { get; set; }

        public List<ReportInputChroms> ReportInputChroms { get; set; }

        public List<ReportCalibrationCoefs> ReportCalibrationCoefsTable { get; set; }

        public List<ReportAcceptability> ReportAcceptabilityTable { get; set; }

        public ReportCalibrationControl(string reportListName, List<ReportInputChroms> reportInputChroms, List<ReportCalibrationCoefs> reportCalibrationCoefsTable, List<ReportAcceptability> reportAcceptabilityTable)
        {
            this.ReportListName = reportListName;
            this.ReportInputChroms = reportInputChroms;
            this.ReportCalibrationCoefsTable = reportCalibrationCoefsTable;
            this.ReportAcceptabilityTable = reportAcceptabilityTable;
        }


        /// <summary>
        /// Builds one report row per concentration of each component, not one per component. The
        /// component-level K (Kgr) is repeated on every row of that component. Each row's
        /// chromatograms are then sorted by name.
        /// </summary>
        public static List<ReportCalibrationCoefs> GetReportCalibrationCoefsTable(Mi131Result result,
            CombineSettings settings)
        {
            var reportCalibrationCoefsTable = new List<ReportCalibrationCoefs>();

            foreach (var item in result.KResults)
            {
                string kGr;
                // A NaN K marks a coefficient that could not be computed. It is shown as "-"
                // rather than as "NaN".
                if (!double.IsNaN(item.K))
                {
                    // In test mode the empty format gives the default full-precision string.
                    // Otherwise the "e5" format prints five digits after the decimal point in
                    // exponent form, e.g. 0.000123456789 becomes "1.23457e-004".
                    kGr = item.K.ToString(settings.IsTestMode ? "" : "e5");
                }
                else
                {
                    kGr = "-";
                }

                foreach (var kResults in item.KResults)
                {
                    // Molar concentration uses a three-significant-digit rounding via Round("G3"),
                    // independent of test mode.
                    string molString = double.IsNaN(kResults.MolConc) ? "-" : (kResults.MolConc).Round("G3");
                    var reportPeakInChromsList = new List<ReportPeakInChrom>();
                    foreach (var peak in kResults.KResultsByConc)
                    {
                        string kInChromString;
                        if (double.IsNaN(peak.K))
                        {
                            kInChromString = "-";
                        }
                        else
                        {
                            kInChromString = peak.K.ToString(settings.IsTestMode ? "" : "e5");
                        }
                        reportPeakInChromsList.Add(new ReportPeakInChrom()
                        {
                            ChromNum = peak.ChromName,
                            KInChrom = kInChromString
                        });
                    }
                    reportCalibrationCoefsTable.Add(new ReportCalibrationCoefs()
                    {
                        PeakName = item.ComponentName,
                        MolConc = molString,
                        ChromResults = reportPeakInChromsList,
                        Kaver = kResults.KAvgByConc.ToString(settings.IsTestMode ? "" : "e5"),
                        Kgr = kGr
                    });
                }
            }

            // Sorting is done in a separate pass after all rows are built. The orderby compares
            // ChromNum as strings, so "10" sorts before "2".
            foreach (var reportItem in reportCalibrationCoefsTable)
            {
                var queryOrderedByNumber = from e in reportItem.ChromResults
                                           orderby e.ChromNum
                                           select e;

                // Replaces the list instead of sorting in place. Any outside reference to the old
                // ChromResults list keeps the unsorted order.
                reportItem.ChromResults = queryOrderedByNumber.ToList();
            }

            return reportCalibrationCoefsTable;
        }
    }
    public class ReportCalibrationCoefs
    {
        public string PeakName { get; set; }

        public string MolConc { get; set; }

        public List<ReportPeakInChrom> ChromResults { get; set; }

        public string Kaver { get; set; }

        public string Kgr { get; set; }
    }
    public class ReportAcceptability
    {
        public string PeakName { get; set; }

        public string MolConc { get; set; }

        public string Range { get; set; }

        public string Normative { get; set; }

        public string Acceptability { get; set; }
    }
    /// <summary>
    /// Groups the tables for one composition report sheet: inputs, routine-control results, final
    /// concentrations and periodic-control results.
    /// </summary>
    public class ReportCalcComposition
    {
        public string ReportListName { get; set; }

        public List<ReportInputChroms> ReportInputChroms { get; set; }

        public List<ReportCalcCompositionOperativeControl> ReportCalcCompositionOperativeControlTable { get; set; }

        public List<ReportCalcResults> ReportCalcResultsTable { get; set; }

        public List<ReportPeriodControl> ReportPeriodControlTable { get; set; }

        public ReportCalcComposition(string reportListName, List<ReportInputChroms> reportInputChroms, List<ReportCalcCompositionOperativeControl> reportCalcCompositionOperativeControlTable, List<ReportCalcResults> reportCalcResultsTable, List<ReportPeriodControl> reportPeriodControlTable)
        {
            this.ReportListName = reportListName;
            this.ReportInputChroms = reportInputChroms;
            this.ReportCalcCompositionOperativeControlTable = reportCalcCompositionOperativeControlTable;
            this.ReportCalcResultsTable = reportCalcResultsTable;
            this.ReportPeriodControlTable = reportPeriodControlTable;
        }
    }
    public class ReportPeriodControl
    {
        public string PeakName { get; set; }

        public string MeasuredMol { get; set; }

        public string PassportMol { get; set; }

        public string Delta { get; set; }

        public string DeltaNorm { get; set; }

        public string Acceptability { get; set; }
    }
    /// <summary>
    /// MolConcDouble keeps the numeric value alongside the formatted MolConc string, so values can
    /// be compared or ordered without parsing text.
    /// </summary>
    public class ReportCalcResults
    {
        public string PeakName { get; set; }

        public string MolConc { get; set; }

        public double MolConcDouble { get; set; }

        public string U { get; set; }
    }
    public class ReportPeakInChrom
    {
        public string ChromNum { get; set; }

        public string ChromDate { get; set; }

        public string PeakConc { get; set; }

        public string KInChrom { get; set; }
    }
    public class ReportCalcCompositionOperativeControl
    {
        public List<ReportPeakInChrom> PeakInChrom { get; set; }

        public string PeakName { get; set; }

        public string Delta { get; set; }

        public string DeltaNorm { get; set; }

        public string Acceptability { get; set; }
    }

    public class ReportInputChroms
    {
        public string ChromDate { get; set; }
        public string ChromNumber { get; set; }
    }
    /// <summary>
    /// K results come from calibration and concentration results from measurement. The three
    /// collections are filled independently and are not checked against one another here.
    /// </summary>
    public class Mi131Result
    {
        public List<SingleComponentKResult> KResults { get; set; }

        public List<SingleConcResult> ConcResults { get; set; }

        public Mi131InputConcResult InputConcResults { get; set; }
    }

    /// <summary>
    /// The list is created in the constructor, so a new instance always has an empty list rather
    /// than null.
    /// </summary>
    public class Mi131InputConcResult
    {
        public List<Mi131InputSingleConcResult> ConcResults { get; set; }

        public Mi131InputConcResult()
        {
            ConcResults = new List<Mi131InputSingleConcResult>();
        }
    }
    /// <summary>
    /// KResults is initialised inline, so a new instance has an empty per-concentration list.
    /// Components with no data therefore produce no report rows.
    /// </summary>
    public class SingleComponentKResult
    {
        /// <summary>
        /// Название компонента
        /// </summary>
        public string ComponentName { get; set; }

        /// <summary>
        /// Концентрация компонента
        /// </summary>
        public double Concentration { get; set; }

        /// <summary>
        /// Допустимое значение повторяемости значений К
        /// </summary>
        public double KRange { get; set; }

        /// <summary>
        /// Размах полученных значений К повторного проведения градуировки 
        /// для соответствующих им массы и концентрации
        /// </summary>
        public double R { get; set; }

        /// <summary>
        /// Признак попадания в норматив
        /// </summary>
        public bool IsKInLimit { get; set; }

        /// <summary>
        /// Коэффициент К по формуле 21.
        /// </summary>
        public double K { get; set; }

        /// <summary>
        /// Максимальное значение К из определений для всех доступных
        /// концентраций и всех хроматограмм
        /// </summary>
        public double Kmax { get; set; }

        /// <summary>
        /// Минимальное значение К из определений для всех доступных
        /// концентраций и всех хроматограмм
        /// </summary>
        public double Kmin { get; set; }

        /// <summary>
        /// Среднее значение К из определений для всех доступных
        /// концентраций и всех хроматограмм
        /// </summary>
        public double Kavg { get; set; }

        /// <summary>
        /// Набор значений К на определенную концентрацию
        /// </summary>
        public List<SingleConcKResult> KResults = new List<SingleConcKResult>();
    }
    /// <summary>
    /// KResultsByConc is initialised inline. An empty list yields a report row with no chromatogram
    /// entries.
    /// </summary>
    public class SingleConcKResult
    {
        /// <summary>
        /// Вычисленная молярная концентрация
        /// </summary>
        public double MolConc { get; set; }

        /// <summary>
        /// Среднее значение К из определений для всех доступных хроматограмм для определенной концентрации
        /// </summary>
        public double KAvgByConc { get; set; }

        /// <summary>
        /// Размах полученных значений К повторного проведения градуировки 
        /// для соответствующих им массы и концентрации
        /// </summary>
        public double KRangeByConc { get; set; }

        /// <summary>
        /// Допустимое значение повторяемости значений К
        /// </summary>
        public double KRangeNormByConc { get; set; }

        /// <summary>
        /// Признак попадания в норматив
        /// </summary>
        public bool KAcceptabilityByConc { get; set; }

        public List<SingleChromKResult> KResultsByConc = new List<SingleChromKResult>();
    }
    public class SingleChromKResult
    {
        /// <summary>
        /// Имя хроматограммы
        /// </summary>
        public string ChromName { get; set; }

        /// <summary>
        /// Рассчитанный коэффициент К
        /// </summary>
        public double K { get; set; }
    }
    /// <summary>
    /// The three result collections are created inline, so consumers can add to them without a null
    /// check.
    /// </summary>
    public class SingleConcResult
    {
        /// <summary>
        /// Название компонента
        /// </summary>
        public string ComponentName { get; set; }

        /// <summary>
        /// Компонент
        /// </summary>
        public Peak Component { get; set; }

        /// <summary>
        /// Молярная концентрация
        /// </summary>
        public double MolConcentration { get; set; }

        /// <summary>
        /// Массовая концентрация 
        /// </summary>
        public double PreConcentration { get; set; }

        /// <summary>
        /// Норматив массовой концентрации
        /// </summary>
        public string NormValueTu0271 { get; set; }

        /// <summary>
        /// Расширенная неопределенность аттестованой величины
        /// </summary>
        public double U { get; set; }

        /// <summary>
        /// Размах результатов измерений c1 и c2, полученных в условиях повторяемости
        /// </summary>
        public double RReproduct { get; set; }

        public List<SingleChromConcResult> ChromsResults = new List<SingleChromConcResult>();

        public OperativeCalcSingleResult OperativeCalcResult = new OperativeCalcSingleResult();

        public PeriodicCalcSingleResult PeriodicCalcResult = new PeriodicCalcSingleResult();
    }

    public class PeriodicCalcSingleResult
    {
        public double Range { get; set; }

        public double UPreConc { get; set; }

        /// <summary>
        /// Признак попадания в норматив
        /// </summary>
        public bool Acceptability { get; set; }
    }
    public class SingleChromConcResult
    {
        public string ChromName { get; set; }

        public double Conc { get; set; }
    }
    public class OperativeCalcSingleResult
    {
        public Mi131InputSingleConcResult ConcResult { get; set; }

        public double RRepeat { get; set; }

        /// <summary>
        /// Признак попадания в норматив
        /// </summary>
        public bool Acceptability { get; set; }
    }
    /// <summary>
    /// Declares its own ConcAvg, which hides the computed ConcAvg of the base class. Through this
    /// type it is a plain stored value. Through a ComponentAllChromsConcResult reference the base
    /// getter is used, and that averages the base ChromResults.
    /// </summary>
    public class Mi131InputSingleConcResult : ComponentAllChromsConcResult
    {
        /// <summary>
        /// Абсолютное расхождение
        /// </summary>
        public double ConcDelta { get; set; }

        /// <summary>
        /// Относительное расхождение
        /// </summary>
        public double ConcDeltaRel { get; set; }

        /// <summary>
        /// Среднее значение молярной концентрации
        /// </summary>
        public double ConcAvg { get; set; }

        /// <summary>
        /// Результаты для каждой хроматограммы
        /// </summary>
        public List<Mi131SingleChromResult> ChromResults = new List<Mi131SingleChromResult>();
    }
    public class ComponentAllChromsConcResult
    {
        private double _concAvg;
        private double _preConcAvg;
        private int _amountOfMeasurements;

        /// <summary>
        /// Название компонента
        /// </summary>
        public string ComponentName { get; set; }

        /// <summary>
        /// Компонент
        /// </summary>
        public Peak Component { get; set; }

        /// <summary>
        /// Результаты для каждой хроматограммы
        /// </summary>
        public List<SingleChromResult> ChromResults { get; set; }

        /// <summary>
        /// Среднее значение концентрации
        /// </summary>
        public double ConcAvg
        {
            get
            {
                // Recomputed on every read while ChromResults has items, and the result overwrites
                // the stored field. A value set through the setter only survives while the list is
                // empty. With concentrations 2.0, 2.2 and NaN the average is NaN, because Average
                // does not skip NaN entries.
                _concAvg = ChromResults.Any() ? ChromResults.Select(x => x.Conc).Average() : _concAvg;
                return _concAvg;
            }
            set { _concAvg = value; }
        }

        /// <summary>
        /// Среднее значение предварительной концентрации
        /// </summary>
        public double PreConcAvg
        {
            get
            {
                // Unlike ConcAvg, this getter does not write the computed average back. Once
                // ChromResults is emptied it returns whatever was last set, not the last computed
                // mean.
                return ChromResults.Any() ? ChromResults.Select(x => x.PreConc).Average() : _preConcAvg;
            }
            set { _preConcAvg = value; }
        }

        /// <summary>
        /// Количество проанализированных хроматограмм
        /// </summary>
        public int AmountOfMeasurements
        {
            // The setter value is used only when ChromResults is empty. Otherwise the count is
            // always derived from the list.
            get
            {
                // Counts only chromatograms whose concentration is a real, non-zero number.
                // Entries with NaN or a value within 1e-15 of zero are excluded, so the count can
                // be lower than ChromResults.Count. With concentrations 1.5, NaN and 0 the count
                // is 1.
                return ChromResults.Any() ? ChromResults.Count(x => !double.IsNaN(x.Conc) && !x.Conc.IsEqual(0d, 1e-15)) : _amountOfMeasurements;

            }
            set { _amountOfMeasurements = value; }
        }

        /// <summary>
        /// Группа
        /// </summary>
        public string Group { get; set; }

        /// <summary>
        /// ChromResults starts as an empty list so the derived getters can call Any() without a
        /// null check. If the property is later set to null, all three getters throw.
        /// </summary>
        public ComponentAllChromsConcResult()
        {
            ChromResults = new List<SingleChromResult>();
        }
    }
    /// <summary>
    /// Adds an extra per-chromatogram value to SingleChromResult. It is stored in the hiding list
    /// of Mi131InputSingleConcResult.
    /// </summary>
    public class Mi131SingleChromResult:SingleChromResult
    {
        /// <summary>
        /// Результат неизвестного
        /// </summary>
        public double UnnormConcByAreaAndVolumeAndGradK { get; set; }
    }
    public class SingleChromResult
    {
        /// <summary>
        /// Имя хроматограммы
        /// </summary>
        public string ChromName { get; set; }

        /// <summary>
        /// Компонент
        /// </summary>
        public Peak Component { get; set; }

        /// <summary>
        /// Дата проведения анализа хроматограммы
        /// </summary>
        public DateTime AnalyseDate { get; set; }

        /// <summary>
        /// Масса ПГС в мг
        /// </summary>
        public double Conc { get; set; }

        /// <summary>
        /// Предварительное превращение
        /// </summary>
        public double PreConc { get; set; }

        /// <summary>
        /// Площадь пика
        /// </summary>
        public double S { get; set; }

        /// <summary>
        /// Объем дозы в мкл
        /// </summary>
        public double V { get; set; }
    }
}
