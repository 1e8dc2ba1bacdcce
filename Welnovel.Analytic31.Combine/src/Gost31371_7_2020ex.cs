/*
 * Works out per-component concentrations and uncertainties for a set of chromatograms. It picks a
 * calibration method (A, B or V) for each component name, derives calibration factors from the
 * calibration peaks, turns analysed and control peak areas into concentrations, balances or
 * normalises each chromatogram's total, and attaches uncertainties from the built-in tables. All
 * working state travels on PeakWrapper objects: results go into Conc, Conc2 and string-keyed
 * Extras, and later steps read those back. So GetPeakMethods must run first, each calibration step
 * (GetCalibratedPeaksMethodAorB, GetCalibratedPeaksMethodV) before its concentration step, and
 * CalcUncertainty only once Conc2 values exist. The only mutable shared state is the static
 * UncertOutOfRange switch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Analytic31.Calculation;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Model;
using Welnovel.Reference.Helpers;
using Welnovel.ReportHelper;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// All members are static. Apart from UncertOutOfRange, the class holds only constants and
    /// read-only table references, and it also reads DataPreparation's static flags. Every reader
    /// of the method extra falls back to Gost31371Method.A when a peak has none.
    /// </summary>
    public class Gost31371_7_2020ex
    {
        // Идентификатор расчета
        public const string Id = "Gost31371_7_2020";
        // Имя группы C6+ в таблицах неопределенности и в отчёте
        public const string C6PlusName = "C6+";

        // Сообщения об ошибках (элементами которых может быть дополнительная строка отформатированная с помощью string.Format, например, компонент)
        public const string MsgConcOutOfRange = "Gost31371_7_2020ConcOutOfRange";
        /// <summary>
        /// Added by CalcUncertainty, with the peak name as value, when the package has fewer than
        /// five Analysis or Control chromatograms and the peak's delta came from its own spread or
        /// could not be found.
        /// </summary>
        public const string MsgAnalysesLess5 = "Gost31371_7_2020AnalysesLess5";
        /// <summary>
        /// Added, with the name as value, to every usable peak of a method-V calibration group when
        /// some concentration level has between one and four peaks with positive area.
        /// </summary>
        public const string MsgLevelsLess5 = "Gost31371_7_2020LevelsLess5";
        /// <summary>
        /// Added when the кислород, азот or диоксид углерода sub-range that method V refits after a
        /// failed acceptance check holds fewer than two distinct levels; the refit still runs.
        /// </summary>
        public const string MsgCalibrationLevels = "Gost31371_7_2020CalibrationLevels";
        /// <summary>
        /// Set by GetPeakUncertaintyData when the name matches no row and the peak is not a
        /// hydrocarbon with six or more carbons. A peak carrying it gets no MsgConcOutOfRange note
        /// in CalcUncertainty.
        /// </summary>
        public const string UncontrolUncert = "Gost31371_7_2020UncontrolUncert";
        /// <summary>
        /// Set when no row matches, even after the "гексаны"/"гептаны"/"октаны" group fallback.
        /// Calibration and concentration steps then skip the peak, and CalcUncertainty gives it a
        /// NaN delta.
        /// </summary>
        public const string OutOfTable1 = "Gost31371_7_2020OutOfTable1";

        // Ключи сообщений не имеющих составных частей
        private const string SumConcOutOfRange = "SumConcOutOfRange";

        // Ключи сообщений Extra
        public const string RangeInfo = "RangeInfo";
        /// <summary>
        /// Flag written when a method-B peak lies below the Table A.2 minimum but is served by its
        /// Table A.1 row instead.
        /// </summary>
        public const string InRangeMethodA = "InRangeMethodA";
        /// <summary>
        /// Joined with Id to form the extra that stores each peak's Gost31371Method.
        /// </summary>
        public const string Method = "Method";
        /// <summary>
        /// Marks peaks whose name got its method only in the second pass of GetPeakMethods, because
        /// no calibration or linearity pass had assigned one. CalcConcentrationMethodAorB sets
        /// their concentration to zero when a table row exists.
        /// </summary>
        public const string WithoutCalibration = "Gost31371_7_2020WithoutCalibration";
        /// <summary>
        /// Set on without-calibration peaks that still have a table row; CalcUncertainty gives them
        /// a zero delta and nothing else.
        /// </summary>
        public const string ControlledWithoutCalibration = "Gost31371_7_2020ControlledWithoutCalibration";
        // Ключи Extra
        private const string CalibrationFactor = "CalibrationFactor";
        /// <summary>
        /// Holds an acceptance limit: 80·delta/conc for methods A and B, and 2·sigma for method V.
        /// A key with a "Ref" suffix holds the A/B value rebuilt from the reference coefficients.
        /// </summary>
        private const string RangeNorm = "RangeNorm";
        /// <summary>
        /// Percent deviation of a calibration level from the method-V fit, stored for the last
        /// level examined.
        /// </summary>
        private const string Range = "Range";
        /// <summary>
        /// Stored as false as soon as any level's deviation exceeds its 2·sigma limit, otherwise
        /// true.
        /// </summary>
        private const string Acceptability = "Acceptability"; // Допустимость градуировки по методу В

        // Уточнение НРR при выходе за пределы Таблицы А.1 при метане по АПП в н/у или при вычислении НРR1(2)(2) в соответствии с Таблицей 1
        private const string UncertOutOfRangeAnnexA = "AnnexA"; 
        /// <summary>
        /// The three strings are compared with UncertOutOfRange. AnnexA makes
        /// CalcPeakUncertaintyBySettings return NaN at once. Approximation extends a row's line to
        /// the actual concentration. ClosestLimit evaluates a row at its nearest bound.
        /// </summary>
        private const string UncertOutOfRangeApproximation = "Approximation"; 
        private const string UncertOutOfRangeClosestLimit = "ClosestLimit"; 
        /// <summary>
        /// Process-wide switch read by CalcPeakUncertaintyBySettings. With any value other than the
        /// three constants, including null, neither branch runs, and the result is NaN·NaN + NaN =
        /// NaN.
        /// </summary>
        public static string UncertOutOfRange { get; set; }

        // Таблица А.1 (АПП) - по конца/начала диапазона
        public static readonly UncertaintyData[] UncertaintyMethodA =
                {
                    new UncertaintyData {
                        // Each row gives a linear uncertainty Uk·conc + Ub, valid from Min to Max.
                        // For "метан" at 90 this is -0.0023·90 + 0.29 = 0.083.
                        // GetPeakUncertaintyData matches rows by passing Name to IsRefSynonim, so
                        // these strings act as lookup keys; the "C6+" row equals C6PlusName.
                        Name = "метан",
                        Min = 40,
                        Max = 99.97,
                        Uk = -0.0023,
                        Ub = 0.29
                    },
                    new UncertaintyData
                    {
                        Name = "этан",
                        Min = 0.001,
                        Max = 15,
                        Uk = 0.04,
                        Ub = 0.00026
                    },
                    new UncertaintyData
                    {
                        Name = "пропан",
                        Min = 0.001,
                        Max = 6,
                        Uk = 0.06,
                        Ub = 0.00024
                    },
                    new UncertaintyData
                    {
                        Name = "изобутан",
                        Min = 0.001,
                        Max = 4,
                        Uk = 0.06,
                        Ub = 0.00024
                    },
                    new UncertaintyData
                    {
                        Name = "н-бутан",
                        Min = 0.001,
                        Max = 4,
                        Uk = 0.06,
                        Ub = 0.00024
                    },
                    new UncertaintyData
                    {
                        Name = "изопентан",
                        Min = 0.001,
                        Max = 2,
                        Uk = 0.06,
                        Ub = 0.00024
                    },
                    new UncertaintyData
                    {
                        Name = "н-пентан",
                        Min = 0.001,
                        Max = 2,
                        Uk = 0.06,
                        Ub = 0.00024
                    },
                    new UncertaintyData
                    {
                        Name = "неопентан",
                        Min = 0.001,
                        Max = 0.05,
                        Uk = 0.06,
                        Ub = 0.00024
                    },
                    new UncertaintyData
                    {
                        Name = "C6+",
                        Min = 0.005,
                        Max = 1.5,
                        Uk = 0.1,
                        Ub = 0.001
                    },
                    new UncertaintyData
                    {
                        Name = "гексаны",
                        Min = 0.001,
                        Max = 1,
                        Uk = 0.06,
                        Ub = 0.00024
                    },
                    new UncertaintyData
                    {
                        Name = "гептаны",
                        Min = 0.001,
                        Max = 0.25,
                        Uk = 0.06,
                        Ub = 0.00024
                    },
                    new UncertaintyData
                    {
                        Name = "октаны",
                        Min = 0.001,
                        Max = 0.05,
                        Uk = 0.08,
                        Ub = 0.00022
                    },
                    new UncertaintyData
                    {
                        Name = "бензол",
                        Min = 0.001,
                        Max = 0.05,
                        Uk = 0.08,
                        Ub = 0.00022
                    },
                    new UncertaintyData
                    {
                        Name = "толуол",
                        Min = 0.001,
                        Max = 0.05,
                        Uk = 0.08,
                        Ub = 0.00022
                    },
                    new UncertaintyData
                    {
                        Name = "диоксид углерода",
                        Min = 0.005,
                        Max = 10,
                        Uk = 0.06,
                        Ub = 0.0012
                    },
                    new UncertaintyData
                    {
                        Name = "гелий",
                        Min = 0.001,
                        Max = 0.5,
                        Uk = 0.06,
                        Ub = 0.00024
                    },
                    new UncertaintyData
                    {
                        Name = "водород",
                        Min = 0.001,
                        Max = 0.5,
                        Uk = 0.06,
                        Ub = 0.00024
                    },
                    new UncertaintyData
                    {
                        Name = "кислород",
                        Min = 0.005,
                        Max = 2,
                        Uk = 0.06,
                        Ub = 0.0012
                    },
                    new UncertaintyData
                    {
                        Name = "азот",
                        Min = 0.005,
                        Max = 15,
                        Uk = 0.04,
                        Ub = 0.0013
                    },
                    new UncertaintyData
                    {
                        Name = "метанол",
                        Min = 0.001,
                        Max = 0.05,
                        Uk = 0.08,
                        Ub = 0.00022
                    }
                };

        // Таблица А.2 (АПП) - по конца/начала диапазона
        public static readonly UncertaintyData[] UncertaintyMethodB =
                {
                    new UncertaintyData {
                        // Method-B table. Most lower bounds are 0.005 where Table A.1 starts at
                        // 0.001, and GetPeakUncertaintyData falls back to the A.1 row between the
                        // two minimums. It has no rows for "гептаны", "октаны", "бензол" or
                        // "толуол", so method-B lookups for those names find nothing here.
                        Name = "метан",
                        Min = 40,
                        Max = 99.97,
                        Uk = -0.0023,
                        Ub = 0.29
                    },
                    new UncertaintyData
                    {
                        Name = "этан",
                        Min = 0.005,
                        Max = 15,
                        Uk = 0.04,
                        Ub = 0.0013
                    },
                    new UncertaintyData
                    {
                        Name = "пропан",
                        Min = 0.005,
                        Max = 6,
                        Uk = 0.06,
                        Ub = 0.0012
                    },
                    new UncertaintyData
                    {
                        Name = "изобутан",
                        Min = 0.005,
                        Max = 4,
                        Uk = 0.06,
                        Ub = 0.0012
                    },
                    new UncertaintyData
                    {
                        Name = "н-бутан",
                        Min = 0.005,
                        Max = 4,
                        Uk = 0.06,
                        Ub = 0.0012
                    },
                    new UncertaintyData
                    {
                        Name = "изопентан",
                        Min = 0.005,
                        Max = 2,
                        Uk = 0.06,
                        Ub = 0.0012
                    },
                    new UncertaintyData
                    {
                        Name = "н-пентан",
                        Min = 0.005,
                        Max = 2,
                        Uk = 0.06,
                        Ub = 0.0012
                    },
                    new UncertaintyData
                    {
                        Name = "неопентан",
                        Min = 0.005,
                        Max = 0.05,
                        Uk = 0.06,
                        Ub = 0.0012
                    },
                    new UncertaintyData
                    {
                        Name = "C6+",
                        Min = 0.005,
                        Max = 1.5,
                        Uk = 0.1,
                        Ub = 0.001
                    },
                    new UncertaintyData
                    {
                        Name = "гексаны",
                        Min = 0.005,
                        Max = 1.5,
                        Uk = 0.1,
                        Ub = 0.001
                    },
                    new UncertaintyData
                    {
                        Name = "диоксид углерода",
                        Min = 0.005,
                        Max = 10,
                        Uk = 0.06,
                        Ub = 0.0012
                    },
                    new UncertaintyData
                    {
                        Name = "гелий",
                        Min = 0.005,
                        Max = 0.5,
                        Uk = 0.06,
                        Ub = 0.0012
                    },
                    new UncertaintyData
                    {
                        Name = "водород",
                        Min = 0.005,
                        Max = 0.5,
                        Uk = 0.06,
                        Ub = 0.0012
                    },
                    new UncertaintyData
                    {
                        Name = "кислород",
                        Min = 0.005,
                        Max = 2,
                        Uk = 0.06,
                        Ub = 0.0012
                    },
                    new UncertaintyData
                    {
                        Name = "азот",
                        Min = 0.005,
                        Max = 15,
                        Uk = 0.04,
                        Ub = 0.0013
                    },
                    new UncertaintyData
                    {
                        Name = "метанол",
                        Min = 0.005,
                        Max = 0.05,
                        Uk = 0.06,
                        Ub = 0.0012
                    }
                };

        // Таблица А.3 (АВ) - по конца/начала диапазона
        public static readonly UncertaintyData[] UncertaintyMethodV =
                {
                    new UncertaintyData {
                        // Method-V table. "диоксид углерода", "кислород" and "азот" each have two
                        // rows split just above 0.025. Rows of one name must stay in ascending
                        // order, because GetPeakUncertaintyData scans them in order and
                        // GetCalibratedPeaksMethodV treats index 0 as the low range and index 1 as
                        // the high range.
                        Name = "метан",
                        Min = 40,
                        Max = 99.97,
                        Uk = 0.0012,
                        Ub = 0.35
                    },
                    new UncertaintyData
                    {
                        Name = "этан",
                        Min = 0.005,
                        Max = 15,
                        Uk = 0.04,
                        Ub = 0.001
                    },
                    new UncertaintyData
                    {
                        Name = "пропан",
                        Min = 0.005,
                        Max = 6,
                        Uk = 0.06,
                        Ub = 0.001
                    },
                    new UncertaintyData
                    {
                        Name = "изобутан",
                        Min = 0.005,
                        Max = 4,
                        Uk = 0.06,
                        Ub = 0.001
                    },
                    new UncertaintyData
                    {
                        Name = "н-бутан",
                        Min = 0.005,
                        Max = 4,
                        Uk = 0.06,
                        Ub = 0.001
                    },
                    new UncertaintyData
                    {
                        Name = "изопентан",
                        Min = 0.005,
                        Max = 2,
                        Uk = 0.07,
                        Ub = 0.0009
                    },
                    new UncertaintyData
                    {
                        Name = "н-пентан",
                        Min = 0.005,
                        Max = 2,
                        Uk = 0.07,
                        Ub = 0.0009
                    },
                    new UncertaintyData
                    {
                        Name = "неопентан",
                        Min = 0.005,
                        Max = 0.05,
                        Uk = 0.1,
                        Ub = 0.0008
                    },
                    new UncertaintyData
                    {
                        Name = "гексаны",
                        Min = 0.005,
                        Max = 1,
                        Uk = 0.06,
                        Ub = 0.001
                    },
                    new UncertaintyData
                    {
                        Name = "C6+",
                        Min = 0.005,
                        Max = 1.5,
                        Uk = 0.15,
                        Ub = 0.0007
                    },
                    new UncertaintyData
                    {
                        Name = "гептаны",
                        Min = 0.005,
                        Max = 0.25,
                        Uk = 0.12,
                        Ub = 0.0007
                    },
                    new UncertaintyData
                    {
                        Name = "октаны",
                        Min = 0.005,
                        Max = 0.05,
                        Uk = 0.14,
                        Ub = 0.0006
                    },
                    new UncertaintyData
                    {
                        Name = "бензол",
                        Min = 0.005,
                        Max = 0.05,
                        Uk = 0.14,
                        Ub = 0.0006
                    },
                    new UncertaintyData
                    {
                        Name = "толуол",
                        Min = 0.005,
                        Max = 0.05,
                        Uk = 0.14,
                        Ub = 0.0006
                    },
                    new UncertaintyData
                    {
                        Name = "диоксид углерода",
                        Min = 0.005,
                        Max = 0.025,
                        Uk = 0.18,
                        Ub = 0.0005
                    },
                    new UncertaintyData
                    {
                        Name = "диоксид углерода",
                        Min = 0.02500000001,
                        Max = 10,
                        Uk = 0.07,
                        Ub = 0.003
                    },
                    new UncertaintyData
                    {
                        Name = "гелий",
                        Min = 0.005,
                        Max = 0.5,
                        Uk = 0.09,
                        Ub = 0.0008
                    },
                    new UncertaintyData
                    {
                        Name = "водород",
                        Min = 0.005,
                        Max = 0.5,
                        Uk = 0.09,
                        Ub = 0.0008
                    },
                    new UncertaintyData
                    {
                        Name = "кислород",
                        Min = 0.005,
                        Max = 0.025,
                        Uk = 0.11,
                        Ub = 0.0009
                    },
                    new UncertaintyData
                    {
                        Name = "кислород",
                        Min = 0.02500000001,
                        Max = 2,
                        Uk = 0.07,
                        Ub = 0.002
                    },
                    new UncertaintyData
                    {
                        Name = "азот",
                        Min = 0.005,
                        Max = 0.025,
                        Uk = 0.11,
                        Ub = 0.0009
                    },
                    new UncertaintyData
                    {
                        Name = "азот",
                        Min = 0.02500000001,
                        Max = 15,
                        Uk = 0.04,
                        Ub = 0.0025
                    },
                    new UncertaintyData
                    {
                        Name = "метанол",
                        Min = 0.005,
                        Max = 0.05,
                        Uk = 0.12,
                        Ub = 0.0007
                    }
                };

        // Таблица Б.1 (при РК)
        public static readonly UncertaintyData[] UncertaintyStandard =
                {
                    new UncertaintyData // От 19,6 до 40
                    {
                        // Six "метан" bands, kept apart by offsets of 1e-11. At exactly
                        // 85.71428571428571 the third and fourth rows both match, and both lines
                        // give about 0.142 (0.939 - 0.0093·85.714 and 0.459 - 0.0037·85.714).
                        // Other bounds are wider than in the copy without tolerances, for example
                        // "этан" 0.0007–15.3 against 0.001–15. GetUncertaintyStandard reads this
                        // table.
                        Name = "метан",
                        Min = 19.6,
                        Max = 40 - 0.00000000001,
                        Uk = -0.008,
                        Ub = 0.76
                    },
                    new UncertaintyData // 40 до 70
                    {
                        Name = "метан",
                        Min = 40,
                        Max = 70,
                        Uk = -0.0093,
                        Ub = 0.939
                    },
                    new UncertaintyData // Больше 70% 70 до 85,71
                    {
                        Name = "метан",
                        Min = 70 + 0.00000000001,
                        Max = 85.71428571428571,
                        Uk = -0.0093,
                        Ub = 0.939
                    },
                    new UncertaintyData // 85,71 до 97
                    {
                        Name = "метан",
                        Min = 85.71428571428571,
                        Max = 97,
                        Uk = -0.0037,
                        Ub = 0.459
                    },
                    new UncertaintyData // 97 до 99,5
                    {
                        Name = "метан",
                        Min = 97 + 0.00000000001,
                        Max = 99.5,
                        Uk = 0.1,
                        Ub = 0
                    },
                    new UncertaintyData // 99,5 до 100
                    {
                        Name = "метан",
                        Min = 99.5 + 0.00000000001,
                        Max = 100,
                        Uk = -0.0012,
                        Ub = 0.15
                    },
                    new UncertaintyData
                    {
                        Name = "этан",
                        Min = 0.0007,
                        Max = 15.3,
                        Uk = 0.02,
                        Ub = 0.00008
                    },
                    new UncertaintyData
                    {
                        Name = "пропан",
                        Min = 0.0007,
                        Max = 6.3,
                        Uk = 0.03,
                        Ub = 0.00008
                    },
                    new UncertaintyData
                    {
                        Name = "изобутан",
                        Min = 0.0007,
                        Max = 4.2,
                        Uk = 0.03,
                        Ub = 0.00008
                    },
                    new UncertaintyData
                    {
                        Name = "н-бутан",
                        Min = 0.0007,
                        Max = 4.2,
                        Uk = 0.03,
                        Ub = 0.00008
                    },
                    new UncertaintyData
                    {
                        Name = "изопентан",
                        Min = 0.0007,
                        Max = 2.1,
                        Uk = 0.03,
                        Ub = 0.00008
                    },
                    new UncertaintyData
                    {
                        Name = "н-пентан",
                        Min = 0.0007,
                        Max = 2.1,
                        Uk = 0.03,
                        Ub = 0.00008
                    },
                    new UncertaintyData
                    {
                        Name = "неопентан",
                        Min = 0.0005,
                        Max = 0.0575,
                        Uk = 0.03,
                        Ub = 0.00008
                    },
                    new UncertaintyData
                    {
                        Name = "гексаны",
                        Min = 0.0007,
                        Max = 1.07,
                        Uk = 0.03,
                        Ub = 0.00008
                    },
                    new UncertaintyData
                    {
                        Name = "C6+",
                        Min = 0.004,
                        Max = 1.575,
                        Uk = 0.05,
                        Ub = 0.0005
                    },
                    new UncertaintyData
                    {
                        Name = "гептаны",
                        Min = 0.0007,
                        Max = 0.2675,
                        Uk = 0.03,
                        Ub = 0.00008
                    },
                    new UncertaintyData
                    {
                        Name = "октаны",
                        Min = 0.0007,
                        Max = 0.0575,
                        Uk = 0.04,
                        Ub = 0.00008
                    },
                    new UncertaintyData
                    {
                        Name = "бензол",
                        Min = 0.0007,
                        Max = 0.0575,
                        Uk = 0.04,
                        Ub = 0.00008
                    },
                    new UncertaintyData
                    {
                        Name = "толуол",
                        Min = 0.0007,
                        Max = 0.0575,
                        Uk = 0.04,
                        Ub = 0.00008
                    },
                    new UncertaintyData
                    {
                        Name = "диоксид углерода",
                        Min = 0.004,
                        Max = 10.5,
                        Uk = 0.03,
                        Ub = 0.0004
                    },
                    new UncertaintyData
                    {
                        Name = "гелий",
                        Min = 0.0007,
                        Max = 0.535,
                        Uk = 0.03,
                        Ub = 0.00008
                    },
                    new UncertaintyData
                    {
                        Name = "водород",
                        Min = 0.0007,
                        Max = 0.535,
                        Uk = 0.03,
                        Ub = 0.00008
                    },
                    new UncertaintyData
                    {
                        Name = "кислород",
                        Min = 0.004,
                        Max = 2.1,
                        Uk = 0.03,
                        Ub = 0.0004
                    },
                    new UncertaintyData
                    {
                        Name = "кислород+аргон",
                        Min = 0.004,
                        Max = 2.1,
                        Uk = 0.04,
                        Ub = 0.0004
                    },
                    new UncertaintyData
                    {
                        Name = "азот",
                        Min = 0.004,
                        Max = 15.3,
                        Uk = 0.02,
                        Ub = 0.0004
                    },
                    new UncertaintyData
                    {
                        Name = "метанол",
                        Min = 0.0007,
                        Max = 0.0575,
                        Uk = 0.04,
                        Ub = 0.00008
                    }
                };

        // Таблица Б.1 (при РК) без допусков
        public static readonly UncertaintyData[] uncertaintyStandardWithoutTolerance =
                {
                    new UncertaintyData { // От 20 до 40
                        // Same coefficients as UncertaintyStandard but with the narrower bounds.
                        // The band above 85.71 starts 1e-9 higher, so the two middle methane bands
                        // share no endpoint, and the top band ends at 99.97 rather than 100.
                        Name = "метан",
                        Min = 20,
                        Max = 40 - 0.00000000001,
                        Uk = -0.008,
                        Ub = 0.76
                    },
                    new UncertaintyData {
                        // 40 до 70
                        Name = "метан",
                        Min = 40,
                        Max = 70,
                        Uk = -0.0093,
                        Ub = 0.939
                    },
                    new UncertaintyData { // Больше 70% 70 до 85,71
                        Name = "метан",
                        Min = 70 + 0.00000000001,
                        Max = 85.71428571428571,
                        Uk = -0.0093,
                        Ub = 0.939
                    },
                    new UncertaintyData { // 85,71 до 97
                        Name = "метан",
                        Min = 85.71428571428571 + 0.000000001,
                        Max = 97,
                        Uk = -0.0037,
                        Ub = 0.459
                    },
                    new UncertaintyData { // Больше 97% 97 до 99,5
                        Name = "метан",
                        Min = 97 + 0.00000000001,
                        Max = 99.5,
                        Uk = 0.1,
                        Ub = 0
                    },
                    new UncertaintyData { // Больше 99,5%  99,5 до 99,97
                        Name = "метан",
                        Min = 99.5 + 0.00000000001,
                        Max = 99.97,
                        Uk = -0.0012,
                        Ub = 0.15
                    },
                    new UncertaintyData
                    {
                        Name = "этан",
                        Min = 0.001,
                        Max = 15,
                        Uk = 0.02,
                        Ub = 0.00008
                    },
                    new UncertaintyData
                    {
                        Name = "пропан",
                        Min = 0.001,
                        Max = 6,
                        Uk = 0.03,
                        Ub = 0.00008
                    },
                    new UncertaintyData
                    {
                        Name = "изобутан",
                        Min = 0.001,
                        Max = 4,
                        Uk = 0.03,
                        Ub = 0.00008
                    },
                    new UncertaintyData
                    {
                        Name = "н-бутан",
                        Min = 0.001,
                        Max = 4,
                        Uk = 0.03,
                        Ub = 0.00008
                    },
                    new UncertaintyData
                    {
                        Name = "изопентан",
                        Min = 0.001,
                        Max = 2,
                        Uk = 0.03,
                        Ub = 0.00008
                    },
                    new UncertaintyData
                    {
                        Name = "н-пентан",
                        Min = 0.001,
                        Max = 2,
                        Uk = 0.03,
                        Ub = 0.00008
                    },
                    new UncertaintyData
                    {
                        Name = "неопентан",
                        Min = 0.0005,
                        Max = 0.05,
                        Uk = 0.03,
                        Ub = 0.00008
                    },
                    new UncertaintyData
                    {
                        Name = "гексаны",
                        Min = 0.001,
                        Max = 1,
                        Uk = 0.03,
                        Ub = 0.00008
                    },
                    new UncertaintyData
                    {
                        Name = "C6+",
                        Min = 0.005,
                        Max = 1.5,
                        Uk = 0.05,
                        Ub = 0.0005
                    },
                    new UncertaintyData
                    {
                        Name = "гептаны",
                        Min = 0.001,
                        Max = 0.25,
                        Uk = 0.03,
                        Ub = 0.00008
                    },
                    new UncertaintyData
                    {
                        Name = "октаны",
                        Min = 0.001,
                        Max = 0.05,
                        Uk = 0.04,
                        Ub = 0.00008
                    },
                    new UncertaintyData
                    {
                        Name = "бензол",
                        Min = 0.001,
                        Max = 0.05,
                        Uk = 0.04,
                        Ub = 0.00008
                    },
                    new UncertaintyData
                    {
                        Name = "толуол",
                        Min = 0.001,
                        Max = 0.05,
                        Uk = 0.04,
                        Ub = 0.00008
                    },
                    new UncertaintyData
                    {
                        Name = "диоксид углерода",
                        Min = 0.005,
                        Max = 10,
                        Uk = 0.03,
                        Ub = 0.0004
                    },
                    new UncertaintyData
                    {
                        Name = "гелий",
                        Min = 0.001,
                        Max = 0.5,
                        Uk = 0.03,
                        Ub = 0.00008
                    },
                    new UncertaintyData
                    {
                        Name = "водород",
                        Min = 0.001,
                        Max = 0.5,
                        Uk = 0.03,
                        Ub = 0.00008
                    },
                    new UncertaintyData
                    {
                        Name = "кислород",
                        Min = 0.005,
                        Max = 2,
                        Uk = 0.03,
                        Ub = 0.0004
                    },
                    new UncertaintyData
                    {
                        Name = "кислород+аргон",
                        Min = 0.005,
                        Max = 2,
                        Uk = 0.04,
                        Ub = 0.0004
                    },
                    new UncertaintyData
                    {
                        Name = "азот",
                        Min = 0.005,
                        Max = 15,
                        Uk = 0.02,
                        Ub = 0.0004
                    },
                    new UncertaintyData
                    {
                        Name = "метанол",
                        Min = 0.001,
                        Max = 0.05,
                        Uk = 0.04,
                        Ub = 0.00008
                    }
                };

        // Приложение В (в объёмных долях)
        public static readonly Gost31371AcceptableCalibrationConc[] AcceptableCalibrationConc =
                {
                    new Gost31371AcceptableCalibrationConc {
                        // Each row pairs a concentration band with MinCalibration and
                        // MaxCalibration bounds. Adjacent bands share their endpoints, and no band
                        // covers 15 to 40.
                        Min = 0.001, Max = 0.01, MinCalibration = 0.5, MaxCalibration = 3
                    },
                    new Gost31371AcceptableCalibrationConc {
                        Min = 0.01, Max = 1, MinCalibration = 0.5, MaxCalibration = 2
                    },
                    new Gost31371AcceptableCalibrationConc {
                        Min = 1, Max = 15, MinCalibration = 0.5, MaxCalibration = 1.5
                    },
                    new Gost31371AcceptableCalibrationConc {
                        Min = 40, Max = 75, MinCalibration = 0.8, MaxCalibration = 1.2
                    },
                    new Gost31371AcceptableCalibrationConc {
                        Min = 75, Max = 90, MinCalibration = 0.9, MaxCalibration = 1.1
                    },
                    new Gost31371AcceptableCalibrationConc {
                        Min = 90, Max = 100, MinCalibration = 0.95, MaxCalibration = 1.05
                    }
                };

        // 4.5.2.7, подразделы 11.4.8, 11.4.9
        public static readonly Gost31371Deviation[] StandardDeviation =
                {
                    new Gost31371Deviation
                    {
                        // Permitted deviation per concentration band. Adjacent bands share
                        // endpoints, except for the offset lower bounds 0.000999999 and
                        // 90.000999999, which leave 90 to 90.000999999 uncovered.
                        Min = 0.000999999,
                        Max = 0.005,
                        Deviation = 30
                    },
                    new Gost31371Deviation
                    {
                        Min = 0.005,
                        Max = 0.01,
                        Deviation = 20
                    },
                    new Gost31371Deviation
                    {
                        Min = 0.01,
                        Max = 0.1,
                        Deviation = 15
                    },
                    new Gost31371Deviation
                    {
                        Min = 0.1,
                        Max = 1,
                        Deviation = 7
                    },
                    new Gost31371Deviation
                    {
                        Min = 1,
                        Max = 10,
                        Deviation = 5
                    },
                    new Gost31371Deviation
                    {
                        Min = 10,
                        Max = 90,
                        Deviation = 2
                    },
                    new Gost31371Deviation
                    {
                        Min = 90.000999999,
                        Max = 99,
                        Deviation = 0.5
                    },
                    new Gost31371Deviation
                    {
                        Min = 99,
                        Max = 99.9,
                        Deviation = 0.05
                    }
                };

        // Определение основного метода
        public static void GetPeakMethods(CombineData data, Gost31371DataProvider provider31371)
        {
            // Calibration peaks are handled before linearity peaks. Only the calibrated pass
            // spreads its method to analysed and control peaks, so those peaks carry the method
            // chosen from the calibration levels.
            var peaksTypes = new List<string> {"calibrated", "linearity"};
            foreach (var type in peaksTypes)
            {
                // The linearity pass looks at linearity peaks as its level source, so the same
                // name may get a different method there than on the calibration peaks.
                var checkPeaks = type == "linearity" ? provider31371.AllCheckLinearityPeaks : provider31371.AllCalibratedPeaks;
                var calibrated = type == "calibrated";
                var calibrationGroups = checkPeaks.GroupBy(p => p.Name);
                foreach (var calibrationGroup in calibrationGroups)
                {
                    // 7.4, таблица 1
                    var method = GetMethod(data, checkPeaks, calibrationGroup.Key, provider31371.IsCalcMethodAuto, out bool hasLevels);

                    foreach (var p in checkPeaks.Where(p => p.Name == calibrationGroup.Key))
                        CombineHelper.AddOrSet(p.Extras, $"{Id}{Method}", method);

                    // Для компонентов с нестабильным содержанием используются те же уровни градуировочных
                    // растворов и те же градуировочные зависимости (коэффициенты), что и для аналогичных (по
                    // отношению к детектору) компонентов
                    if (calibrated && hasLevels)
                    {
                        // AnalysedToCalibration maps analysed names (keys) to calibration names
                        // (values). Analysed peaks mapped to this calibration component take its
                        // method. When no mapping points here, peaks carrying the calibration name
                        // itself are used instead.
                        var analyzedNames = provider31371.AnalysedPeakIndividualParameters.AnalysedToCalibration.Where(d => d.Value == calibrationGroup.Key);
                        var synonymList = analyzedNames.Count() < 1 ? new List<string> { calibrationGroup.Key } : analyzedNames.Select(d => d.Key);
                        foreach (var p in provider31371.AllPeaks.Where(p => synonymList.Contains(p.Name)))
                            CombineHelper.AddOrSet(p.Extras, $"{Id}{Method}", method);

                        // Control peaks match on their name or their Standard. Only when none
                        // match are peaks whose Group equals the calibration name used.
                        var peaks = provider31371.AllControlPeaks.Where(p => p.Name == calibrationGroup.Key || p.Standard == calibrationGroup.Key);
                        if (peaks.Count() < 1)
                            peaks = provider31371.AllControlPeaks.Where(p => p.Group == calibrationGroup.Key);
                        foreach (var p in peaks)
                            CombineHelper.AddOrSet(p.Extras, $"{Id}{Method}", method);
                    }
                }
            }

            // 7.4, примечание 2
            var tuple = new List<List<PeakWrapper>> { provider31371.AllPeaks, provider31371.AllControlPeaks };
            // Second pass over analysed and control peaks. Any name still without a method
            // (checked on its first peak only) gets one from GetMethod with an empty level list,
            // and every peak of that name is marked WithoutCalibration.
            foreach (var allPeaks in tuple)
            {
                var groups = allPeaks.GroupBy(p => p.Name);
                foreach (var group in groups)
                {
                    // When methane is computed by difference, the main peak gets neither a method
                    // nor the WithoutCalibration mark.
                    if (provider31371.IsMethaneByDifference && CombineBase.IsRefSynonim(data, Id, group.Key, provider31371.MainPeakName))
                        continue;

                    var peak = group.FirstOrDefault();
                    if (peak == null || CombineHelper.IsExtraExist(peak.Extras, $"{Id}{Method}"))
                        continue;

                    // With no levels, automatic mode yields B for "C6+" synonyms and A otherwise,
                    // while manual mode decides by name alone; hasLevels is not used here.
                    var method = GetMethod(data, new List<PeakWrapper>(), group.Key, provider31371.IsCalcMethodAuto, out bool hasLevels);

                    foreach (var p in group)
                    {
                        CombineHelper.AddOrSet(p.Extras, WithoutCalibration, true);
                        CombineHelper.AddOrSet(p.Extras, $"{Id}{Method}", method);
                    }
                }
            }
        }

        /// <summary>
        /// Chooses the method for one name from its levels, and reports through hasLevels whether
        /// any usable level exists: same name, positive reference concentration, not flagged
        /// CommonFakeConcStandard. The peaks query is deferred, so it runs against
        /// allCalibratedPeaks each time it is enumerated.
        /// </summary>
        public static Gost31371Method GetMethod(CombineData data, List<PeakWrapper> allCalibratedPeaks, string peakName, bool isCalcMethodAuto, out bool hasLevels)
        {
            var peaks      = allCalibratedPeaks.Where(p => p.Name == peakName && p.ConcStandard.Value > 0 && !CombineHelper.IsExtraExist(p.Extras, "CommonFakeConcStandard"));
            hasLevels      = peaks.Count() > 0;
            
            // Manual mode ignores the levels. "C6" synonyms get B; "гексан", "гептан", "октан",
            // "бензол" and "толуол" synonyms get A; every other name gets B.
            if (!isCalcMethodAuto)
            {
                if (CombineBase.IsRefSynonim(data, Id, "C6", peakName))
                    return Gost31371Method.B;
                if (CombineBase.IsRefSynonim(data, Id, peakName, "гексан") ||
                    CombineBase.IsRefSynonim(data, Id, peakName, "гептан") ||
                    CombineBase.IsRefSynonim(data, Id, peakName, "октан") ||
                    CombineBase.IsRefSynonim(data, Id, peakName, "бензол") ||
                    CombineBase.IsRefSynonim(data, Id, peakName, "толуол"))
                    return Gost31371Method.A;
                return Gost31371Method.B;
            }

            // Автоматическое распознавание метода
            var firstPeak = peaks.FirstOrDefault();

            // Нет ни одного уровня РК
            if (firstPeak == null)
            {
                // Automatic mode with no usable level: "C6+" synonyms get B, everything else A.
                if (CombineBase.IsRefSynonim(data, Id, peakName, "C6+"))
                    return Gost31371Method.B;
                return Gost31371Method.A;
            }

            var firstPeakConc = firstPeak.ConcStandard.Value;

            // 7.4, пп. 2
            var hasExtraConcs = peaks.Any(p => !NumericExtension.IsEqual(p.ConcStandard.Value, firstPeakConc, 1e-15));
            if (hasExtraConcs)
                return Gost31371Method.V;

            if (CombineBase.IsRefSynonim(data, Id, peakName, "C6+"))
                return Gost31371Method.B;
            return Gost31371Method.A;
        }

        /// <summary>
        /// Single-level calibration for methods A and B. It stores each calibration peak's table
        /// uncertainty in Conc2.Delta, a per-peak factor conc·volume/area and the acceptance
        /// limits. It then writes the per-name average as CalibrationFactor2, the value
        /// CalcConcentrationMethodAorB reads.
        /// </summary>
        public static void GetCalibratedPeaksMethodAorB(CombineData data, CombineSettings settings, List<Chromatogram.Model.Chromatogram> chromatograms, List<PeakWrapper> allCalibratedPeaks)
        {
            // 7.4, таблица 1
            var peaks = allCalibratedPeaks.Where(p => p.Extras.GetExtraValue($"{Id}{Method}", Gost31371Method.A) != Gost31371Method.V);
            // Nothing to do when every calibration peak uses method V.
            if (peaks.Count() < 1)
                return;

            // Уточнение характеристик погрешности
            foreach (var peak in peaks)
            {
                // Fake reference levels are passed as NaN, so the lookup only sets the OutOfTable1
                // and UncontrolUncert flags and the delta comes back NaN.
                var conc = CombineHelper.IsExtraExist(peak.Extras, "CommonFakeConcStandard") ? double.NaN : peak.ConcStandard.Value;
                var delta = CalcPeakUncertainty(data, peak, conc);
                peak.Conc2.Delta = delta;

                // Peaks outside the tables, without a positive level or with zero area get no
                // CalibrationFactor extra; in the per-name average below they read as 0.0.
                if (CombineHelper.IsExtraExist(peak.Extras, OutOfTable1) || conc <= 0 || double.IsNaN(conc) || peak.Area == 0)
                    continue;

                // When the chromatogram is not found the volume is 0, which makes the factor 0.
                var volume = chromatograms.FirstOrDefault(c => ((IIdItem)c).Id == peak.ChromId)?.Sample.Volume.Value ?? 0;
                // Example: a level of 2 at volume 1 with area 400 gives a factor of 2·1/400 =
                // 0.005.
                var factor = conc * volume / peak.Area;
                peak.Extras.AddOrSet(new Extra { Key = $"{Id}{CalibrationFactor}", Value = factor });

                // Acceptance limit 80·delta/conc. "этан" with method A at 2 gives delta 0.04·2 +
                // 0.00026 = 0.08026 and a limit of 3.2104. When the level lies outside its row,
                // delta is NaN and RangeNorm is not written; the Ref value is then rebuilt from
                // UkRef and UbRef, which GetPeakUncertaintyData stores even when out of range.
                var range = 80 * delta / conc;
                var rangenan = double.IsNaN(range);
                if (!rangenan)
                    peak.Extras.AddOrSet(new Extra { Key = $"{Id}{RangeNorm}", Value = range });
                var rangeRef = rangenan ? 80 * (peak.Extras.GetExtraValue($"{Id}UkRef", double.NaN) * conc + peak.Extras.GetExtraValue($"{Id}UbRef", double.NaN)) / conc : range;
                peak.Extras.AddOrSet(new Extra { Key = $"{Id}{RangeNorm}Ref", Value = rangeRef });
            }

            // 7.1, в случае, если ГС содержит несколько градуировочных веществ одного типа(например, несколько углеводородов), то градуировка ведется независимо по каждому компоненту.
            var names = peaks.GroupBy(p => p.Name);
            foreach (var group in names)
            {
                var filtredPeaks = peaks.Where(p => p.Name == group.Key);
                // A name where no peak produced a factor gets no CalibrationFactor2, so its
                // analysed peaks later get no concentration from it.
                if (!filtredPeaks.Any(p => CombineHelper.IsExtraExist(p.Extras, $"{Id}{CalibrationFactor}")))
                    continue;

                // The key ends in the literal digit 2 ({2} interpolates the number), giving
                // "...CalibrationFactor2". How zero factors count is left to AverageBySettings
                // with its true argument.
                var factor = CombineHelper.AverageBySettings(filtredPeaks, true, p => p.Extras.GetExtraValue($"{Id}{CalibrationFactor}", 0.0), 0);
                foreach (var p in filtredPeaks)
                    p.Extras.AddOrSet(new Extra { Key = $"{Id}{CalibrationFactor}{2}", Value = factor });
            }
        }

        /// <summary>
        /// Computes concentrations for method-A and method-B analysed or control peaks, using the
        /// CalibrationFactor2 of a matching calibration peak. It then writes each name's averaged
        /// Conc.Value into the Conc2.Value of every peak with that name.
        /// </summary>
        public static void CalcConcentrationMethodAorB(CombineData data, CombineSettings settings, Gost31371DataProvider provider31371, bool isControlPeaks)
        {
            // 7.4, таблица 1
            var peaks = (isControlPeaks ? provider31371.AllControlPeaks : provider31371.AllPeaks).Where(p => p.Extras.GetExtraValue($"{Id}{Method}", Gost31371Method.A) != Gost31371Method.V);
            // Returns when every selected peak is method V.
            if (!peaks.Any())
                return;

            foreach (var peak in peaks)
            {
                // A peak with no area but a positive reference level takes that reference object
                // as its concentration.
                if (peak.Area <= 0 && peak.ConcStandard.Value > 0)
                {
                    peak.Conc = peak.ConcStandard;
                }
                else if (CombineHelper.IsExtraExist(peak.Extras, WithoutCalibration))
                {
                    // Called only for its flags; the NaN concentration makes it return before any
                    // range lookup.
                    GetPeakUncertaintyData(data, peak, double.NaN);

                    if (CombineHelper.IsExtraExist(peak.Extras, OutOfTable1))
                        continue;

                    // Components that have a table row but were never calibrated are reported as
                    // zero with zero delta.
                    peak.Conc.Value = 0;
                    peak.Conc.Delta = 0;
                    CombineHelper.AddOrSet(peak.Extras, ControlledWithoutCalibration, true);
                }
                else
                {
                    // Peaks whose chromatogram is missing keep whatever Conc they already had.
                    var chromatogram = data.Package.AllChromatograms.FirstOrDefault(c => ((IIdItem)c).Id == peak.ChromId);
                    if (chromatogram == null)
                        continue;

                    var volume                     = chromatogram.Sample.Volume.Value;
                    // The calibration name comes from AnalysedToCalibration, then from Standard,
                    // then from the peak's own name.
                    var findByAnalysedName         = provider31371.AnalysedPeakIndividualParameters.AnalysedToCalibration.TryGetValue(peak.Name, out string calibrationName);
                    calibrationName                = findByAnalysedName ? calibrationName : string.IsNullOrEmpty(peak.Standard) ? peak.Name : peak.Standard;
                    // The first calibration peak that is a synonym, has a positive level and is
                    // not a fake level supplies the factor.
                    var calibrationPeak = provider31371.AllCalibratedPeaks.FirstOrDefault(p => CombineBase.IsRefSynonim(data, Id, p.Name, calibrationName) && p.ConcStandard.Value > 0 && !CombineHelper.IsExtraExist(p.Extras, "CommonFakeConcStandard"));

                    if (calibrationPeak == null)
                    {
                        // Контрольных уровней может не быть, градуировка осуществляется по первичным
                        // эталонным значениям объемной доли компонента.
                        if (isControlPeaks)
                            calibrationPeak = provider31371.AllCalibratedPeaks.FirstOrDefault(p => p.Name == peak.Group && p.ConcStandard.Value > 0);
                        // Control peaks may fall back to a calibration peak named after their
                        // Group. Without any calibration peak, the concentration is left
                        // unchanged.
                        if (calibrationPeak == null)
                            continue;
                    }

                    // Concentration = area·factor/volume; area 500, factor 0.005 and volume 1 give
                    // 2.5. Without a CalibrationFactor2 the previous Conc.Value stays.
                    var factor = calibrationPeak.Extras.GetExtraValue($"{Id}{CalibrationFactor}{2}", double.NaN);
                    if (!double.IsNaN(factor))
                        peak.Conc.Value = peak.Area * factor / volume;
                }
            }

            // Averaging follows AverageBySettings under the passed settings, so those settings
            // decide which repeated results take part.
            var pièces = peaks.GroupBy(p => p.Name);
            foreach (var group in pièces)
            {
                var g = peaks.Where(p => p.Name == group.Key);
                var conc = CombineHelper.AverageBySettings(g, settings, p => p.Conc.Value, 0);
                foreach (var peak in g)
                    peak.Conc2.Value = conc;
            }
        }

        /// <summary>
        /// Builds linear calibrations for method V. For each name it checks level counts and table
        /// presence, then fits area against concentration·volume over all levels. For кислород,
        /// азот and диоксид углерода whose fit fails acceptance, it refits the low (≤ 0.025) and
        /// high (&gt; 0.025) levels separately, so the list may hold two entries with one name.
        /// </summary>
        public static List<Gost31371CalibrationMethodV> GetCalibratedPeaksMethodV(CombineData data, List<PeakWrapper> allCalibratedPeaks)
        {
            var list = new List<Gost31371CalibrationMethodV>();

            // 7.4, таблица 1
            var peaks = allCalibratedPeaks.Where(p => p.Extras.GetExtraValue($"{Id}{Method}", Gost31371Method.A) == Gost31371Method.V);
            // An empty list is returned when no calibration peak uses method V.
            if (peaks.Count() < 1)
                return list;

            var groups = peaks.GroupBy(p => p.Name);
            foreach (var group in groups)
            {
                // Usable levels: not rejected, positive reference concentration, not a fake level.
                var groupPeaks = peaks.Where(p => p.Name == group.Key && !p.IsReject && p.ConcStandard.Value > 0 && !CombineHelper.IsExtraExist(p.Extras, "CommonFakeConcStandard"));
                if (!groupPeaks.Any())
                    continue;

                // 7.3.7.3
                foreach (var groupConc in groupPeaks.GroupBy(p => p.ConcStandard.Value))
                {
                    // Each level needs at least five peaks with positive area. The first level
                    // with one to four such peaks marks the whole group and stops the check; a
                    // level with none is not flagged.
                    var groupConcPeaks = groupPeaks.Where(p => NumericExtension.IsEqual(p.ConcStandard.Value, groupConc.Key) && p.Area > 0);
                    if (groupConcPeaks.Any() && groupConcPeaks.Count() < 5)
                    {
                        foreach (var p in groupPeaks)
                            p.AddExtra(MsgLevelsLess5, group.Key);
                        break;
                    }
                }

                // 8.12.1.4 d) 1, Таблица А.3
                var first = groupPeaks.FirstOrDefault();
                if (first == null)
                    continue;

                // Called with NaN only to learn whether the name has a method-V row. Without one,
                // the group is flagged OutOfTable1 and skipped.
                GetPeakUncertaintyData(data, first, double.NaN);
                if (CombineHelper.IsExtraExist(first.Extras, OutOfTable1))
                {
                    foreach (var p in groupPeaks)
                        p.AddExtra(OutOfTable1, true);
                    continue;
                }

                var minConc  = groupPeaks.Min(p => p.ConcStandard.Value);
                // The peak at the lowest level anchors the fit, and its Extras receive the fit
                // results.
                var peak     = groupPeaks.FirstOrDefault(p => NumericExtension.IsZero(p.ConcStandard.Value - minConc));
                var factors  = CalcCalibrationFactorMethodV(data, peak, groupPeaks, false);
                // A null result means no usable peak had positive area, and the name gets no
                // calibration.
                if (factors == null)
                    continue;

                // 8.12.1.5 Методика расчета
                // Определение диапазона зависимастей
                var isO2N2Co2 = CombineBase.IsRefSynonim(data, Id, peak.Name, "кислород") ||
                                CombineBase.IsRefSynonim(data, Id, peak.Name, "азот") ||
                                CombineBase.IsRefSynonim(data, Id, peak.Name, "диоксид углерода");
                // Flags the кислород, азот and диоксид углерода case, the only one that may be
                // split into two ranges.
                factors.IsO2N2Co2 = isO2N2Co2;

                // hasLess1 is true when some level lies above 0.025, and hasLess2 when some lies
                // in (0, 0.025].
                var hasLess1 = groupPeaks.Any(p => p.ConcStandard.Value > 0.025);
                var hasLess2 = groupPeaks.Any(p => p.ConcStandard.Value > 0 && p.ConcStandard.Value <= 0.025);

                var uncertainties = UncertaintyMethodV.Where(u => CombineBase.IsRefSynonim(data, Id, u.Name, peak.Name)).ToArray();
                if (uncertainties.Length < 1)
                {
                    // Hydrocarbons without their own row use the "гексаны", "гептаны" or "октаны"
                    // row picked by formula.
                    var groupName = GetGroupSynonym(peak);
                    if (!string.IsNullOrEmpty(groupName))
                        uncertainties = UncertaintyMethodV.Where(u => u.Name == groupName).ToArray();
                }

                if (uncertainties != null && uncertainties.Length > 0)
                {
                    // With two rows, the range follows which sides have levels. "диоксид углерода"
                    // with levels 0.01 and 5 gets 0.005 - 10.000; with levels 1 and 5 it gets
                    // 0.025 - 10.000. A single row gives its own bounds.
                    factors.Min = uncertainties.Length > 1 && !hasLess2 ? 0.025 : uncertainties[0].Min;
                    factors.Max = uncertainties.Length > 1 && hasLess1 ? uncertainties[1].Max : uncertainties[0].Max;
                    factors.Range = $"{factors.Min:F3} - {factors.Max:F3}";
                }

                // Acceptable fits, and failing fits of any other component, are kept as one
                // full-range entry.
                if (factors.IsAcceptability || !isO2N2Co2)
                {
                    list.Add(factors);
                    continue;
                }

                // O2 N2 CO2 если допустимость градуировки дала отрицательный результат, то градуировку необходимо повторить без учета уровня 1(НК1)
                if (hasLess2)
                {
                    // Low sub-range. Fewer than two distinct levels only adds
                    // MsgCalibrationLevels. With several levels and a failing fit through the
                    // origin, the refit with isSecondCalc true includes an intercept, because the
                    // anchor level is at most 0.025. The low fits write onto the same anchor peak
                    // as the full fit and replace its Extras.
                    var excludePeaks = groupPeaks.Where(p => p.ConcStandard.Value > 0 && p.ConcStandard.Value <= 0.025);
                    var hasAnotherPeaks = excludePeaks.GroupBy(p => p.ConcStandard.Value).Count() > 1;
                    if (!hasAnotherPeaks)
                    {
                        foreach (var p in groupPeaks)
                            p.AddExtra(MsgCalibrationLevels, group.Key);
                    }
                       

                    var factors1 = CalcCalibrationFactorMethodV(data, peak, excludePeaks, false);
                    if (factors1 != null)
                    {
                        if (hasAnotherPeaks && !factors1.IsAcceptability)
                            factors1 = CalcCalibrationFactorMethodV(data, peak, excludePeaks, true);

                        if (factors1 != null)
                        {
                            factors1.IsO2N2Co2 = true;
                            if (uncertainties != null && uncertainties.Length > 0)
                            {
                                // The low entry takes the first row's bounds.
                                factors1.Min = uncertainties[0].Min;
                                factors1.Max = uncertainties[0].Max;
                                factors1.Range = $"{factors1.Min:F3} - {factors1.Max:F3}";
                            }
                            list.Add(factors1);
                        }
                    }
                }

                if (hasLess1)
                {
                    // High sub-range, ordered ascending so its lowest level anchors the fit.
                    // isSecondCalc is true here, but the anchor lies above 0.025, so for these
                    // gases the fit still runs through the origin.
                    var excludePeaks = groupPeaks.Where(p => p.ConcStandard.Value > 0.025).OrderBy(p => p.ConcStandard.Value);
                    var peak1        = excludePeaks.FirstOrDefault();
                    var anotherPeaks = excludePeaks.GroupBy(p => p.ConcStandard.Value).Count() > 1;
                    if (!anotherPeaks)
                    {
                        foreach (var p in groupPeaks)
                            p.AddExtra(MsgCalibrationLevels, group.Key);
                    }

                    var factors1 = CalcCalibrationFactorMethodV(data, peak1, excludePeaks, true);
                    if (factors1 != null)
                    {
                        factors1.IsO2N2Co2 = true;
                        if (uncertainties != null && uncertainties.Length > 1)
                        {
                            factors1.Min   = uncertainties[1].Min;
                            factors1.Max   = uncertainties[1].Max;
                            // When a low range exists too, the text starts with an HTML-escaped
                            // '>' to show that its lower bound is excluded, for example "&gt;0.025
                            // - 10.000".
                            factors1.Range = hasLess2 ? $"&gt;{factors1.Min:F3} - {factors1.Max:F3}" : $"{factors1.Min:F3} - {factors1.Max:F3}";
                        }
                        list.Add(factors1);
                    }
                }
            }

            // Per name the list holds either the full entry, or the low entry followed by the high
            // one; CalcConcentrationMethodV treats the first two matches as its two ranges.
            return list;
        }

        /// <summary>
        /// Fits peak area against x = concentration·volume. For "метан" names, or a second-pass fit
        /// anchored at or below 0.025, it is a least-squares line with intercept: b = Σ A(x -
        /// x̄)/Σ(x - x̄)² and B = Ā - b·x̄. Otherwise the line runs through the origin: b = Σ A·x/Σ
        /// x² and B = 0. Each level is then checked against 2·sigma, and the results go into the
        /// anchor peak's Extras.
        /// </summary>
        private static Gost31371CalibrationMethodV CalcCalibrationFactorMethodV(CombineData data, PeakWrapper peak, IEnumerable<PeakWrapper> peaks, bool isSecondCalc)
        {
            var peaksForFactor = peaks.Where(p => p.Area > 0);
            if (peaksForFactor.Count() < 1)
                return null;

            // x̄ is the product of the mean volume and the mean reference concentration, which
            // equals the mean of x when all volumes are equal.
            var averageC6 = peaksForFactor.Average(p => p.Volume) * peaksForFactor.Average(p => p.ConcStandard.Value);
            var averageArea = peaksForFactor.Average(p => p.Area);
            // This flag switches on the intercept form of the fit, not only for methane.
            var methane     = CombineBase.IsRefSynonim(data, Id, peak.Name, "метан") || isSecondCalc && peak.ConcStandard.Value <= 0.025;
            var sumX2       = 0.0;
            var sumS2       = 0.0;

            foreach (var p in peaksForFactor)
            {
                // Only peaks of the anchor's name with a positive level enter the sums, although
                // the averages above cover all peaks with area.
                if (p.Name != peak.Name ||p.IsReject || p.ConcStandard.Value <= 0)
                    continue;

                var vol = p.Volume;
                if (methane)
                {
                    sumX2 += (p.Area * (p.ConcStandard.Value * vol - averageC6));
                    sumS2 += Math.Pow((p.ConcStandard.Value * vol - averageC6), 2);
                }
                else
                {
                    // Example through the origin: levels 1 and 2 at volume 1 with areas 100 and
                    // 200 give Σ A·x = 500, Σ x² = 5 and b = 100.
                    sumX2 += (p.Area * p.ConcStandard.Value * vol);
                    sumS2 += Math.Pow((p.ConcStandard.Value * vol), 2);
                }
            }

            // When the sum of squares is zero, b is NaN. Every deviation is then NaN, no
            // comparison is true, and the fit counts as acceptable.
            var factorb = NumericExtension.IsZero(sumS2) ? double.NaN : sumX2 / sumS2;
            var factorB = methane ? averageArea - factorb * averageC6 : 0;

            // 7.3.7.5
            var range         = double.NaN;
            var factorNorm    = double.NaN;
            var acceptability = true;
            foreach (var p in peaksForFactor)
            {
                var volume       = p.Volume;
                // Each level is read back through the line. Level 5 read back as 5.3 deviates by 6
                // %, above the 2·2.4 = 4.8 % limit from CalcSigma(5), so the fit fails.
                var concFactor   = (p.Area - factorB) / (factorb * volume) ;
                range            = 100 * Math.Abs(p.ConcStandard.Value - concFactor) / p.ConcStandard.Value;
                var sigma        = CalcSigma(p.ConcStandard.Value);
                // Levels outside CalcSigma's bands give sigma 0 and are not judged.
                if (NumericExtension.IsZero(sigma))
                    continue;

                factorNorm       = 2 * sigma;

                // Для газов ПАпп и ПАв вычисляют для каждого уровня(как погрешность измерения) разность между
                // 0,95 объемной доли, предписанной в ГС, и значением, найденным по градуировочным данным.
                if (range > factorNorm)
                    acceptability = false;
            }

            // Range holds the value of the last level looped over, and RangeNorm that of the last
            // level with a nonzero sigma, not a maximum.
            peak.Extras.AddOrSet(new Extra {Key = $"{Id}{CalibrationFactor}"  , Value = factorb});
            peak.Extras.AddOrSet(new Extra {Key = $"{Id}{CalibrationFactor}B" , Value = factorB});
            peak.Extras.AddOrSet(new Extra {Key = $"{Id}{Range}"              , Value = range});
            peak.Extras.AddOrSet(new Extra {Key = $"{Id}{RangeNorm}"          , Value = factorNorm});
            peak.Extras.AddOrSet(new Extra {Key = $"{Id}{Acceptability}"      , Value = acceptability});

            // Min, Max and Range are filled in by GetCalibratedPeaksMethodV.
            return new Gost31371CalibrationMethodV
                       {
                           Name            = peak.Name,
                           Factorb         = factorb,
                           FactorB         = factorB,
                           IsAcceptability = acceptability,
                           ConcStandard    = peak.ConcStandard,
                           Min             = double.NaN,
                           Max             = double.NaN,
                           Range           = "",
                           NotEnoughData   = false
                       };
        }

        /// <summary>
        /// Applies method-V calibrations to analysed or control peaks. It writes Conc.Value only
        /// and leaves Conc2 untouched.
        /// </summary>
        public static void CalcConcentrationMethodV(CombineData data, List<PeakWrapper> allPeaks, List<Gost31371CalibrationMethodV> calibrationsMethodV, bool isControl = false, Dictionary<string, string> analysedToCalibration = null)
        {
            var peaks  = allPeaks.Where(p => p.Extras.GetExtraValue($"{Id}{Method}", Gost31371Method.A) == Gost31371Method.V);
            if (peaks.Count() < 1)
                return;

            var groups = peaks.GroupBy(p => p.Name);
            foreach (var group in groups)
            {
                var calibrationName  = group.Key;
                var familydPeaks     = peaks.Where(p => p.Name == group.Key);
                if (familydPeaks.Count() < 1)
                    continue;

                var peakFirst                         = familydPeaks.FirstOrDefault();
                if (peakFirst == null)
                    continue;

                calibrationName                       = peakFirst.Name;
                // When the map lacks the name, TryGetValue sets calibrationName to null, and the
                // next line rebuilds it from Standard or Name.
                var findByAnalysedName                = analysedToCalibration?.TryGetValue(peakFirst.Name, out calibrationName) ?? false;
                calibrationName                       = findByAnalysedName ? calibrationName : string.IsNullOrEmpty(peakFirst.Standard) ? peakFirst.Name : peakFirst.Standard;
                var calibrationsMethodVPairs          = calibrationsMethodV.Where(p => CombineBase.IsRefSynonim(data, Id, p.Name, calibrationName)).ToArray();

                // Control peaks with no matching calibration fall back to entries named after
                // their Group.
                if ( isControl && calibrationsMethodVPairs.Length < 1)
                    calibrationsMethodVPairs = calibrationsMethodV.Where(p => p.Name == peakFirst.Group).ToArray();

                foreach (var peak in familydPeaks)
                {
                    // A fake reference level counts as no reference level.
                    var concStandard = CombineHelper.IsExtraExist(peak.Extras, "CommonFakeConcStandard") ? 0 : peak.ConcStandard.Value;
                    if (peak.Area <= 0)
                    {
                        // Without area, a positive reference level becomes the concentration;
                        // otherwise the concentration is zero.
                        peak.Conc = concStandard > 0 ? peak.ConcStandard : new DeltaValue{ Value = 0, Delta = 0 };
                    }
                    else if (calibrationsMethodVPairs.Length >= 1)
                    {
                        var volume      = peak.Volume;
                        var pairFinded  = calibrationsMethodVPairs[0];
                        var factorb     = 0.0;
                        var factorB     = 0.0;

                        // calibrationsMethodVPairs = 2, если два диапазона
                        if (calibrationsMethodVPairs.Length > 1)
                        {
                            if (concStandard > 0)
                            {
                                // With a known reference level, the range containing it is used.
                                // If no range contains it, pairFinded is null and no concentration
                                // is written.
                                pairFinded = calibrationsMethodVPairs.FirstOrDefault(c => c.Min <= concStandard && concStandard <= c.Max);
                            }
                            else
                            {
                                var pairFindedNumber = 0;
                                // Without a reference level, both lines are evaluated; range 1
                                // includes its lower bound, range 2 excludes it. The second range
                                // wins when only it holds its result, or when both hold and its
                                // result is lower. If neither holds, Conc.Value stays as it was.
                                var conc1            = (peak.Area - calibrationsMethodVPairs[0].FactorB) / (calibrationsMethodVPairs[0].Factorb * volume);
                                var inRange1         = calibrationsMethodVPairs[0].Min <= conc1 && conc1 <= calibrationsMethodVPairs[0].Max;
                                var conc2            = (peak.Area - calibrationsMethodVPairs[1].FactorB) / (calibrationsMethodVPairs[1].Factorb * volume);
                                var inRange2         = calibrationsMethodVPairs[1].Min < conc2 && conc2 <= calibrationsMethodVPairs[1].Max;

                                if (!inRange1 && inRange2)
                                    pairFindedNumber = 1;
                                if (inRange1 && inRange2 && conc2 < conc1)
                                    pairFindedNumber = 1;

                                pairFinded = calibrationsMethodVPairs[pairFindedNumber];

                                if (!inRange1 && !inRange2)
                                    pairFinded = null;
                            }
                        }

                        if (pairFinded != null)
                        {
                            factorb = pairFinded.Factorb;
                            factorB = pairFinded.FactorB;
                            // Conc = (area - B)/(b·volume); b = 100, B = 0, volume 1 and area 50
                            // give 0.5. A single calibration entry is used whatever its range.
                            peak.Conc.Value = (peak.Area - factorB) / (factorb * volume);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Works per chromatogram. With a main component, that component is set to 100 minus the
        /// sum of all others. Without one, the total must lie strictly between 98 and 102; unless
        /// isCheckOnly is set, the non-fake peaks are then rescaled so the total becomes 100, while
        /// fake peaks keep their values.
        /// </summary>
        public static void ConcCheckAndCorrection(CombineData data, string calcName, List<PeakWrapper> allPeaks, bool isCheckOnly)
        {
            var unacceptable = new List<string>();
            var groups       = allPeaks.GroupBy(p => p.ChromId);
            foreach (var group in groups)
            {
                if (!group.Any())
                    continue;

                var chrom = data.Package.AllChromatograms.FirstOrDefault(c => ((IIdItem)c).Id == group.Key);
                if (chrom == null)
                    continue;

                // Basic names the component that is computed as the remainder.
                var mainComponent = chrom.ProcessQuantitation.Basic;
                if (!string.IsNullOrEmpty(mainComponent))
                {
                    var sum     = 0.0;
                    PeakWrapper mainPeak = null;
                    foreach (var p in group)
                    {
                        // If several peaks match the main component, the last one gets the
                        // remainder and none of them enter the sum.
                        if (CombineBase.IsRefSynonim(data, Id, mainComponent, p.Name))
                            mainPeak = p;
                        else
                            sum += p.Conc.Value;
                    }

                    // Example: other components summing to 3.2 leave 96.8 for the main one. This
                    // branch makes no range check.
                    if (mainPeak != null)
                        mainPeak.Conc.Value = 100 - sum;
                }
                else
                {
                    // Fake peaks are summed apart so their values survive the rescaling.
                    var sum     = group.Where(p => p.Identification != PeakIdentification.Fake).Sum(p => p.Conc.Value);
                    var sumFake = group.Where(p => p.Identification == PeakIdentification.Fake).Sum(p => p.Conc.Value);
                    var sumAll  = sum + sumFake;
                    // Totals of exactly 98 or 102 already count as unacceptable.
                    if (sumAll <= 98 || sumAll >= 102)
                        unacceptable.Add(chrom.Number.ToString());

                    if (isCheckOnly)
                        continue;

                    foreach (var p in group)
                    {
                        if (p.Identification == PeakIdentification.Fake)
                            continue;
                        // Example: a non-fake sum of 99 and a fake sum of 0.5 scale each non-fake
                        // value by 99.5/99.
                        p.Conc.Value = (100 - sumFake) * p.Conc.Value / sum;
                    }
                }
            }

            // The note is added only in check-only mode and lists chromatogram numbers.
            if (isCheckOnly && unacceptable.Count > 0)
                CombineBase.AddNote(data, NoteType.Org, calcName + SumConcOutOfRange, Resources.Gost31371SumConcOutOfRange, unacceptable);
        }

        #region Уточнение диапазона погрешности, a = 0.95, только для [СО]Х : Таблица 1
        /// <summary>
        /// Assigns Conc2.Delta to each analysed or control peak. Controlled peaks without
        /// calibration get zero; ordinary peaks get a table lookup by method; fake peaks get an
        /// inverse-variance combination. Out-of-table concentrations go through the settings
        /// fallback, then the peak's own spread. Finally the main component gets the
        /// root-sum-square of the other components' deltas.
        /// </summary>
        public static void CalcUncertainty(CombineData data, Gost31371DataProvider provider31371, bool isControlPeaks)
        {
            // 8.12.1.4, таблица А.!: В общем случае применять для объемной доли компонента св. 1 %
            var allPeaks = isControlPeaks ? provider31371.AllControlPeaks : provider31371.AllPeaks;
            // An empty peak list leaves every delta as it was.
            if (allPeaks.Count < 1)
                return;

            // [а) 8.12.3.5], уменьшение диапазона концентраций, особенности расчета с применением метода В, 8.12.1.4.d.2)
            var isSumByGroups = DataPreparation.IsSumByGroups; // [а) 8.12.3.5]
            // Counts Analysis and Control chromatograms across the whole package, not only those
            // behind allPeaks.
            var less5Probes   = data.Package.AllChromatograms.Where(c => c.Purpose == ChromatogramPurpose.Analysis || c.Purpose == ChromatogramPurpose.Control).ToArray().Length < 5; // [6.2.18], [8.12.1.4.d.2]
            // The main component comes from the package's current chromatogram, while
            // ConcCheckAndCorrection reads each chromatogram's own.
            var mainComponent = data.Package.Chromatogram.ProcessQuantitation.Basic;

            // Расчет диапазона
            foreach (var peak in allPeaks)
            {
                // These peaks were set to zero in CalcConcentrationMethodAorB and keep a zero
                // delta.
                if (CombineHelper.IsExtraExist(peak.Extras, ControlledWithoutCalibration))
                {
                    peak.Conc2.Delta = 0;
                    continue;
                }

                // 8.12.3, особенности расчета : Основные компоненты
                if (CombineBase.IsRefSynonim(data, Id, mainComponent, peak.Name))
                {
                    // Main components are only flagged here; their delta is set at the end.
                    CombineHelper.AddOrSet(peak.Extras, "Gost31371_7_2020MainComponent", true);
                    continue;
                }

                // Fake peaks first get their flags, then a whole new Conc2 (value and delta) from
                // the weighted combination.
                if (peak.Identification == PeakIdentification.Fake)
                {
                    GetPeakUncertaintyData(data, peak, double.NaN);
                    peak.Conc2 = CalcConcUncertOutTable1(provider31371, peak, isControlPeaks);
                    continue;
                }

                // Основной способ : Таблица А.1
                var uncert  = CalcPeakUncertainty(data, peak, peak.Conc2.Value);

                // Если концентрация вне таблицы, то для определения концентрации вне таблицы применить варианты не учитывающие концентрацию 
                if (double.IsNaN(uncert) && !CombineHelper.IsExtraExist(peak.Extras, OutOfTable1))
                {
                    // 8.12.3 Примечание 2 - использование параметров для пограничных интервалов
                    uncert = CalcPeakUncertaintyBySettings(data, provider31371, peak.Name);

                    // Still NaN means the settings fallback gave nothing, either in AnnexA mode or
                    // for lack of a row. The delta then comes from the repeated results via
                    // CalcPeakUncertaintyByAppA.
                    if (double.IsNaN(uncert))
                    {
                        if (!CombineHelper.IsExtraExist(peak.Extras, UncontrolUncert))
                            peak.AddExtra(MsgConcOutOfRange, peak.Name);

                        // 8.12.3 : n < 5
                        uncert = CalcPeakUncertaintyByAppA(allPeaks, provider31371.AnalysedPeakIndividualParameters.IndividualParametersInGroups, isSumByGroups, peak.Name);
                        if (less5Probes)
                            peak.AddExtra(MsgAnalysesLess5, peak.Name);
                    }
                    else
                    {
                        // A settings-based delta is reported under the same key with a literal 2
                        // suffix.
                        peak.AddExtra($"{MsgConcOutOfRange}{2}", peak.Name);
                    }
                }

                // Names without any table row end with a NaN delta, whatever an earlier branch
                // produced.
                if (CombineHelper.IsExtraExist(peak.Extras, OutOfTable1))
                {
                    if (less5Probes)
                        peak.AddExtra(MsgAnalysesLess5, peak.Name);

                    // 5.2.7, 8.12.1.4.d.2 - если расчет провести нельзя
                    uncert = double.NaN;
                }

                // Only the visited peak gets this delta; peaks of the same name each get their own
                // lookup at the shared Conc2.Value.
                peak.Conc2.Delta = uncert;
            }

            // В случае ПРОПАН-БУТАНОВЫХ СМЕСЕЙ, источником 2 погрешности является погрешность пропана, определенная по п. 8.12.3.
            if (string.IsNullOrEmpty(mainComponent))
                return;

            // Example: other components with deltas 0.03 and 0.04 give the main component
            // sqrt(0.0009 + 0.0016) = 0.05. Only the first peak of each name contributes, and one
            // NaN delta makes the result NaN.
            var dispersion = 0.0;
            foreach (var group in allPeaks.GroupBy(p => p.Name))
            {
                if (CombineBase.IsRefSynonim(data, Id, group.Key, mainComponent))
                    continue;
                var groupPeaks = allPeaks.FirstOrDefault(p => p.Name == group.Key);
                if (groupPeaks != null)
                    dispersion += Math.Pow(groupPeaks.Conc2.Delta, 2);
            }
            var range = Math.Sqrt(dispersion);
            foreach (var p in allPeaks.Where(p => CombineBase.IsRefSynonim(data, Id, p.Name, mainComponent)))
                p.Conc2.Delta = range;
        }

        // 8.12.3
        public static double CalcPeakUncertainty(CombineData data, PeakWrapper peak, double conc)
        {
            // Returns Uk·conc + Ub from the matching row, or NaN when the peak is null, the
            // concentration is NaN or out of range, or no row exists. The Uk and Ub extras are
            // written only when a row is found.
            if (peak == null)
                return double.NaN;

            var uncertainties = GetPeakUncertaintyData(data, peak, conc);
            if (uncertainties != null)
            {
                peak.Extras.AddOrSet(new Extra { Key = $"{Id}Uk", Value = uncertainties.Uk });
                peak.Extras.AddOrSet(new Extra { Key = $"{Id}Ub", Value = uncertainties.Ub });
            }
            if (uncertainties != null)
                return uncertainties.Uk * conc + uncertainties.Ub;
            return double.NaN;
        }

        /// <summary>
        /// Finds the row for a peak at a concentration and records the lookup in Extras:
        /// UkRef/UbRef, RangeInfo with an HTML-escaped "&lt;Min" or "&gt;Max" message, and the
        /// OutOfTable1 and UncontrolUncert flags. With a NaN concentration only the row-existence
        /// part runs, and null is returned.
        /// </summary>
        private static UncertaintyData GetPeakUncertaintyData(CombineData data, PeakWrapper peak, double conc)
        {
            if (peak == null)
                return null;

            // 8.12.3 Методика расчета
            UncertaintyData[] uncertainties = null;
            // The table follows the peak's method extra, A when missing.
            var method = peak.Extras.GetExtraValue($"{Id}{Method}", Gost31371Method.A);
            switch (method)
            {
                case Gost31371Method.A:
                    uncertainties = UncertaintyMethodA;
                    break;
                case Gost31371Method.B:
                    uncertainties = UncertaintyMethodB;
                    break;
                case Gost31371Method.V:
                    uncertainties = UncertaintyMethodV;
                    break;
            }

            if (uncertainties == null || uncertainties.Length < 1)
                return null;

            var pairs = uncertainties.Where(u => CombineBase.IsRefSynonim(data, Id, peak.Name, u.Name)).ToArray();

            // Method-B "C6" synonyms always use the "C6+" row of Table A.2.
            var c6Case = method == Gost31371Method.B && CombineBase.IsRefSynonim(data, Id, "C6", peak.Name);
            if (c6Case)
                pairs = UncertaintyMethodB.Where(u => "C6+" == u.Name).ToArray();
   
            if (pairs.Length < 1)
            {
                // A missing formula counts as zero carbons and no hydrocarbon. Hydrocarbons with
                // six or more carbons fall back to a group row, but only C6H14, C7H16 and C8H18
                // have a group.
                var nc = peak?.ChemFormula?.AtomCount("C") ?? 0;
                var nh = peak?.ChemFormula?.IsHydrocarbon ?? false;

                if (nc >= 6 && nh)
                {
                    var groupName = GetGroupSynonym(peak);
                    if (!string.IsNullOrEmpty(groupName))
                        pairs = uncertainties.Where(u => u.Name == groupName).ToArray();
                }
                else
                    peak.AddExtra(UncontrolUncert, true);
            }

            if (pairs.Length < 1)
                peak.AddExtra(OutOfTable1, true);

            // Flags are already set at this point, so callers passing NaN get them without a range
            // check.
            if (double.IsNaN(conc) || pairs.Length < 1)
                return null;

            // 8.1.2 + 8.12.3
            UncertaintyData result       = null;
            var             message      = "";

            // The reference coefficients default to the first matching row, even when the
            // concentration lies outside every row.
            var uncert1 = pairs.FirstOrDefault().Uk;
            var uncert2 = pairs.FirstOrDefault().Ub;

            // Rows of one name are scanned in order. Below a row's Min the scan stops with "<Min";
            // above its Max it records ">Max" and tries the next row; inside, it clears the
            // message and takes the row. "диоксид углерода" with method V at 0.03 passes the 0.025
            // row and lands in the second.
            foreach (var p in pairs)
            {
                if (conc < p.Min)
                {
                    var conMin = p.Min.Round("F3");
                    message    = $"&lt;{conMin}";
                    break;
                }
                
                if (conc > p.Max)
                {
                    var conMax = p.Max.Round("F3");
                    message    = $"&gt;{conMax}";
                }
                else
                {
                    message = "";
                    result  = p;
                    break;
                }
            }

            // Таблица А.2, Таблица А.3, кроме метана : Примечание 
            if (method == Gost31371Method.B && !string.IsNullOrEmpty(message) && !c6Case)
            {
                // For method B, a concentration below the A.2 minimum but at or above the A.1
                // minimum uses the A.1 row: "этан" at 0.002 gives 0.04·0.002 + 0.00026 = 0.00034.
                // Below the A.1 minimum, or above the A.2 maximum, the message names those bounds
                // instead. A missing row makes the lifted comparisons false.
                var tableAnnexA = UncertaintyMethodA.FirstOrDefault(u => CombineBase.IsRefSynonim(data, Id, peak.Name, u.Name));
                var tableAnnexB = UncertaintyMethodB.FirstOrDefault(u => CombineBase.IsRefSynonim(data, Id, peak.Name, u.Name));

                if (conc >= tableAnnexA?.Min && conc < tableAnnexB?.Min)
                {
                    result  = tableAnnexA;
                    message = "";
                    CombineHelper.AddOrSet(peak.Extras, $"{Id}{InRangeMethodA}", true);
                    uncert1 = result.Uk;
                    uncert2 = result.Ub;
                }

                if (conc < tableAnnexA?.Min)
                    message = $"&lt;{tableAnnexA?.Min.Round("F3")}";

                if (conc > tableAnnexB?.Max)
                    message = $"&gt;{tableAnnexB?.Max.Round("F3")}";
            }

            peak.Extras.AddOrSet(new Extra { Key = $"{Id}UkRef", Value = uncert1 });
            peak.Extras.AddOrSet(new Extra { Key = $"{Id}UbRef", Value = uncert2 });

            // RangeInfo is an empty string when a row was found.
            CombineHelper.AddOrSet(peak.Extras, $"{Id}{RangeInfo}", message);

            if (!string.IsNullOrEmpty(message))
                return null;
            return result;
        }

        // 8.12.3 Методика расчета : собственная характеристика погрешности
        public static double CalcPeakUncertaintyByAppA(IEnumerable<PeakWrapper> allPeaks, List<Gost31371IndividualParametersInGroup> groupsParameters, bool isSumByGroups, string name)
        {
            // Uncertainty from the spread of repeated results. The average is the shared
            // Conc2.Value, s² is the sample variance (0 for a single result), and e = Delta/Value
            // is the relative individual error from the group parameters; U = 2·sqrt(s² +
            // (0.5·e)²·(avg/100)²/3). Results 1.0 and 1.2 with e = 0 give s² = 0.02 and U ≈ 0.283.
            var peaks = allPeaks.Where(p => p.Name == name && (DataPreparation.IsAverageWithoutZero ? p.Conc.Value > 0 : p.Conc.Value >= 0));
            var peak  = peaks.FirstOrDefault();

            // Zero results take part only when IsAverageWithoutZero is false; with no qualifying
            // result the answer is NaN.
            if (!peaks.Any() || peak == null)
                return double.NaN;

            var avarage         = peak.Conc2.Value;
            var summ            = peaks.Sum(p => Math.Pow(p.Conc.Value - avarage, 2));
            var n               = peaks.Count() - 1;
            var sq1             = n > 0 ? summ / n : 0; // 8.12.2 : СКО
            var summ2           = Gost31371IndividualParametersInGroup.GetIndividualOrGroupStandard(groupsParameters, isSumByGroups, name, avarage); // ИХП
            // A zero standard value makes the individual error zero instead of dividing by it.
            var individualError = NumericExtension.IsZero(summ2.Value) ? 0 : summ2.Delta / summ2.Value;
            // The Math.Pow(0, 2) term adds nothing to the sum.
            var uncert          = 2 * Math.Sqrt(sq1 + (Math.Pow(0.5 * individualError, 2) + Math.Pow(0, 2)) * Math.Pow(avarage / 100, 2) / 3); // 8.12.3 : Поскольку ...
            return uncert;
        }

        /// <summary>
        /// Fallback for a concentration outside its rows, chosen by UncertOutOfRange. The peak is
        /// always looked up in AllPeaks, even while control peaks are processed.
        /// </summary>
        private static double CalcPeakUncertaintyBySettings(CombineData data, Gost31371DataProvider provider31371, string name)
        {
            // Только уточнение диапазонов
            if (UncertOutOfRange == UncertOutOfRangeAnnexA)
                return double.NaN;

            var peak = provider31371.AllPeaks.FirstOrDefault(p => p.Name == name);
            if (peak == null)
                return double.NaN;

            var conc = peak.Conc2.Value;
            UncertaintyData[] uncertaintiesTable = null;
            var method = peak.Extras.GetExtraValue($"{Id}{Method}", Gost31371Method.A);
            switch (method)
            {
                case Gost31371Method.A:
                    uncertaintiesTable = UncertaintyMethodA;
                    break;
                case Gost31371Method.B:
                    // Below 0.005, methods B and V use the Table A.1 rows, whose minimums are
                    // lower.
                    uncertaintiesTable = conc < 0.005 ? UncertaintyMethodA : UncertaintyMethodB;
                    break;
                case Gost31371Method.V:
                    uncertaintiesTable = conc < 0.005 ? UncertaintyMethodA : UncertaintyMethodV;
                    break;
            }

            if (uncertaintiesTable == null)
                return double.NaN;

            // Rows come by synonym first and by formula group second; with neither, the result is
            // NaN.
            var uncertainties = uncertaintiesTable.Where(u => CombineBase.IsRefSynonim(data, Id, name, u.Name)).ToArray();
            
            if (uncertainties.Length < 1)
            {
                var groupName = GetGroupSynonym(peak);
                if (!string.IsNullOrEmpty(groupName))
                    uncertainties = uncertaintiesTable.Where(u => u.Name == groupName).ToArray();
            }

            if (uncertainties.Length < 1)
                return double.NaN;

            var uncert = double.NaN;
            var ub     = double.NaN;
            var concF  = double.NaN;

            // Approximation mode extends the nearest row's Uk/Ub to the actual concentration: the
            // last row above the first row's maximum, the first row otherwise.
            if (UncertOutOfRange == UncertOutOfRangeApproximation)
            {
                // Example: "этан" with method A at 20 gives 0.04·20 + 0.00026 = 0.80026.
                var row = conc > uncertainties[0].Max ? uncertainties[uncertainties.Length - 1] : uncertainties[0];
                uncert = row.Uk;
                ub     = row.Ub;
                concF  = conc;
            }

            // ClosestLimit evaluates a row at its nearest bound, and later checks override earlier
            // ones. "этан" at 20 gives 0.04·15 + 0.00026 = 0.60026, and at 0.0005 gives 0.04·0.001
            // + 0.00026 = 0.0003. "кислород" with method V at 2.5 takes the last row at its Max 2:
            // 0.07·2 + 0.002 = 0.142.
            if (UncertOutOfRange == UncertOutOfRangeClosestLimit)
            {
                if (conc >= uncertainties[0].Max)
                {
                    var index = uncertainties.Length - 1;
                    uncert    = uncertainties[index].Uk;
                    ub        = uncertainties[index].Ub;
                    concF     = uncertainties[index].Max;
                }

                if (conc >= uncertainties[0].Min && conc < uncertainties[0].Max)
                {
                    uncert = uncertainties[0].Uk;
                    ub     = uncertainties[0].Ub;
                    concF  = conc;
                }

                if (uncertainties.Length > 1 && conc >= uncertainties[1].Min && conc < uncertainties[1].Max)
                {
                    uncert = uncertainties[1].Uk;
                    ub     = uncertainties[1].Ub;
                    concF  = conc;
                }

                if (conc < uncertainties[0].Min)
                {
                    uncert = uncertainties[0].Uk;
                    ub     = uncertainties[0].Ub;
                    concF  = uncertainties[0].Min;
                }
            }

            // The Uk and Ub extras are overwritten even when the result is NaN.
            peak.Extras.AddOrSet(new Extra { Key = $"{Id}Uk", Value = uncert });
            peak.Extras.AddOrSet(new Extra { Key = $"{Id}Ub", Value = ub });

            return uncert * concF + ub;
        }

        /// <summary>
        /// Combines repeated results of one name. If any has a zero or NaN Conc.Delta, it returns
        /// the plain average of the positive values with delta 0, or zero with delta zero when none
        /// is positive. Otherwise it returns the weighted mean Σ(c/d²)/Σ(1/d²) with delta
        /// sqrt(n/Σ(1/d²)).
        /// </summary>
        private static DeltaValue CalcConcUncertOutTable1(Gost31371DataProvider provider31371, PeakWrapper peak, bool isControlPeaks)
        {
            var peaks = (isControlPeaks ? provider31371.AllControlPeaks : provider31371.AllPeaks).Where(p => p.Name == peak.Name);
            if (peaks.Any(p => NumericExtension.IsZero(p.Conc.Delta) || double.IsNaN(p.Conc.Delta)))
            {
                var notZeroConc = peaks.Where(p => p.Conc.Value > 0);
                if (!notZeroConc.Any())
                    return new DeltaValue { Value = 0, Delta = 0 };

                var value = notZeroConc.Average(p => p.Conc.Value);
                return new DeltaValue { Value = value, Delta = 0 };
            }

            // 8.2 : разложение компонентов с близким временем удерживания
            var summA = 0.0;
            var summB = 0.0;
            foreach (var p in peaks)
            {
                summA += p.Conc.Value / Math.Pow(p.Conc.Delta, 2);
                summB += 1                    / Math.Pow(p.Conc.Delta, 2);
            }

            // Example: results 1.0 ± 0.1 and 1.2 ± 0.2 give weights 100 and 25, so the value is
            // 130/125 = 1.04 and the delta sqrt(2/125) ≈ 0.126.
            var conc         = summA / summB;
            var uncert       = Math.Sqrt(peaks.Count() / summB);
            return new DeltaValue { Value = conc, Delta = uncert };
        }

        /// <summary>
        /// Maps hydrocarbon formulas to the group names used as table keys: C6H14 to "гексаны",
        /// C7H16 to "гептаны" and C8H18 to "октаны". Every other formula, and any non-hydrocarbon,
        /// gives an empty string.
        /// </summary>
        public static string GetGroupSynonym(PeakWrapper peak)
        {
            if (!peak.ChemFormula.IsHydrocarbon)
                return "";

            var atomC = peak.ChemFormula.AtomCount("C");
            var atomH = peak.ChemFormula.AtomCount("H");

            if (atomC == 6 && atomH == 14)
                return "гексаны";
            if (atomC == 7 && atomH == 16)
                return "гептаны";
            if (atomC == 8 && atomH == 18)
                return "октаны";

            return "";
        }

        /// <summary>
        /// Permitted deviation in percent of the reference level, piecewise linear: 0.05 gives 10 -
        /// 40·0.05 = 8, 5 gives 3 - 0.12·5 = 2.4, and 80 gives 0.68 - 0.0063·80 = 0.176. Below
        /// 0.005, above 15 up to 40, and above 99 it returns 0, which CalcCalibrationFactorMethodV
        /// treats as not judged.
        /// </summary>
        public static double CalcSigma(double concStandard)
        {
            var res = 0.0;
            if (concStandard >= 0.005 && concStandard <= 0.01)
                res = 20 - 1000  * concStandard;
            if (concStandard > 0.01 && concStandard <= 0.1)
                res = 10 - 40    * concStandard;
            if (concStandard > 0.1 && concStandard <= 1)
                res = 6 - 3      * concStandard;
            if (concStandard > 1 && concStandard <= 15)
                res = 3 - 0.12   * concStandard;
            if (concStandard > 40 && concStandard <= 99)
                res = 0.68 - 0.0063 * concStandard;
            return res;
        }
        #endregion

        #region Таблица Б.1
        /// <summary>
        /// Table B.1 rows for a peak, by synonym first. Hydrocarbons without a direct row fall back
        /// by formula to the "гексаны", "гептаны" or "октаны" rows. The result may hold several
        /// rows ("метан" has six) and is empty when nothing matches.
        /// </summary>
        public static UncertaintyData[] GetUncertaintyStandard(CombineData data, PeakWrapper peak)
        {
            var pairs = UncertaintyStandard.Where(u => CombineBase.IsRefSynonim(data, Id, peak.Name, u.Name));
            // Any direct match, or a peak that is not a hydrocarbon, returns the direct result as
            // is.
            if (pairs.Any() || !(peak?.ChemFormula?.IsHydrocarbon ?? false))
                return pairs.ToArray();

            var c = peak?.ChemFormula?.AtomCount("C") ?? 0;
            var h = peak?.ChemFormula?.AtomCount("H") ?? 0;

            if (c == 6 && h == 14)
                return UncertaintyStandard.Where(u => "гексаны" == u.Name).ToArray();
            if (c == 7 && h == 16)
                return UncertaintyStandard.Where(u => "гептаны" == u.Name).ToArray();
            if (c == 8 && h == 18)
                return UncertaintyStandard.Where(u => "октаны" == u.Name).ToArray();
            return pairs.ToArray();
        }
        #endregion
    }
}
