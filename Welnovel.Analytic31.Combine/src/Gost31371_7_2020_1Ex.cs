/*
 * Turns a chromatography series into component concentrations and expanded uncertainties using
 * three calculation schemes, A, B and V, chosen per component name. GetPeakMethods first stamps
 * each peak with its scheme in Extras under Id + Method. For A and B, GetCalibratedPeaksMethodAorB
 * builds a per-name average single-point response factor and CalcConcentrationMethodAorB applies
 * it. For V, CheckLinearity feeds GetCalibratedPeaksMethodV, which fits a straight line per name
 * (split into low and high ranges for some gases), and CalcConcentrationMethodV applies it.
 * Optional steps set the main component by difference or rescale totals to 100, CalcConc2 averages
 * per name across chromatograms, and CalcUncertainty attaches Uk·c + Ub uncertainties from the
 * static tables, with fallbacks when a value leaves its table row. Every intermediate result
 * travels as peak Extras, so each step needs the keys written by the steps before it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Analytic31.DataProcess;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Quantitation.Process;
using Welnovel.ReportHelper;
using Welnovel.Reference.Helpers;
using System.Xml.Serialization;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Reference;

namespace Welnovel.Analytic31.Combine.Calculations

{
    /// <summary>
    /// Has only static members: static readonly lookup arrays, constant key names, and
    /// UncertOutOfRange as the single mutable static value, which every caller in the process
    /// shares.
    /// </summary>
    public class Gost31371_7_2020_1ex
    {
        #region Gost31371_7_2020_1ex
        /// <summary>
        /// Prefix for the Extras keys written here and the context argument passed to every
        /// CombineBase.IsRefSynonim call. Several methods build keys from literals such as
        /// "Gost31371_7_2020_1InToleranceRange" or Id + "Method", so this value must stay in step
        /// with those literals. The Msg keys below are added to peaks as flags; MsgLevelsLess5 and
        /// MsgCalibrationLevels carry the component name as their value.
        /// </summary>
        public const string Id = "Gost31371_7_2020_1";
        // концентрации меньше или больше диапазона
        public const string MsgConcOutOfRange = "Gost31371_7_2020_1ConcOutOfRange";
        // в серии менее 5 анализов
        public const string MsgAnalysesLess5 = "Gost31371_7_2020_1AnalysesLess5";
        // в серии менее 5 градуировочных концентраций
        public const string MsgLevelsLess5 = "Gost31371_7_2020_1LevelsLess5";
        // каждый из двух диапазонов содержит менее 5 градуировочных концентраций
        public const string MsgCalibrationLevels = "Gost31371_7_2020_1CalibrationLevels";
        // компонент не найден в таблице 1

        public const string OutOfTable1 = "Gost31371_7_2020_1OutOfTable1";

        /// <summary>
        /// Suffixes joined to Id by GetPeakUncertaintyData. RangeInfo holds report text for an
        /// out-of-range value, such as "&amp;lt;" plus the rounded Min (HTML-escaped), or is empty
        /// inside a row. RangeInfoMin and RangeInfoMax flag which side was left, and
        /// CalcPeakUncertainty reads them to evaluate at the row's Min or Max instead of the actual
        /// concentration.
        /// </summary>
        public const string RangeInfo = "RangeInfo";
        public const string RangeInfoMin = "RangeInfoMin";
        public const string RangeInfoMax = "RangeInfoMax";
        /// <summary>
        /// Set when a scheme B peak below its B row's Min still lies inside the matching scheme A
        /// row, whose coefficients are then used instead.
        /// </summary>
        public const string InRangeMethodA = "InRangeMethodA";

        /// <summary>
        /// Set when a concentration is outside its table row but inside the wider Tolerance bounds;
        /// only then does CalcPeakUncertainty clamp to the row limit rather than return NaN.
        /// </summary>
        public const string InToleranceRange = "InToleranceRange";

        /// <summary>
        /// Extras suffix under which each peak stores its Gost31371Method; every reader here
        /// defaults to A when the key is missing.
        /// </summary>
        public const string Method = "Method";

        /// <summary>
        /// WithoutCalibration marks analysis or control peaks that GetPeakMethods could not link to
        /// any calibrated series. If such a peak has a table row, CalcConcentrationMethodAorB sets
        /// its concentration to 0 and flags it ControlledWithoutCalibration, and CalcUncertainty
        /// then gives it zero uncertainty.
        /// </summary>
        public const string WithoutCalibration = "Gost31371_7_2020_1WithoutCalibration";
        public const string ControlledWithoutCalibration = "Gost31371_7_2020_1ControlledWithoutCalibration";

        public const string UncertByAnnexAForOutOfTable1 = "UncertByAnnexAForOutOfTable1";

        /// <summary>
        /// Boolean setting names read by GetCalibratedPeaksMethodV. They only matter when there are
        /// no linearity chromatograms but external linearity is declared, and they supply the flag
        /// for each component class: O2, N2, CO2 or any other.
        /// </summary>
        public const string Gost31371O2Linearity = "Gost31371O2Linearity"; // Линейность кислорода по Госту
        public const string Gost31371N2Linearity = "Gost31371N2Linearity"; // Линейность азота по Госту
        public const string Gost31371CO2Linearity = "Gost31371CO2Linearity"; // Линейность диоксида углерода по Госту
        public const string Gost31371OtherLinearity = "Gost31371OtherLinearity"; // Линейность прочих компонентов по Госту

        /// <summary>
        /// Id is joined at compile time, so these equal the Id + "UkRef" style keys written by
        /// GetPeakUncertaintyData. UkRef and UbRef hold the first matching row's coefficients;
        /// RangeNormRef holds the relative limit stored on scheme A/B calibrated peaks.
        /// </summary>
        public const string UkRef = Id + "UkRef";
        public const string UbRef = Id + "UbRef";
        public const string RangeNormRef = Id + "RangeNormRef";

        /// <summary>
        /// Flag CalcUncertainty puts on the main peak when that peak is determined by difference;
        /// the peak gets no uncertainty.
        /// </summary>
        public const string MainComponent = Id + "MainComponent";


        /// <summary>
        /// Методика A, таблица 1
        /// </summary>
        public static readonly UncertaintyData[] UncertaintyMethodA =
        {
            new UncertaintyData
            {
                // Each row gives the expanded uncertainty as Uk·c + Ub for Min ≤ c ≤ Max. Rows are
                // matched by name synonym and walked in array order, so order matters for names
                // with several rows. Ethane at 1.0: 0.04·1.0 + 2.6e-4 = 0.04026.
                Name = "метан",
                Min = 40d,
                Max = 99.97,
                Uk = 7.7e-3, Ub = 0.11
            },
            new UncertaintyData
            {
                Name = "этан",
                Min = 0.001,
                Max = 15.0,
                Uk = 0.04, Ub = 2.6e-4
            },
            new UncertaintyData
            {
                Name = "пропан",
                Min = 0.001,
                Max = 6.0,
                Uk = 6e-2, Ub = 2.4e-4
            },
            new UncertaintyData
            {
                Name = "изобутан",
                Min = 0.001, Max = 4.0, Uk = 6e-2, Ub = 2.4e-4
            },
            new UncertaintyData
            {
                Name = "н-бутан",
                Min = 0.001, Max = 4.0, Uk = 6e-2, Ub = 2.4e-4
            },
            new UncertaintyData
            {
                Name = "изопентан",
                Min = 0.001, Max = 2.0, Uk = 6e-2, Ub = 2.4e-4
            },
            new UncertaintyData
            {
                Name = "н-пентан",
                Min = 0.001, Max = 2.0, Uk = 6e-2, Ub = 2.4e-4
            },
            new UncertaintyData
            {
                Name = "неопентан",
                Min = 0.001, Max = 0.05, Uk = 6e-2, Ub = 2.4e-4
            },
            new UncertaintyData
            {
                Name = "гексаны",
                Min = 0.001, Max = 1.0, Uk = 6e-2, Ub = 2.4e-4
            },
            new UncertaintyData
            {
                Name = "C6+",
                Min = 5e-3, Max = 1.5, Uk = 1e-1, Ub = 1e-3
            },
            new UncertaintyData
            {
                Name = "гептаны",
                Min = 0.001, Max = 0.25, Uk = 6e-2, Ub = 2.4e-4
            },
            new UncertaintyData
            {
                Name = "октаны",
                Min = 0.001, Max = 0.05, Uk = 8e-2, Ub = 2.2e-4
            },
            new UncertaintyData
            {
                Name = "бензол",
                Min = 0.001, Max = 0.05, Uk = 8e-2, Ub = 2.2e-4
            },
            new UncertaintyData
            {
                Name = "толуол",
                Min = 0.001, Max = 0.05, Uk = 8e-2, Ub = 2.2e-4
            },
            new UncertaintyData
            {
                Name = "диоксид углерода",
                Min = 5e-3, Max = 10.0, Uk = 6e-2, Ub = 1.2e-3
            },
            new UncertaintyData
            {
                Name = "гелий",
                Min = 0.001, Max = 0.5, Uk = 6e-2, Ub = 2.4e-4
            },
            new UncertaintyData
            {
                Name = "водород",
                Min = 0.001, Max = 0.5, Uk = 6e-2, Ub = 2.4e-4
            },
            new UncertaintyData
            {
                Name = "кислород",
                Min = 5e-3, Max = 2.0, Uk = 6e-2, Ub = 1.2e-3
            },
            new UncertaintyData
            {
                Name = "кислород + аргон",
                Min = 5e-3, Max = 2.0, Uk = 6e-2, Ub = 1.2e-3
            },
            new UncertaintyData
            {
                Name = "азот",
                Min = 5e-3, Max = 15.0, Uk = 0.04, Ub = 1.3e-3
            },
            new UncertaintyData
            {
                Name = "метанол",
                Min = 0.001, Max = 0.05, Uk = 8e-2, Ub = 2.2e-4
            }
        };
        #region Intolerantce Methods
        /// <summary>
        /// Граница в переделах которых погрешность не выходит  из табл.1. В пределах этой границы ответ считается положительным. Методика А.
        /// </summary>
        public static readonly Gost31371_7_2020_1ComponentRange[] ToleranceMethodA =
        {
            new Gost31371_7_2020_1ComponentRange
            {
                // When called with tolerance, a concentration outside its uncertainty row but
                // inside these bounds still gets an uncertainty, evaluated at the row's nearest
                // limit. Ethane at 15.2 under scheme A exceeds the row Max of 15.0 but not 15.3.
                // It is flagged RangeInfoMax and InToleranceRange and gets 0.04·15.0 + 2.6e-4 =
                // 0.60026.
                Name = "метан",
                Min = 39.2, Max = 100.0
            },
            new Gost31371_7_2020_1ComponentRange
            {
                Name = "этан",
                Min = 0.0007, Max = 15.3
            },
            new Gost31371_7_2020_1ComponentRange
            {
                Name = "пропан",
                Min = 0.0007, Max = 6.3
            },
            new Gost31371_7_2020_1ComponentRange
            {
                Name = "изобутан",
                Min = 0.0007, Max = 4.2,
            },
            new Gost31371_7_2020_1ComponentRange
            {
                Name = "н-бутан",
                Min = 0.0007, Max = 4.2,
            },
            new Gost31371_7_2020_1ComponentRange
            {
                Name = "изопентан",
                Min = 0.0007, Max = 2.1,
            },
            new Gost31371_7_2020_1ComponentRange
            {
                Name = "н-пентан",
                Min = 0.0007, Max = 2.1,
            },
            new Gost31371_7_2020_1ComponentRange
            {
                Name = "неопентан", Min = 5.0E-4, Max = 5.75E-2,
            },
            new Gost31371_7_2020_1ComponentRange
            {
                Name = "гексаны",
                Min = 0.0007, Max = 1.07,
            },
            new Gost31371_7_2020_1ComponentRange
            {
                Name = "гептаны", Min = 0.0007, Max = 0.2675,
            },
            new Gost31371_7_2020_1ComponentRange
            {
                Name = "октаны",
                Min = 0.0007, Max = 5.75E-2,
            },
            new Gost31371_7_2020_1ComponentRange
            {
                Name = "бензол",
                Min = 0.0007, Max = 5.75E-2,
            },
            new Gost31371_7_2020_1ComponentRange
            {
                Name = "толуол",
                Min = 0.0007, Max = 5.75E-2,
            },
            new Gost31371_7_2020_1ComponentRange
            {
                Name = "диоксид углерода",
                Min = 0.0035, Max = 10.5,
            },
            new Gost31371_7_2020_1ComponentRange
            {
                Name = "гелий",
                Min = 0.0007, Max = .535,
            },
            new Gost31371_7_2020_1ComponentRange
            {
                Name = "водород",
                Min = 0.0007, Max = .535,
            },
            new Gost31371_7_2020_1ComponentRange
            {
                Name = "кислород",
                Min = 0.0035, Max = 2.1,
            },
            new Gost31371_7_2020_1ComponentRange
            {
                Name = "кислород + аргон",
                Min = 0.0035, Max = 2.1,
            },
            new Gost31371_7_2020_1ComponentRange
            {
                Name = "азот",
                Min = 0.0035, Max = 15.3,
            },
            new Gost31371_7_2020_1ComponentRange
            {
                Name = "метанол", Min = 0.0007, Max = 5.75E-2,
            }
        };
        
        
        /// <summary>
        /// Методика B, таблица 1
        /// </summary>
        public static readonly UncertaintyData[] UncertaintyMethodB =
        {
            new UncertaintyData
            {
                // Heptanes, octanes, benzene and toluene have no rows here, and their formula
                // groups are absent too. A scheme B peak with one of those names therefore finds
                // no row and is flagged OutOfTable1. C6 synonyms are redirected to the C6+ row
                // instead.
                Name = "метан", Min = 40d, Max = 99.97,
                Uk = 7.7e-3, Ub = 0.11
            },
            new UncertaintyData
            {
                Name = "этан", Min = 0.005, Max = 15.0,
                Uk = 4e-2, Ub = 1.3e-3
            },
            new UncertaintyData
            {
                Name = "пропан", Min = 0.005, Max = 6.0,
                Uk = 6e-2, Ub = 1.2e-3
            },
            new UncertaintyData
            {
                Name = "изобутан", Min = 0.005, Max = 4.0,
                Uk = 6e-2, Ub = 1.2e-3
            },
            new UncertaintyData
            {
                Name = "н-бутан", Min = 0.005, Max = 4.0,
                Uk = 6e-2, Ub = 1.2e-3
            },
            new UncertaintyData
            {
                Name = "изопентан", Min = 0.005, Max = 2.0,
                Uk = 6e-2, Ub = 1.2e-3
            },
            new UncertaintyData
            {
                Name = "н-пентан", Min = 0.005, Max = 2.0,
                Uk = 6e-2, Ub = 1.2e-3
            },
            new UncertaintyData
            {
                Name = "неопентан", Min = 0.005, Max = .05,
                Uk = 6e-2, Ub = 1.2e-3
            },
            new UncertaintyData
            {
                Name = "гексаны", Min = 0.005, Max = 1.0,
                Uk = 1e-1, Ub = 1e-3
            },
            new UncertaintyData
            {
                Name = "C6+", Min = 5e-3, Max = 1.5,
                Uk = 1e-1, Ub = 1e-3
            },
            new UncertaintyData
            {
                Name = "диоксид углерода", Min = 5e-3, Max = 10.0,
                Uk = 6e-2, Ub = 1.2e-3
            },
            new UncertaintyData
            {
                Name = "гелий", Min = 0.005, Max = 0.5,
                Uk = 6e-2, Ub = 1.2e-3
            },
            new UncertaintyData
            {
                Name = "водород", Min = 0.005, Max = 0.5,
                Uk = 6e-2, Ub = 1.2e-3
            },
            new UncertaintyData
            {
                Name = "кислород", Min = 5e-3, Max = 2.0,
                Uk = 6e-2, Ub = 1.2e-3
            },
            new UncertaintyData
            {
                Name = "кислород + аргон", Min = 5e-3, Max = 2.0,
                Uk = 6e-2, Ub = 1.2e-3
            },
            new UncertaintyData
            {
                Name = "азот", Min = 5e-3, Max = 15.0,
                Uk = 4e-2, Ub = 1.3e-3
            },
            new UncertaintyData
            {
                Name = "метанол", Min = 5e-03, Max = 0.05,
                Uk = 6e-2, Ub = 1.2e-3
            }
        };
        
        /// <summary>
        /// Граница в переделах которых погрешность не выходит  из табл.1. В пределах этой границы ответ считается положительным. Методика B.
        /// </summary>
        public static readonly Gost31371_7_2020_1ComponentRange[] ToleranceMethodB =
        {
            new Gost31371_7_2020_1ComponentRange
            {
                // Bounds match ToleranceMethodA for every shared name, plus a C6+ entry used by
                // the C6 redirect in GetPeakUncertaintyData. When a scheme B peak falls below its
                // row, the replacement path switches to ToleranceMethodA.
                Name = "метан", Min = 39.2, Max = 100.0
            },
            new Gost31371_7_2020_1ComponentRange
            {
                Name = "этан", Min = 0.0007, Max = 15.3
            },
            new Gost31371_7_2020_1ComponentRange
            {
                Name = "пропан", Min = 0.0007, Max = 6.3
            },
            new Gost31371_7_2020_1ComponentRange
            {
                Name = "изобутан", Min = 0.0007, Max = 4.2,
            },
            new Gost31371_7_2020_1ComponentRange
            {
                Name = "н-бутан", Min = 0.0007, Max = 4.2,
            },
            new Gost31371_7_2020_1ComponentRange
            {
                Name = "изопентан", Min = 0.0007, Max = 2.1,
            },
            new Gost31371_7_2020_1ComponentRange
            {
                Name = "н-пентан", Min = 0.0007, Max = 2.1,
            },
            new Gost31371_7_2020_1ComponentRange
            {
                Name = "неопентан", Min = 5.0E-4, Max = 5.75E-2,
            },
            new Gost31371_7_2020_1ComponentRange
            {
                Name = "гексаны", Min = 0.0007, Max = 1.07,
            },
            new Gost31371_7_2020_1ComponentRange
            {
                Name = "C6+",
                Min = 3.5/1000, Max = 1.575,
            },
            new Gost31371_7_2020_1ComponentRange
            {
                Name = "диоксид углерода",
                Min = 0.0035, Max = 10.5,
            },
            new Gost31371_7_2020_1ComponentRange
            {
                Name = "гелий",
                Min = 0.0007, Max = .535,
            },
            new Gost31371_7_2020_1ComponentRange
            {
                Name = "водород",
                Min = 0.0007, Max = .535,
            },
            new Gost31371_7_2020_1ComponentRange
            {
                Name = "кислород",
                Min = 0.0035, Max = 2.1,
            },
            new Gost31371_7_2020_1ComponentRange
            {
                Name = "кислород + аргон",
                Min = 0.0035, Max = 2.1,
            },
            new Gost31371_7_2020_1ComponentRange
            {
                Name = "азот",
                Min = 0.0035, Max = 15.3,
            },
            new Gost31371_7_2020_1ComponentRange
            {
                Name = "метанол", Min = 0.0007, Max = 5.75E-2,
            }
        };
        
        /// <summary>
        /// Scheme V rows also carry display strings: MinView and MaxView are formatted into
        /// RangeViewTemplate to label each calibration equation's range. Oxygen, oxygen + argon,
        /// nitrogen and carbon dioxide have a low row ending at 0.025, followed by a high row
        /// starting just above it. GetCalibratedPeaksMethodV treats the first row as low and the
        /// second as high, and GetPeakUncertaintyData walks them in this order, so each pair must
        /// stay low-then-high.
        /// </summary>
        public static readonly Gost31371_1_2020_1UncertaintyData[] UncertaintyMethodV =
        {
            new()
            {
                Name = "метан",
                Min = 40d, Max = 99.97, Uk = 0.006, Ub = 0,
                MinView = "40", MaxView = "99.97", RangeViewTemplate = Welnovel.Analytic31.Combine.Properties.Resources.Gost31371Range
            },
            new()
            {
                Name = "этан",
                Min = 5E-3, Max = 15.0, Uk = 0.04, Ub = 1.0E-3,
                MinView = "0.005", MaxView = "15", RangeViewTemplate = Welnovel.Analytic31.Combine.Properties.Resources.Gost31371Range
            },
            new()
            {
                Name = "пропан",
                Min = 5E-3, Max = 6.0, Uk = 6E-2, Ub = 1.0E-3,
                MinView = "0.005", MaxView = "6.0", RangeViewTemplate = Welnovel.Analytic31.Combine.Properties.Resources.Gost31371Range
            },
            new()
            {
                Name = "изобутан",
                Min = 5E-3, Max = 4.0, Uk = 6E-2, Ub = 1.0E-3,
                MinView = "0.005", MaxView = "4.0", RangeViewTemplate = Welnovel.Analytic31.Combine.Properties.Resources.Gost31371Range
            },
            new()
            {
                Name = "н-бутан",
                Min = 5E-3, Max = 4.0, Uk = 6E-2, Ub = 1.0E-3,
                MinView = "0.005", MaxView = "4.0", RangeViewTemplate = Welnovel.Analytic31.Combine.Properties.Resources.Gost31371Range
            },
            new()
            {
                Name = "изопентан",
                Min = 5E-3, Max = 2.0, Uk = 7E-2, Ub = 9.0E-4,
                MinView = "0.005", MaxView = "2.0", RangeViewTemplate = Welnovel.Analytic31.Combine.Properties.Resources.Gost31371Range
            },
            new()
            {
                Name = "н-пентан",
                Min = 5E-3, Max = 2.0, Uk = 7E-2, Ub = 9.0E-4,
                MinView = "0.005", MaxView = "2.0", RangeViewTemplate = Welnovel.Analytic31.Combine.Properties.Resources.Gost31371Range
            },
            new()
            {
                Name = "неопентан",
                Min = 5E-3, Max = 5.0E-2, Uk = 1E-1, Ub = 8.0E-4,
                MinView = "0.005", MaxView = "0.05", RangeViewTemplate = Welnovel.Analytic31.Combine.Properties.Resources.Gost31371Range
            },
            new()
            {
                Name = "гексаны",
                Min = 5E-3, Max = 1.0, Uk = 6E-2, Ub = 1.0E-3,
                MinView = "0.005", MaxView = "1.0", RangeViewTemplate = Welnovel.Analytic31.Combine.Properties.Resources.Gost31371Range
            },
            new()
            {
                Name = "C6+",
                Min = 5E-03, Max = 1.5, Uk = 0.15, Ub = 7.0E-04,
                MinView = "0.005", MaxView = "1.5", RangeViewTemplate = Welnovel.Analytic31.Combine.Properties.Resources.Gost31371Range
            },
            new()
            {
                Name = "гептаны",
                Min = 5E-3, Max = 0.25, Uk = 0.12, Ub = 7.0E-4,
                MinView = "0.005", MaxView = "0.25", RangeViewTemplate = Welnovel.Analytic31.Combine.Properties.Resources.Gost31371Range
            },
            new()
            {
                Name = "октаны",
                Min = 5E-3, Max = 5.0E-2, Uk = 0.14, Ub = 6.0E-4,
                MinView = "0.005", MaxView = "0.05", RangeViewTemplate = Welnovel.Analytic31.Combine.Properties.Resources.Gost31371Range
            },
            new()
            {
                Name = "бензол",
                Min = 5E-3, Max = 5.0E-2, Uk = 0.14, Ub = 6.0E-4,
                MinView = "0.005", MaxView = "0.05", RangeViewTemplate = Welnovel.Analytic31.Combine.Properties.Resources.Gost31371Range
            },
            new()
            {
                Name = "толуол",
                Min = 5E-3, Max = 5.0E-2, Uk = 0.14, Ub = 6.0E-4,
                MinView = "0.005", MaxView = "0.05", RangeViewTemplate = Welnovel.Analytic31.Combine.Properties.Resources.Gost31371Range
            },
            new()
            {
                Name = "диоксид углерода", Min = 5E-3, Max = 2.5E-2, Uk = 0.18,
                Ub = 5.0E-4,
                MinView = "0.005", MaxView = "0.025", RangeViewTemplate = Welnovel.Analytic31.Combine.Properties.Resources.Gost31371LowRange
            },
            new()
            {
                Name = "диоксид углерода",
                Min = 2.500000001E-2, Max = 10d, Uk = 0.07, Ub = 3.0E-3,
                MinView = "0.025", MaxView = "10", RangeViewTemplate = Welnovel.Analytic31.Combine.Properties.Resources.Gost31371TopRange
            },
            new()
            {
                Name = "гелий",
                Min = 5E-3, Max = 0.5, Uk = 0.09, Ub = 8.0E-4,
                MinView = "0.005", MaxView = "0.5", RangeViewTemplate = Welnovel.Analytic31.Combine.Properties.Resources.Gost31371Range
            },
            new()
            {
                Name = "водород",
                Min = 5E-3, Max = 0.5, Uk = 0.09, Ub = 8.0E-4,
                MinView = "0.005", MaxView = "0.5", RangeViewTemplate = Welnovel.Analytic31.Combine.Properties.Resources.Gost31371Range
            },
            new()
            {
                Name = "кислород",
                Min = 5E-3, Max = 2.5E-2, Uk = 0.11, Ub = 9.0E-4,
                MinView = "0.005", MaxView = "0.025", RangeViewTemplate = Welnovel.Analytic31.Combine.Properties.Resources.Gost31371LowRange
            },
            new()
            {
                Name = "кислород",
                Min = 2.500000001E-2, Max = 2d, Uk = 0.07, Ub = 2.0E-3,
                MinView = "0.025", MaxView = "2.0", RangeViewTemplate = Welnovel.Analytic31.Combine.Properties.Resources.Gost31371TopRange
            },
            new()
            {
                Name = "кислород + аргон",
                Min = 5E-3, Max = 2.5E-2, Uk = 0.11, Ub = 9.0E-4,
                MinView = "0.005", MaxView = "0.025", RangeViewTemplate = Welnovel.Analytic31.Combine.Properties.Resources.Gost31371LowRange
            },
            new()
            {
                Name = "кислород + аргон",
                Min = 2.500000001E-2, Max = 2d, Uk = 0.07, Ub = 2.0E-3,
                MinView = "0.025", MaxView = "2.0", RangeViewTemplate = Welnovel.Analytic31.Combine.Properties.Resources.Gost31371TopRange
            },
            new()
            {
                Name = "азот",
                Min = 5E-3, Max = 2.5E-2, Uk = 0.11, Ub = 9.0E-4,
                MinView = "0.005", MaxView = "0.025", RangeViewTemplate = Welnovel.Analytic31.Combine.Properties.Resources.Gost31371LowRange
            },
            new()
            {
                Name = "азот",
                Min = 2.500000001E-2, Max = 15.0, Uk = 4.0E-2, Ub = 2.5E-3,
                MinView = "0.025", MaxView = "15", RangeViewTemplate = Welnovel.Analytic31.Combine.Properties.Resources.Gost31371TopRange
            },
            new()
            {
                Name = "метанол",
                Min = 5E-3, Max = 5.0E-2, Uk = 0.12, Ub = 7.0E-4,
                MinView = "0.005", MaxView = "0.05", RangeViewTemplate = Welnovel.Analytic31.Combine.Properties.Resources.Gost31371Range
            }
        };

        /// <summary>
        /// Every lower bound here is 3.5/1000 = 0.0035. The upper bounds match those of
        /// ToleranceMethodA or ToleranceMethodB for the same names.
        /// </summary>
        public static readonly Gost31371_7_2020_1ComponentRange[] ToleranceMethodV =
        {
            new Gost31371_7_2020_1ComponentRange
            {
                Name = "метан",
                Min = 39.2, Max = 100.0
            },
            new Gost31371_7_2020_1ComponentRange
            {
                Name = "этан", Min = 3.5/1000, Max = 15.3
            },
            new Gost31371_7_2020_1ComponentRange
            {
                Name = "пропан", Min = 3.5/1000, Max = 6.3
            },
            new Gost31371_7_2020_1ComponentRange
            {
                Name = "изобутан", Min = 3.5/1000, Max = 4.2,
            },
            new Gost31371_7_2020_1ComponentRange
            {
                Name = "н-бутан", Min = 3.5/1000, Max = 4.2,
            },
            new Gost31371_7_2020_1ComponentRange
            {
                Name = "изопентан", Min = 3.5/1000, Max = 2.1,
            },
            new Gost31371_7_2020_1ComponentRange
            {
                Name = "н-пентан", Min = 3.5/1000, Max = 2.1,
            },
            new Gost31371_7_2020_1ComponentRange
            {
                Name = "неопентан", Min = 3.5/1000, Max = 5.75E-2,
            },
            new Gost31371_7_2020_1ComponentRange
            {
                Name = "гексаны", Min = 3.5/1000, Max = 1.07,
            },
            new Gost31371_7_2020_1ComponentRange
            {
                Name = "C6+",
                Min = 3.5/1000, Max = 1.575,
            },
            new Gost31371_7_2020_1ComponentRange
            {
                Name = "гептаны", Min = 3.5/1000, Max = 0.2675,
            },
            new Gost31371_7_2020_1ComponentRange
            {
                Name = "октаны",
                Min = 3.5/1000, Max = 5.75E-2,
            },
            new Gost31371_7_2020_1ComponentRange
            {
                Name = "бензол",
                Min = 3.5/1000, Max = 5.75E-2,
            },
            new Gost31371_7_2020_1ComponentRange
            {
                Name = "толуол",
                Min = 3.5/1000, Max = 5.75E-2,
            },
            new Gost31371_7_2020_1ComponentRange
            {
                Name = "диоксид углерода",
                Min = 3.5/1000, Max = 10.5,
            },
            new Gost31371_7_2020_1ComponentRange
            {
                Name = "гелий",
                Min = 3.5/1000, Max = .535,
            },
            new Gost31371_7_2020_1ComponentRange
            {
                Name = "водород",
                Min = 3.5/1000, Max = .535,
            },
            new Gost31371_7_2020_1ComponentRange
            {
                Name = "кислород",
                Min = 3.5/1000, Max = 2.1,
            },
            new Gost31371_7_2020_1ComponentRange
            {
                Name = "кислород + аргон",
                Min = 3.5/1000, Max = 2.1,
            },
            new Gost31371_7_2020_1ComponentRange
            {
                Name = "азот",
                Min = 3.5/1000, Max = 15.3,
            },
            new Gost31371_7_2020_1ComponentRange
            {
                Name = "метанол", Min = 3.5/1000, Max = 5.75E-2,
            }
        };


        #endregion
        #endregion

        #region Uncertainty Standard

        /// <summary>
		/// Таблица 18 - Основные метрологические характеристики и нормативы контроля приписанной относительной расширенной неопределенности аттестованных смесей (АС) (дополнено ФГУП «ВНИИМ им. Д. И. Менделеева» в соответствии с технологией аттестации)
        /// 
        /// Методика A
		/// </summary>
		public static readonly UncertaintyData[] UncertaintyStandard =
		{
            new UncertaintyData
            {
                // Read only by GetStandardAcceptabilityNorm, in the same Uk·c + Ub form. There is
                // no methane, hexane or C6+ row, so those components fall through to the formulas
                // in that method.
                Name = "этан", Min = 0.0007, Max = 15.3,
                Uk = 2e-2, Ub = 8e-5
            },
            new UncertaintyData
            {
                Name = "пропан", Min = 0.0007, Max = 6.3,
                Uk = 3e-2, Ub = 8e-5
            },
            new UncertaintyData
            {
                Name = "изобутан", Min = 0.0007, Max = 4.2,
                Uk = 3e-2, Ub = 8e-5
            },
            new UncertaintyData
            {
                Name = "н-бутан", Min = 0.0007, Max = 4.2,
                Uk = 3e-2, Ub = 8e-5
            },
            new UncertaintyData
            {
                Name = "изопентан", Min = 0.0007, Max = 2.1,
                Uk = 3e-2, Ub = 8e-5
            },
            new UncertaintyData
            {
                Name = "н-пентан", Min = 0.0007, Max = 2.1,
                Uk = 3e-2, Ub = 8e-5
            },
            new UncertaintyData
            {
                Name = "неопентан", Min = 0.0005, Max = 5.75E-2,
                Uk = 3e-2, Ub = 8e-5
            },
            new UncertaintyData
            {
                Name = "гептаны", Min = 0.0007, Max = 0.2675,
                Uk = 3e-2, Ub = 8e-5
            },
            new UncertaintyData
            {
                Name = "октаны", Min = 0.0007, Max = 5.75E-2,
                Uk = 4e-2, Ub = 8e-5
            },
            new UncertaintyData
            {
                Name = "бензол", Min = 0.0007, Max = 5.75E-2,
                Uk = 4e-2, Ub = 8e-5
            },
            new UncertaintyData
            {
                Name = "толуол", Min = 0.0007, Max = 5.75E-2,
                Uk = 4e-2, Ub = 8e-5
            },
            new UncertaintyData
            {
                Name = "диоксид углерода", Min = 0.004, Max = 10.5,
                Uk = 3e-2, Ub = 4e-4
            },
            new UncertaintyData
            {
                Name = "гелий", Min = 0.0007, Max = 0.535,
                Uk = 3e-2, Ub = 8e-5
            },
            new UncertaintyData
            {
                Name = "водород", Min = 0.0007, Max = 0.535,
                Uk = 3e-2, Ub = 8e-5
            },
            new UncertaintyData
            {
                Name = "кислород", Min = 0.004, Max = 2.1,
                Uk = 3e-2, Ub = 4e-4
            },
            new UncertaintyData
            {
                Name = "кислород + аргон",
                Min = 0.004, Max = 2.1,
                Uk = 3e-2, Ub = 4e-4
            },
            new UncertaintyData
            {
                Name = "азот", Min = 0.004, Max = 15.3,
                Uk = 2e-2, Ub = 4e-4
            },
            new UncertaintyData
            {
                Name = "метанол", Min = 0.0007, Max = 5.75E-2,
                Uk = 4e-2, Ub = 8e-5
            }
        };

        #endregion

        #region Acceptable Calibration Conc

        /// <summary>
        /// Таблица 19 - Пределы относительной погрешности градуировочных смесей
        /// </summary>
        public static readonly Gost31371AcceptableCalibrationConc[] AcceptableCalibrationConc =
        {
            new Gost31371AcceptableCalibrationConc
            {
                // Each row pairs a concentration band with MinCalibration and MaxCalibration
                // values. The bands run from 0.001 to 15 and from 40 to 100, leave 15 to 40
                // uncovered, and share endpoints with their neighbouring rows.
                Min = 0.001, Max = 0.01, MinCalibration = 0.5, MaxCalibration = 3
            },
            new Gost31371AcceptableCalibrationConc
            {
                Min = 0.01, Max = 1.0, MinCalibration = 0.5, MaxCalibration = 2
            },
            new Gost31371AcceptableCalibrationConc
            {
                Min = 1, Max = 15.0, MinCalibration = 0.5, MaxCalibration = 1.5
            },
            new Gost31371AcceptableCalibrationConc
            {
                Min = 40, Max = 75, MinCalibration = 0.8, MaxCalibration = 1.2
            },
            new Gost31371AcceptableCalibrationConc
            {
                Min = 75, Max = 90, MinCalibration = 0.9, MaxCalibration = 1.1
            },
            new Gost31371AcceptableCalibrationConc
            {
                Min = 90, Max = 100, MinCalibration = 0.95, MaxCalibration = 1.05
            }
        };

        #endregion

        /// <summary>
        /// Chooses how CalcPeakUncertaintyBySettings treats a concentration outside its table row:
        /// AnnexA, Approximation or ClosestLimit. AnnexA, or any other value including null, yields
        /// NaN there, so the spread-based estimate is used.
        /// </summary>
        public static string UncertOutOfRange { get; set; }
        /// <summary>
        /// Private Extras suffixes. CalibrationFactor holds a single peak's response factor, and
        /// CalibrationFactor + "2" holds the per-name average used to compute concentrations. The
        /// scheme V fit writes the same Id + "CalibrationFactor" key through a literal, along with
        /// Id + "Range", "RangeNorm" and "Acceptability".
        /// </summary>
        private const string CalibrationFactor = "CalibrationFactor";
        private const string RangeNorm = "RangeNorm";
        private const string Range = "Range";
        private const string Acceptability = "Acceptability";

        /// <summary>
        /// The recognised values of UncertOutOfRange.
        /// </summary>
        private const string UncertOutOfRangeAnnexA = "AnnexA";
        private const string UncertOutOfRangeApproximation = "Approximation";
        private const string UncertOutOfRangeClosestLimit = "ClosestLimit";

        /// <summary>
        /// Walks calibrated peaks and then linearity peaks, grouped by name, and stamps each group
        /// with the scheme from GetMethod. Only calibrated groups with at least one real, positive
        /// standard pass the scheme on. It goes to AllPeaks entries mapped to that calibration name
        /// (or of the same name when no mapping exists), and to control peaks matched by name or
        /// Standard, or failing that by Group. A final pass gives every analysis or control name
        /// still unstamped a scheme chosen without calibration data and flags it
        /// WithoutCalibration.
        /// </summary>
        public static void GetPeakMethods(CombineData data, Gost31371DataProvider provider31371)
        {
            // Linearity peaks get a scheme too but never pass it on to analysis or control peaks.
            var chromTypes = new List<string>() { "calibrated", "linearity" };
            foreach (var chromType in chromTypes)
            {
                var peaksCollection = chromType == "linearity"
                    ? provider31371.AllCheckLinearityPeaks
                    : provider31371.AllCalibratedPeaks;
                var chromGroupDependents = chromType == "calibrated";
                var calibrationGroups = peaksCollection.GroupBy(p => p.Name);
                foreach (var calibrationGroup in calibrationGroups)
                {
                    // GetMethod narrows the collection to this name itself. hasLevels reports
                    // whether any peak of the name has a positive standard that is not flagged
                    // CommonFakeConcStandard.
                    var method = GetMethod(data, peaksCollection, calibrationGroup.Key, provider31371.IsCalcMethodAuto, out var hasLevels);
                   
                    foreach (var peak in peaksCollection.Where(p => p.Name == calibrationGroup.Key))
                    {
                        peak.Extras.AddOrSet(Id + Method, method);
                    }

                    if (chromGroupDependents && hasLevels)
                    {
                        // Reverse lookup in AnalysedToCalibration: every analysed name whose
                        // calibration is this group. The query is lazy and is re-run by Count and
                        // by each Contains call below.
                        var analyzedNames =
                            provider31371.AnalysedPeakIndividualParameters.AnalysedToCalibration.Where(d => d.Value == calibrationGroup.Key)
                                .Select(d => d.Key);
                        if (analyzedNames.Count() < 1)
                        {
                            analyzedNames = new List<string> { calibrationGroup.Key };
                        }

                        foreach (var peak in provider31371.AllPeaks.Where(p => analyzedNames.Contains(p.Name)))
                        {
                            peak.Extras.AddOrSet(Id + Method, method);
                        }

                        // Control peaks are matched by name or by Standard. The Group fallback
                        // applies only when nothing matched, so the two kinds of match never mix.
                        var controlPeaks = provider31371.AllControlPeaks.Where(
                            p => p.Name == calibrationGroup.Key || p.Standard == calibrationGroup.Key);
                        if (controlPeaks.Count() < 1)
                        {
                            controlPeaks = provider31371.AllControlPeaks.Where(p => p.Group == calibrationGroup.Key);
                        }
                        foreach (var peak in controlPeaks)
                        {
                            peak.Extras.AddOrSet(Id + Method, method);
                        }
                    }
                }
                
            }

            // Second pass, over analysis peaks and then control peaks, one name at a time.
            var analyzedPeaks = new List<List<PeakWrapper>> { provider31371.AllPeaks, provider31371.AllControlPeaks };
            foreach (var peaks in analyzedPeaks)
            {
                var analyzedGroups = peaks.GroupBy(p => p.Name);
                foreach (var peakGroup in analyzedGroups)
                {
                    // The main peak determined by difference gets no scheme here; the later steps
                    // skip it as well.
                    if (provider31371.IsMethaneByDifference && CombineBase.IsRefSynonim(data, Id, peakGroup.Key, provider31371.MainPeakName)) continue;
                    var peak = peakGroup.FirstOrDefault();
                    // Only the first peak of the name is checked, so a name counts as stamped when
                    // the propagation above reached its first peak.
                    if (peak == null || peak.Extras.IsExtraExist(Id + Method)) continue;
                    // With an empty calibration list GetMethod returns only A or B, never V. These
                    // peaks therefore always take the A/B concentration path, which is where
                    // WithoutCalibration is handled.
                    var method = GetMethod(data, new List<PeakWrapper>(), peakGroup.Key, provider31371.IsCalcMethodAuto,
                        out _);
                    foreach (var analyzedPeak in peakGroup)
                    {
                        analyzedPeak.Extras.AddOrSet(WithoutCalibration, true);
                        analyzedPeak.Extras.AddOrSet(Id + Method, method);
                    }
                }
            }
        }
        
        /// <summary>
        /// In manual mode the name alone decides. A C6 synonym gives B; any name that is not a
        /// synonym of hexane, heptane, octane, benzene or toluene gives B; those five give A. In
        /// auto mode, a name with no usable standard gives A, or B for C6+. Standards at two or
        /// more different concentrations give V, and a single concentration gives A, or B for C6+.
        /// For example, ethane calibrated only at 1.0 yields A, and at 0.5 and 2.0 yields V.
        /// </summary>
        public static Gost31371Method GetMethod(CombineData data, List<PeakWrapper> allCalibratedPeaks, string peakName, bool isCalcMethodAuto, out bool hasLevels)
        {
            var peaks = allCalibratedPeaks.Where(p => p.Name == peakName && p.ConcStandard.Value > 0 && !p.Extras.IsExtraExist("CommonFakeConcStandard"));
            hasLevels = peaks.Count() > 0;
            if (!isCalcMethodAuto)
            {
                if (CombineBase.IsRefSynonim(data, Id, "C6", peakName))
                {
                    return Gost31371Method.B;
                }
                if (!CombineBase.IsRefSynonim(data, Id, peakName, "гексан")
                    && !CombineBase.IsRefSynonim(data, Id, peakName, "гептан")
                    && !CombineBase.IsRefSynonim(data, Id, peakName, "октан")
                    && !CombineBase.IsRefSynonim(data, Id, peakName, "бензол")
                    && !CombineBase.IsRefSynonim(data, Id, peakName, "толуол")
                    )
                {
                    return Gost31371Method.B;
                }
                return Gost31371Method.A;
            }
            var firstPeak = peaks.FirstOrDefault();
            if (firstPeak == null)
            {
                if (!CombineBase.IsRefSynonim(data, Id, peakName, "C6+"))
                {
                    return Gost31371Method.A;
                }
                return Gost31371Method.B;
            }
            var firstPeakConc = firstPeak.ConcStandard.Value;
            // Any standard differing from the first peak's means more than one calibration level.
            if (peaks.Any(p => !p.ConcStandard.Value.IsEqual(firstPeakConc)))
            {
                return Gost31371Method.V;
            }
            if (!CombineBase.IsRefSynonim(data, Id, peakName, "C6+"))
            {
                return Gost31371Method.A;
            }
            return Gost31371Method.B;
        }

        /// <summary>
        /// Handles every calibrated peak not on scheme V, except the main peak by difference. It
        /// stores the peak's table uncertainty at its standard concentration in Conc2.Delta, then a
        /// single-point response factor c·V/Area and the relative limits RangeNorm and
        /// RangeNormRef. Afterwards every peak of a name receives the name's average factor under
        /// CalibrationFactor + "2", which CalcConcentrationMethodAorB multiplies by area. For c =
        /// 2.0, volume 1.0 and area 4000 the factor is 0.0005.
        /// </summary>
        public static void GetCalibratedPeaksMethodAorB(CombineData data, List<Chromatogram.Model.Chromatogram> chromatograms,
            Gost31371DataProvider provider31371)
		{
            var peaks = provider31371.AllCalibratedPeaks.Where(p => p.Extras.GetExtraValue(Id + Method, Gost31371Method.A) != Gost31371Method.V);
            if (peaks.Count() < 1) return;
            foreach (var peak in peaks)
            {
                if (provider31371.IsMethaneByDifference
                    && CombineBase.IsRefSynonim(data, Id, peak.Name, provider31371.MainPeakName))
                {
                    continue;
                }
                // A peak carrying CommonFakeConcStandard is treated as having no standard. NaN
                // yields no uncertainty, and the peak is skipped just below, though the lookup
                // still flags OutOfTable1 when the name has no table row.
                var concStandard = peak.Extras.IsExtraExist("CommonFakeConcStandard")
                    ? double.NaN
                    : peak.ConcStandard.Value;
                // With tolerance on, a standard just outside its row but within the Tolerance
                // bounds is evaluated at the row's limit. Any other out-of-range standard gives
                // NaN.
                var uncert = CalcPeakUncertainty(data, peak, concStandard, true);
                peak.Conc2.Delta = uncert;

                // No factor is computed for peaks outside the table, peaks without a positive
                // standard, or peaks with zero area. The zero-area test keeps the division below
                // defined.
                if (peak.Extras.IsExtraExist(OutOfTable1) || concStandard <= 0 || double.IsNaN(concStandard) || peak.Area == 0) continue;

                // The volume comes from the chromatogram whose Id equals the peak's ChromId. If
                // none matches, 0.0 is used and the factor becomes 0.
                var sampleVolume = chromatograms.FirstOrDefault(c => c.Id == peak.ChromId)?.Sample.Volume.Value ?? 0.0;
                var factor = concStandard * sampleVolume / peak.Area;
                peak.Extras.AddOrSet(new Extra
                {
                    Key = Id + CalibrationFactor,
                    Value = factor
                });

                var isMetane = CombineBase.IsRefSynonim(data, Id, peak.Name, "метан");
                // Methane uses 2.1 − 109.00000000000001·U/c and every other name uses 80·U/c,
                // where U is the uncertainty just computed. Ethane at 1.0 (U = 0.04026 under
                // scheme A) gives 3.2208. Methane at 95 (U = 0.0077·95 + 0.11 = 0.8415) gives 2.1
                // − 0.9655 = 1.1345. A NaN U leaves no RangeNorm key.
                var rangeNorm = isMetane ? 2.1 - (109.00000000000001 * uncert / concStandard) : 80 * uncert / concStandard;
                if (!double.IsNaN(rangeNorm))
                {
                    peak.Extras.AddOrSet(new Extra
                    {
                        Key = Id + RangeNorm,
                        Value = rangeNorm
                    });
                }

                //Диапазоны для двойных границ
                var rangeNormRef = double.IsNaN(rangeNorm)
                    ? isMetane
                        ? 2.1 - (109.00000000000001 * (peak.Extras.GetExtraValue(UkRef, double.NaN) * concStandard +
                                        peak.Extras.GetExtraValue(UbRef, double.NaN)) / concStandard)
                        : 80 * (peak.Extras.GetExtraValue(UkRef, double.NaN) * concStandard +
                                peak.Extras.GetExtraValue(UbRef, double.NaN)) / concStandard
                    : rangeNorm;

                // When RangeNorm is NaN, the same formula is re-evaluated with UkRef and UbRef,
                // the first matching row's coefficients that GetPeakUncertaintyData left on the
                // peak. They are applied at the actual standard even though it lies outside that
                // row. If those keys are missing the result stays NaN. The RangeNormRef constant
                // already contains Id.
                peak.Extras.AddOrSet(new Extra
                {
                    Key = RangeNormRef,
                    Value = rangeNormRef
                });
            }

            // Each name's factor is averaged with AverageBySettings, reading 0.0 for peaks that
            // never got a factor. The average is written to every peak of the name, including
            // those skipped above. Names where no peak got a factor receive no averaged key.
            foreach (var group in peaks.GroupBy(p => p.Name))
            {
                var fittingPeaks = peaks.Where(p => p.Name == group.Key);
                if (!fittingPeaks.Any(p => p.Extras.IsExtraExist(Id + CalibrationFactor))) continue;
                var averageFactor = fittingPeaks.AverageBySettings(true, p => p.Extras.GetExtraValue(Id + CalibrationFactor, 0.0), 0);
                foreach (var peak in fittingPeaks)
                {
                    peak.Extras.AddOrSet(new Extra
                    {
                        Key = Id + CalibrationFactor + 2.ToString(),
                        Value = averageFactor
                    });
                }
            }
        }

        /// <summary>
        /// Computes concentrations of analysis or control peaks on scheme A or B. A peak with no
        /// area but a positive standard takes that standard. A WithoutCalibration peak only goes
        /// through the table lookup; if its name is in the table, its value and uncertainty become
        /// 0 and it is flagged ControlledWithoutCalibration. Any other peak uses its calibration
        /// peak's averaged factor, c = Area·factor / V: factor 0.0005, area 3000 and volume 1.0
        /// give 1.5.
        /// </summary>
        public static void CalcConcentrationMethodAorB(CombineData data, Gost31371DataProvider provider31371, bool isControlPeaks)
        {
            var peaks = (isControlPeaks ? provider31371.AllControlPeaks : provider31371.AllPeaks).Where(p =>
                p.Extras.GetExtraValue(Id + Method, Gost31371Method.A) != Gost31371Method.V);
            if (!peaks.Any()) return;
            foreach (var peak in peaks)
            {
                if (provider31371.IsMethaneByDifference
                    && CombineBase.IsRefSynonim(data, Id, peak.Name, provider31371.MainPeakName))
                {
                    continue;
                }
                if (peak.Area <= 0 && peak.ConcStandard.Value > 0)
                {
                    peak.Conc = peak.ConcStandard;
                    continue;
                }

                if (peak.Extras.IsExtraExist(WithoutCalibration))
                {
                    // Called only for its side effect. With a NaN concentration it returns null,
                    // but it still adds OutOfTable1 when no table row, group row or C6+ redirect
                    // matches the name.
                    GetPeakUncertaintyData(data, peak, double.NaN, false);
                    if (!peak.Extras.IsExtraExist(OutOfTable1))
                    {
                        peak.Conc.Value = 0.0;
                        peak.Conc.Delta = 0.0;
                        peak.Extras.AddOrSet(ControlledWithoutCalibration, true);
                    }
                }
                else
                {
                    // The volume here comes from the package's AllChromatograms, not from the list
                    // passed to GetCalibratedPeaksMethodAorB. A peak whose chromatogram is not
                    // found keeps its previous concentration.
                    var chrom = data.Package.AllChromatograms.FirstOrDefault(c => c.Id == peak.ChromId);
                    if (chrom == null)
                    {
                        continue;
                    }

                    var sampleVolume = chrom.Sample.Volume.Value;
                    var isFound =
                        provider31371.AnalysedPeakIndividualParameters.AnalysedToCalibration.TryGetValue(
                            peak.Name, out var calibrationName);
                    // The calibration name comes from AnalysedToCalibration first, then the peak's
                    // Standard, then its own name. The factor is then read from the first
                    // calibrated peak that is a synonym of that name and has a positive, real
                    // standard.
                    calibrationName = isFound ? calibrationName : string.IsNullOrEmpty(peak.Standard) ? peak.Name : peak.Standard;
                    var statsPeak = provider31371.AllCalibratedPeaks.FirstOrDefault(p =>
                        CombineBase.IsRefSynonim(data, Id, p.Name, calibrationName) && p.ConcStandard.Value > 0 && !p.Extras.IsExtraExist("CommonFakeConcStandard"));
                    if (statsPeak == null)
                    {
                        if (isControlPeaks)
                        {
                            // For control peaks, the fallback uses the first calibrated peak whose
                            // name equals the control peak's Group and whose standard is positive.
                            statsPeak = provider31371.AllCalibratedPeaks.FirstOrDefault(p => p.Name == peak.Group && p.ConcStandard.Value > 0);
                        }
                        if (statsPeak == null)
                        {
                            continue;
                        }
                    }
                    // A missing average factor leaves the concentration as it was.
                    var factor = statsPeak.Extras.GetExtraValue(
                        Id + CalibrationFactor + 2.ToString(), double.NaN);
                    if (!double.IsNaN(factor))
                    {
                        peak.Conc.Value = peak.Area * factor / sampleVolume;
                    }
                }
            }
        }

        /// <summary>
        /// true - O2, N2, CO2; false - другие
        /// </summary>
        public static bool IsO2N2CO2(CombineData data, string name,
            out bool isO2,
            out bool isN2,
            out bool isCO2)
        {
            // The flags are exclusive, with oxygen first. Oxygen + argon counts as oxygen, and a
            // name reported as oxygen is never also reported as nitrogen or carbon dioxide.
            isO2 = CombineBase.IsRefSynonim(data, Id, name, "кислород")
                     || CombineBase.IsRefSynonim(data, Id, name, "кислород + аргон");
            isN2 = !isO2 && CombineBase.IsRefSynonim(data, Id, name, "азот");
            isCO2 = !isO2 && !isN2 && CombineBase.IsRefSynonim(data, Id, name, "диоксид углерода");

            return isO2 || isN2 || isCO2;
        }

        /// <summary>
        /// Adds one linearity result per component name of the linearity chromatograms, skipping
        /// names with no positive-area peak. GetCalibratedPeaksMethodV looks these results up by
        /// name, so this has to run before it.
        /// </summary>
        public static void CheckLinearity(CombineData data, Gost31371DataProvider provider31371)
        {
            foreach (var peaks in provider31371.AllCheckLinearityPeaks.GroupBy(p => p.Name))
            {
                var r2Acceptability = GetR2AcceptabilityData(data, peaks);
                if (r2Acceptability != null)
                {
                    provider31371.R2AcceptabilityData.Add(r2Acceptability);
                }
            }
        }

        /// <summary>
        /// Fits a first-degree curve to points built from ConcStandard·Volume and Area, then checks
        /// it. The Polynomial.Determination value, rounded to three decimals, must reach 0.999. At
        /// each standard level, the relative spread of volume-normalised areas and the deviation of
        /// the recovered concentration must stay within their norms. Any failing level turns
        /// TotalAcceptability to unacceptable.
        /// </summary>
        private static Gost31371R2AcceptabilityData GetR2AcceptabilityData(CombineData data, IEnumerable<PeakWrapper> peaksByName)
        {
            var peaks = peaksByName.Where(p => p.Area > 0);
            // No peak with positive area means no result for this name; CheckLinearity drops the
            // null.
            if (peaks.Count() < 1) return null;
            var peakFirst = peaks.FirstOrDefault();
            if (peakFirst == null) return null;
            var calibrationPoints = peaks.Select(p => new CalPoint(p.ConcStandard.Value * p.Volume, p.Area, p.ConcStandard)).ToList();
            // Levels are the distinct concentrations carried by the points, in ascending order.
            // Each key is compared below with the peaks' ConcStandard.
            var levelGroups = calibrationPoints.OrderBy(p => p.Concentration.Value).GroupBy(p => p.Concentration.Value);
            var levelsCount = levelGroups.Count();
            var isOneLevel = levelsCount == 1;
            var isMethane = CombineBase.IsRefSynonim(data, Id, "метан", peakFirst.Name);
            
            // With one level and a component other than methane, as many (0, 0) points as real
            // points are added, which gives the fit a second abscissa at zero.
            if (isOneLevel && !isMethane)
            {
                calibrationPoints.AddRange(Enumerable.Repeat(new CalPoint(0, 0, new DeltaValue()), calibrationPoints.Count));
            }
            // Degree 1, unweighted. The fourth argument is true for every component except
            // methane, and IsFunctionWithB records the methane case. coeffs[0] is used as the
            // intercept B and coeffs[1] as the slope b; a missing slope becomes NaN.
            var coeffs = Polynomial.CalcCoeffs(calibrationPoints, PeakWeight.None, 1, !isMethane,
                SignificanceCheck.None);
            var coeff_B = coeffs.Length > 0 ? coeffs[0] : 0.0;
            var coeff_b = coeffs.Length > 1 ? coeffs[1] : double.NaN;

            double r = Polynomial.Determination(calibrationPoints, coeffs);
            // Rounding happens before the comparison, so 0.99949 rounds to 0.999 and passes while
            // 0.99849 rounds to 0.998 and fails. R stores the unrounded value.
            var r2 = Math.Round(r, 3);
            var isR2Acceptability = r2 >= 0.999;
            var result = new Gost31371R2AcceptabilityData
            {
                Name = peakFirst.Name,
                IsFunctionWithB = isMethane,
                IsLevelsLess5 = levelsCount < 5,
                IsLevelsNotEnoughForSeparate = false,
                R = r,
                R2Acceptability = isR2Acceptability,
                TotalAcceptability = CombineHelper.GetAcceptability(isR2Acceptability),
                ValuesAndNormativ = new List<Gost31371R2AcceptabilityValuesAndNormativ>()
            };
            
            foreach (var level in levelGroups)
            {
                var valuesAndNormativ = new Gost31371R2AcceptabilityValuesAndNormativ();
                var levelPeaks = peaks.Where(p => p.ConcStandard.Value.IsEqual(level.Key));
                // Fewer than five peaks at a level only sets isLess5; the level is still
                // evaluated.
                if (levelPeaks.Count() < 5)
                {
                    valuesAndNormativ.isLess5 = true;
                }
                var levelPeakFirst = levelPeaks.FirstOrDefault();
                if (levelPeakFirst == null)
                {
                    continue;
                }
                var volume1 = levelPeakFirst.Volume;
                // The level's row takes the first peak's standard and its Delta. The measured
                // concentration then inverts the fit per peak, (Area − B)/(Volume·b), and averages
                // the results: B = 0, b = 2000, area 2000 and volume 1 give 1.0.
                valuesAndNormativ.ConcStandard = level.Key;
                valuesAndNormativ.UncertStandard = levelPeakFirst.ConcStandard.Delta;
                //в соответствии с п.21.4.3 [3], где [3]=ГОСТ Р ИСО 21748-2012
                //если ответ од в формуле из п.9 [4] =ГОСТ 31371.7-2020 получился нулевым/отрицательным, или знаменатель равен нулю
                //то вычисление Мэ в параграфе 21 по формуле из пункта 9 - невыполнима (невычислима), 
                //которое надо заменить-пересчитать по формуле из методики A  [4], параграф 9
                valuesAndNormativ.ConcMeasured = coeff_b.IsZero()
                    ? double.NaN
                    : levelPeaks.Average(p =>
                        (p.Area - coeff_B) / (p.Volume * coeff_b));

                // Areas are rescaled to the first peak's volume with the intercept held fixed:
                // A·V1/V + B·(1 − V1/V). With V1 = 1, V = 2, A = 4000 and B = 10 that is 2000 + 5
                // = 2005.
                var valuesMeasured = levelPeaks.Select(p => p.Area * volume1 / p.Volume + coeff_B * (1 - volume1 / p.Volume));
                var averageAreaLevel = valuesMeasured.Average();
                var sum = valuesMeasured.Sum(p => Math.Pow(p - averageAreaLevel, 2));
                // Relative standard deviation in percent, with an n − 1 divisor. A level with one
                // peak divides 0 by 0, gets a NaN value, and fails the spread check unless its
                // norm is NaN as well.
                var oskoValue = 100 * Math.Sqrt(sum / (levelPeaks.Count() - 1)) / averageAreaLevel;
                valuesAndNormativ.OskoValue = oskoValue;

                var uncert = CalcPeakUncertainty(data, levelPeakFirst, level.Key, true);
                // The spread norm is 25·U/c, with U taken from the table at the level's standard
                // and tolerance on. Ethane at 1.0 under scheme A gives 25·0.04026 = 1.0065. Names
                // outside the table get NaN, which marks the level unnormed and lets it pass.
                var oskoNormativ = levelPeakFirst.Extras.IsExtraExist(OutOfTable1) ? double.NaN : 25 * uncert / level.Key;
                valuesAndNormativ.OskoNormativ = oskoNormativ;

                valuesAndNormativ.isUnnormed = double.IsNaN(oskoNormativ);
                valuesAndNormativ.OskoAcceptability = valuesAndNormativ.isUnnormed || oskoValue <= oskoNormativ;

                // Accuracy is the percent deviation of the recovered concentration, checked
                // against 2σ from CalcSigma. At c = 0.5, σ = 6 − 1.5 = 4.5 and the norm is 9.
                // Where CalcSigma returns 0, the norm is NaN and the check passes.
                valuesAndNormativ.AccuracyValue = Math.Abs(valuesAndNormativ.ConcStandard - valuesAndNormativ.ConcMeasured) / valuesAndNormativ.ConcStandard * 100;
                var sigma2 = CalcSigma(valuesAndNormativ.ConcStandard);
                var isSigmaZero = sigma2.IsZero();
                valuesAndNormativ.AccuracyNormativ = isSigmaZero ? double.NaN : 2 * sigma2;
                valuesAndNormativ.AccuracyAcceptability = isSigmaZero || valuesAndNormativ.AccuracyValue <= valuesAndNormativ.AccuracyNormativ;
                if (!valuesAndNormativ.AccuracyAcceptability || !valuesAndNormativ.OskoAcceptability)
                {
                    result.TotalAcceptability = Resources.CommonUnacceptable;
                }

                result.ValuesAndNormativ.Add(valuesAndNormativ);
            }

            return result;
        }

        /// <summary>
        /// Copies one equation's fit results but replaces its range with the given row's Min, Max
        /// and formatted label.
        /// </summary>
        private static Gost31371CalibrationMethodV GetCloneCalibrationEquationMethodVByRange(
            Gost31371CalibrationMethodV source, Gost31371_1_2020_1UncertaintyData uData)
        {
            return new Gost31371CalibrationMethodV
            {
                Name = source.Name,
                ConcStandard = source.ConcStandard,
                Factorb = source.Factorb,
                FactorB = source.FactorB,
                IsAcceptability = source.IsAcceptability,
                Min = uData.Min,
                Max = uData.Max,
                Range = string.Format(uData.RangeViewTemplate, uData.MinView, uData.MaxView),
                IsO2N2Co2 = source.IsO2N2Co2,
                NotEnoughData = source.NotEnoughData
            };
        }

        /// <summary>
        /// Fits one equation through the peaks sharing peakMinConc's name; peakMinConc also
        /// receives the fit's extras. The equation is then labelled by range: with no row it keeps
        /// NaN limits and an empty label, with one row it takes that row, and with several rows it
        /// is cloned once per row so CalcConcentrationMethodV can choose by range. If no peak has
        /// positive area, the list is empty.
        /// </summary>
        private static List<Gost31371CalibrationMethodV> GetCalibrationEquationsMethodV(IEnumerable<PeakWrapper> peaks,
            PeakWrapper peakMinConc, bool isO2N2CO2, bool isNeedB, Gost31371_1_2020_1UncertaintyData[] uData)
        {
            var calibrationMethodV =
                CalcCalibrationFactorMethodV(peakMinConc, peaks, isNeedB);
            if (calibrationMethodV == null)
            {
                return new List<Gost31371CalibrationMethodV>();
            }

            calibrationMethodV.IsO2N2Co2 = isO2N2CO2;

            if (uData.Count() < 1)
            {
                return new List<Gost31371CalibrationMethodV> { calibrationMethodV };
            }

            //не содержит диапазонов
            if (uData.Count() == 1)
            {
                calibrationMethodV.Min = uData[0].Min;
                calibrationMethodV.Max = uData[0].Max;
                calibrationMethodV.Range = string.Format(uData[0].RangeViewTemplate, uData[0].MinView, uData[0].MaxView);
                return new List<Gost31371CalibrationMethodV> { calibrationMethodV };
            }
            var calibrationMethodVMany = new List<Gost31371CalibrationMethodV>();
            //2 диапазона
            foreach (var uDatum in uData)
            {
                calibrationMethodVMany.Add(
                    GetCloneCalibrationEquationMethodVByRange(calibrationMethodV, uDatum));
            }

            return calibrationMethodVMany;
        }

        /// <summary>
        /// Builds scheme V equations per component name from calibrated peaks that are not rejected
        /// and have a positive, real standard; names outside the table are flagged OutOfTable1 and
        /// skipped. When linearity is confirmed, O2, N2 and CO2 get one equation through the origin
        /// over all levels. Otherwise they get separate low (≤ 0.02875) and high (≥ 0.02125)
        /// equations, plus NotEnoughData placeholders for a missing side that has a table row. All
        /// other names get one equation over all levels, with an intercept only for methane.
        /// </summary>
        public static List<Gost31371CalibrationMethodV> GetCalibratedPeaksMethodV(CombineData data, CombineSettings settings,
            string calcName, Gost31371DataProvider provider31371, bool existLinearityChromatograms, bool isExistExternalLinearity)
        {
            var result = new List<Gost31371CalibrationMethodV>();
            var peaks = provider31371.AllCalibratedPeaks.Where(p => p.Extras.GetExtraValue(Id + Method, Gost31371Method.A) == Gost31371Method.V);
            if (peaks.Count() < 1) return result;
            bool useO2Linearity = CombineBase.GetValue(settings.Calculations, calcName, Gost31371O2Linearity, false);
            bool useN2Linearity = CombineBase.GetValue(settings.Calculations, calcName, Gost31371N2Linearity, false);
            bool useCO2Linearity = CombineBase.GetValue(settings.Calculations, calcName, Gost31371CO2Linearity, false);
            bool useOtherLinearity = CombineBase.GetValue(settings.Calculations, calcName, Gost31371OtherLinearity, false);

            foreach (var group in peaks.GroupBy(p => p.Name))
            {
                if (provider31371.IsMethaneByDifference
                    && CombineBase.IsRefSynonim(data, Id, group.Key, provider31371.MainPeakName))
                {
                    continue;
                }

                // Lazy query, re-evaluated by every use below, that keeps only peaks usable for
                // the curve.
                var existAllPeaksForGraduationCurveWithZeroConc = group.Where(p => !p.IsReject && p.ConcStandard.Value > 0 && !p.Extras.IsExtraExist("CommonFakeConcStandard"));
                var byLevels = existAllPeaksForGraduationCurveWithZeroConc.GroupBy(p => p.ConcStandard.Value);
                if (existAllPeaksForGraduationCurveWithZeroConc.Any())
                {
                    foreach (var groupConc in byLevels)
                    {
                        var fittingPeaks = existAllPeaksForGraduationCurveWithZeroConc.Where(p =>
                            p.ConcStandard.Value.IsEqual(groupConc.Key) && p.Area > 0);
                        // A level counts as short only when it has one to four peaks with positive
                        // area. The first short level flags every usable peak of the name with
                        // MsgLevelsLess5 and ends the scan.
                        if (fittingPeaks.Any() && fittingPeaks.Count() < 5)
                        {
                            foreach (var chr in existAllPeaksForGraduationCurveWithZeroConc)
                            {
                                chr.AddExtra(MsgLevelsLess5, group.Key);
                            }

                            break;
                        }
                    }
                }
                
                var peak = existAllPeaksForGraduationCurveWithZeroConc.FirstOrDefault();
                if (peak == null)
                {
                    continue;
                }
                // Run with a NaN concentration only to set OutOfTable1 when the name has no table
                // row.
                GetPeakUncertaintyData(data, peak, double.NaN, false);
                if (peak.Extras.IsExtraExist(OutOfTable1))
                {
                    foreach (var chr in existAllPeaksForGraduationCurveWithZeroConc)
                    {
                        chr.AddExtra(OutOfTable1, true);
                    }

                    continue;
                }

                // The first peak at the lowest standard selects the table rows and receives the
                // fit's extras: factors, Range, RangeNorm and Acceptability.
                var minConc = existAllPeaksForGraduationCurveWithZeroConc.Min(p => p.ConcStandard.Value);
                var peakMinConc =
                    existAllPeaksForGraduationCurveWithZeroConc.FirstOrDefault(p => (p.ConcStandard.Value - minConc).IsZero());
                var isO2N2CO2 = IsO2N2CO2(data, group.Key,
                    out var isO2, out var isN2, out var isCO2);
                // Rows keep table order, so for split components uData[0] is the low row and
                // uData[1] the high one. Other names fall back to a formula-group row (hexanes,
                // heptanes, octanes).
                var uData = UncertaintyMethodV.Where(u =>
                    CombineBase.IsRefSynonim(data, Id, u.Name, peakMinConc.Name))
                    .ToArray();
                if (uData.Count() < 1 && !isO2N2CO2)
                {
                    var groupName = GetGroupSynonym(peakMinConc);
                    if (!string.IsNullOrEmpty(groupName))
                    {
                        uData = UncertaintyMethodV.Where(u =>
                            u.Name == groupName)
                            .ToArray();
                    }
                }
                var isExistOneLinearity = false;
                var isExistOneLinearityRef = false;
                // With linearity chromatograms, confirmation comes from CheckLinearity's result
                // for this name. For O2, N2 and CO2 the levels must also span the split: at least
                // three levels, one below 0.0425 / 2 = 0.02125 and one above 0.02875. Levels 0.01,
                // 0.05 and 1.0 qualify; 0.03, 0.05 and 1.0 do not.
                if (existLinearityChromatograms)
                {
                    var r2Acceptability = provider31371.R2AcceptabilityData.FirstOrDefault(d => d.Name == group.Key);
                    if (r2Acceptability != null)
                    {
                        var levelGroup =
                            r2Acceptability.ValuesAndNormativ.Select(v =>
                                v.ConcStandard);
                        isExistOneLinearityRef = isO2N2CO2
                            ? levelGroup.Count() >= 3 && levelGroup.Any(c => c < 0.0425 / 2) &&
                              levelGroup.Any(c => c > 0.02875)
                            : true;

                        isExistOneLinearity =
                            r2Acceptability.TotalAcceptability == Resources.CommonAcceptable;
                    }
                }
                else if (isExistExternalLinearity)
                {
                    // Without linearity chromatograms, the declared external linearity comes from
                    // the setting for the component's class, and it also stands in for the
                    // level-span check.
                    if (isO2) isExistOneLinearity = useO2Linearity;
                    else if (isN2) isExistOneLinearity = useN2Linearity;
                    else if (isCO2) isExistOneLinearity = useCO2Linearity;
                    else isExistOneLinearity = useOtherLinearity;
                    isExistOneLinearityRef = isExistOneLinearity;
                }
                if (isO2N2CO2)
                {
                    // Confirmed linearity gives one equation through the origin over all levels,
                    // split into the rows' ranges.
                    if (isExistOneLinearityRef && isExistOneLinearity)
                    {
                        result.AddRange(GetCalibrationEquationsMethodV(existAllPeaksForGraduationCurveWithZeroConc, peakMinConc, true, false, uData));
                    }
                    else
                    {
                        // The low side takes levels up to 0.02875, while the high side below
                        // starts at 0.02125, so levels between those two limits feed both
                        // equations.
                        var smallPeaks = existAllPeaksForGraduationCurveWithZeroConc.Where(p=> p.ConcStandard.Value > 0 && p.ConcStandard.Value <= 0.02875);
                        if (smallPeaks.Count() > 0)
                        {
                            // True when at least two distinct low levels exist, which lets the low
                            // equation have an intercept. With fewer, the usable peaks are flagged
                            // MsgCalibrationLevels and the low equation goes through the origin.
                            // Only the low row is passed, so the equation carries the low range
                            // label.
                            var isR2NotAccepted = byLevels.Where(c => c.Key <= 0.02875).Count() >= 2;
                            if (!isR2NotAccepted)
                            {
                                foreach (var chr in existAllPeaksForGraduationCurveWithZeroConc)
                                {
                                    chr.AddExtra(MsgCalibrationLevels, group.Key);
                                }
                            }
                            result.AddRange(GetCalibrationEquationsMethodV(smallPeaks, peakMinConc, true, isR2NotAccepted,
                                uData.Count() > 0 ? new[] { uData[0] } : uData));
                        }
                        else if (uData.Count() > 0)
                        {
                            // Placeholder that keeps the low range in the result; NotEnoughData
                            // stops CalcConcentrationMethodV from using it.
                            result.Add(new Gost31371CalibrationMethodV
                            {
                                Name = group.Key,
                                Factorb = double.NaN,
                                FactorB = double.NaN,
                                IsAcceptability = false,
                                ConcStandard = double.NaN,
                                Min = uData[0].Min,
                                Max = uData[0].Max,
                                Range = string.Format(uData[0].RangeViewTemplate, uData[0].MinView, uData[0].MaxView),
                                IsO2N2Co2 = true,
                                NotEnoughData = true
                            });
                        }

                        // Ordered ascending, so the first big peak, the lowest level on the high
                        // side, receives the fit's extras.
                        var bigPeaks = existAllPeaksForGraduationCurveWithZeroConc.Where(p => p.ConcStandard.Value >= 0.0425 / 2)
                            .OrderBy(p => p.ConcStandard.Value);
                        if (bigPeaks.Count() > 0)
                        {
                            // Fewer than two distinct high levels flags MsgCalibrationLevels; the
                            // high equation is fitted through the origin either way.
                            var isR2NotAccepted = byLevels.Where(c => c.Key >= 0.0425 / 2).Count() >= 2;
                            if (!isR2NotAccepted)
                            {
                                foreach (var chr in existAllPeaksForGraduationCurveWithZeroConc)
                                {
                                    chr.AddExtra(MsgCalibrationLevels, group.Key);
                                }
                            }
                            var peakMinConCBigger = bigPeaks.FirstOrDefault();
                            // Only a second table row labels the high equation; with one row the
                            // equation keeps NaN limits.
                            var uDataBig = uData.Count() > 1
                                ? new[] { uData[1] }
                                : new Gost31371_1_2020_1UncertaintyData[0];
                            result.AddRange(GetCalibrationEquationsMethodV(bigPeaks, peakMinConCBigger, true, false,
                                uDataBig));
                        }
                        else if (uData.Count() > 1)
                        {
                            result.Add(new Gost31371CalibrationMethodV
                            {
                                Name = group.Key,
                                Factorb = double.NaN,
                                FactorB = double.NaN,
                                IsAcceptability = false,
                                ConcStandard = double.NaN,
                                Min = uData[1].Min,
                                Max = uData[1].Max,
                                Range = string.Format(uData[1].RangeViewTemplate, uData[1].MinView, uData[1].MaxView),
                                IsO2N2Co2 = true,
                                NotEnoughData = true
                            });
                        }
                    }
                }
                else
                {
                    // Methane gets an intercept; every other name is fitted through the origin.
                    result.AddRange(GetCalibrationEquationsMethodV(existAllPeaksForGraduationCurveWithZeroConc,
                        peakMinConc, false, CombineBase.IsRefSynonim(data, Id, peakMinConc.Name, "метан"), uData));
                }
            }
            return result;
        }
        
        /// <summary>
        /// Least-squares slope of Area against c·V over the peaks that share the reference peak's
        /// name, are not rejected and have a positive standard. The means are taken over all
        /// positive-area peaks passed in. Without intercept, b = ΣA·cV / Σ(cV)² and B = 0. With
        /// intercept, the sums use cV minus (mean volume × mean standard), and B = mean area − b ×
        /// that product. Points (cV 1, A 1000) and (cV 2, A 2100) give b = 5200 / 5 = 1040.
        /// </summary>
        private static Gost31371CalibrationMethodV CalcCalibrationFactorMethodV(PeakWrapper peak, IEnumerable<PeakWrapper> peaks, bool isNeedB)
        {
            var peaksWithNotNull = peaks.Where(p => p.Area > 0);
            if (peaksWithNotNull.Count() < 1) return null;
            var yForAll = peaksWithNotNull.Average(p => p.Volume) * peaksWithNotNull.Average(p => p.ConcStandard.Value);
            var xForAll = peaksWithNotNull.Average(p => p.Area);
            double sum21 = 0;
            double sum22 = 0;
            foreach (var calibrationPeak in peaksWithNotNull)
            {
                if (calibrationPeak.Name != peak.Name || calibrationPeak.IsReject || calibrationPeak.ConcStandard.Value <= 0) continue;
                var sampleVolume = calibrationPeak.Volume;
                if (isNeedB)
                {
                    sum21 += calibrationPeak.Area * (calibrationPeak.ConcStandard.Value * sampleVolume - yForAll);
                    sum22 += Math.Pow(calibrationPeak.ConcStandard.Value * sampleVolume - yForAll, 2);
                }
                else
                {
                    sum21 += calibrationPeak.Area * calibrationPeak.ConcStandard.Value * sampleVolume;
                    sum22 += Math.Pow(calibrationPeak.ConcStandard.Value * sampleVolume, 2);
                }
            }

            // A zero denominator leaves the slope NaN.
            var factorb = sum22.IsZero() ? double.NaN : sum21 / sum22;
            var factorB = isNeedB ? xForAll - (factorb * yForAll) : 0.0;

            // Each point is back-calculated and its deviation compared with 2σ; any excess clears
            // acceptability. Range and RangeNorm keep the values of the last peak checked (for
            // RangeNorm, the last with non-zero σ). For cV = 1, A = 1000 and b = 1040, the
            // recovered 0.9615 deviates 3.85 %, against 2σ = 6 at c = 1.
            double range = double.NaN;
            double rangeNorm = double.NaN;
            bool acceptability = true;
            foreach (var calibrationPeak in peaksWithNotNull)
            {
                var volume = calibrationPeak.Volume;
                var newConc = (calibrationPeak.Area - factorB) / (factorb * volume);
                range = 100 * Math.Abs(calibrationPeak.ConcStandard.Value - newConc) / calibrationPeak.ConcStandard.Value;
                var sigma = CalcSigma(calibrationPeak.ConcStandard.Value);
                if (sigma.IsZero()) continue;
                rangeNorm = 2 * sigma;
                if (range > rangeNorm)
                {
                    acceptability = false;
                }
            }

            // These literal keys equal Id + CalibrationFactor and the other private suffixes, so
            // they overwrite any same-named values already on this peak.
            peak.Extras.AddOrSet(new Extra
            {
                Key = Id + "CalibrationFactor",
                Value = factorb
            });
            peak.Extras.AddOrSet(new Extra
            {
                Key = Id + "CalibrationFactorB",
                Value = factorB
            });
            peak.Extras.AddOrSet(new Extra
            {
                Key = Id + "Range",
                Value = range
            });
            peak.Extras.AddOrSet(new Extra
            {
                Key = Id + "RangeNorm",
                Value = rangeNorm
            });
            peak.Extras.AddOrSet(new Extra
            {
                Key = Id + "Acceptability",
                Value = acceptability
            });

            // Limits stay NaN and the label stays empty until GetCalibrationEquationsMethodV
            // assigns a table row.
            return new Gost31371CalibrationMethodV
            {
                Name = peak.Name,
                Factorb = factorb,
                FactorB = factorB,
                IsAcceptability = acceptability,
                ConcStandard = peak.ConcStandard,
                Min = double.NaN,
                Max = double.NaN,
                Range = "",
                NotEnoughData = false
            };
        }
        
        /// <summary>
        /// Computes scheme V concentrations per name as c = (Area − B) / (b·V). It uses the
        /// non-placeholder equations whose name matches the calibration name, taken from
        /// analysedToCalibration, then Standard, then the name itself. Control peaks fall back to
        /// equations named after their Group. Peaks with no area take their positive standard, or
        /// 0. When there are two range equations, a peak with a standard uses the equation whose
        /// range holds it; otherwise both are evaluated and the results decide.
        /// </summary>
        public static void CalcConcentrationMethodV(CombineData data, bool isMethaneByDifference, string mainPeakName, List<PeakWrapper> allPeaks,
            List<Gost31371CalibrationMethodV> calibrationsMethodV, bool isControl = false, Dictionary<string, string> analysedToCalibration = null)
		{
            var peaks = allPeaks.Where(p => p.Extras.GetExtraValue(Id + Method, Gost31371Method.A) == Gost31371Method.V);
            if (peaks.Count() < 1) return;
            foreach (var group in peaks.GroupBy(p => p.Name))
            {
                //пропускаем для метана определенного по разности
                if (isMethaneByDifference
                    && CombineBase.IsRefSynonim(data, Id, group.Key, mainPeakName))
                {
                    continue;
                }
                if (group.Count() >= 1)
                {
                    var peakFirst = group.FirstOrDefault();
                    if (peakFirst == null)
                    {
                        continue;
                    }
                    var calibrationName = group.Key;

                    // TryGetValue writes its out value even on a miss, so the next line restores
                    // the fallback name when nothing was found or the dictionary is null.
                    var isFound = analysedToCalibration?.TryGetValue(peakFirst.Name, out calibrationName) ?? false;
                    calibrationName = isFound ? calibrationName : string.IsNullOrEmpty(peakFirst.Standard) ? peakFirst.Name : peakFirst.Standard;
                    var methodV = calibrationsMethodV.Where(p =>
                        CombineBase.IsRefSynonim(data, Id, p.Name, calibrationName) && !p.NotEnoughData).ToArray();
                    if (isControl && methodV.Length < 1)
                    {
                        methodV = calibrationsMethodV.Where(p => p.Name == peakFirst.Group && !p.NotEnoughData).ToArray();
                    }
                    foreach (var peak in group)
                    {
                        // A fake standard counts as none, so it neither picks a range nor replaces
                        // a zero-area result.
                        var concStandard = peak.Extras.IsExtraExist("CommonFakeConcStandard")
                            ? 0.0
                            : peak.ConcStandard.Value;
                        
                        if (peak.Area <= 0)
                        {
                            peak.Conc = concStandard > 0
                                ? peak.ConcStandard
                                : new DeltaValue { Value = 0.0, Delta = 0.0 };
                        }
                        else if (methodV.Length >= 1)
                        {
                            var volume = peak.Volume;
                            
                            var methodVOne = methodV[0];
                            if (methodV.Length > 1)
                            {
                                // With a known standard, the equation whose [Min, Max] holds it is
                                // chosen. If none does, methodVOne is null and the concentration
                                // is left unchanged.
                                if (concStandard > 0)
                                {
                                    methodVOne = methodV.FirstOrDefault(
                                        c =>
                                            c.Min <= concStandard && concStandard <= c.Max);
                                }
                                else
                                {
                                    // Without a standard, the first two equations are both
                                    // evaluated. The second is chosen when only its result lies in
                                    // its own range (whose lower bound is exclusive), or when both
                                    // or neither fit and its result is smaller. For CO2, 0.030
                                    // from the low equation and 0.0305 from the high one select
                                    // the high equation.
                                    var concMinRange = (peak.Area - methodV[0].FactorB) /
                                                (methodV[0].Factorb * volume);
                                    var inMinRange = methodV[0].Min <= concMinRange && concMinRange <= methodV[0].Max;
                                    var concMaxRange = (peak.Area - methodV[1].FactorB) /
                                                (methodV[1].Factorb * volume);
                                    var inMaxRange = methodV[1].Min < concMaxRange && concMaxRange <= methodV[1].Max;
                                    if (!inMinRange && inMaxRange)
                                    {
                                        methodVOne = methodV[1];
                                    }

                                    if (inMinRange == inMaxRange && concMaxRange < concMinRange)
                                    {
                                        methodVOne = methodV[1];
                                    }
                                }
                            }

                            if (methodVOne != null)
                            {
                                // For example b = 1040, B = 0, area 2080 and volume 1 give 2.0.
                                peak.Conc.Value = (peak.Area - methodVOne.FactorB) / (methodVOne.Factorb * volume);
                            }
                        }
                    }
                }
            }
           
        }
        
        /// <summary>
        /// Per chromatogram, sets the main peak to 100 minus the sum of the other peaks' positive
        /// concentrations; negative values count as 0. Others at 3.2, 1.1, 0.5 and −0.01 give 100 −
        /// 4.8 = 95.2. If several peaks match the main name, only the last is set and none of them
        /// enters the sum. A chromatogram without a main peak is left unchanged.
        /// </summary>
        public static void CalcMethaneByDifferenceIndividualConc(CombineData data, List<PeakWrapper> allPeaks,
            bool isMethaneByDifference, string mainPeakName)
		{
            if (!isMethaneByDifference) return;
            foreach (var chr in allPeaks.GroupBy(p => p.ChromId))
            {
                var concWithoutMain = 0.0;
                PeakWrapper main = null;
                foreach (var peak in chr)
                {
                    if (CombineBase.IsRefSynonim(data, Id, mainPeakName, peak.Name))
                    {
                        main = peak;
                    }
                    else
                    {
                        concWithoutMain += peak.Conc.Value > 0
                            ? peak.Conc.Value
                            : 0;
                    }
                }

                if (main != null)
                {
                    main.Conc.Value = 100 - concWithoutMain;
                }
            }
		}

        /// <summary>
        /// Per chromatogram, leaves Isothermal peaks as they are and rescales all others so the
        /// total reaches 100. With 0.3 isothermal and 98.0 from the rest, each other peak is
        /// multiplied by 99.7 / 98.0 ≈ 1.0173.
        /// </summary>
        public static void CalcMethaneByAnalysisIndividualConc(List<PeakWrapper> allPeaks)
		{
            foreach (var chr in allPeaks.GroupBy(p => p.ChromId))
            {
                double concWithoutMethane = 0.0;
                double isoThermalConc = 0.0;
                foreach (var peak in chr)
                {
                    if (peak.Identification == PeakIdentification.Isothermal)
                    {
                        isoThermalConc += peak.Conc.Value;
                    }
                    else
                    {
                        concWithoutMethane += peak.Conc.Value;
                    }
                }

                var factor = (100 - isoThermalConc) / concWithoutMethane;
                foreach (var peak in chr)
                {
                    if (peak.Identification != PeakIdentification.Isothermal)
                    {
                        peak.Conc.Value = factor * peak.Conc.Value;
                    }
                }
            }
		}

        /// <summary>
        /// Averages each name's concentration and uncertainty over the number of distinct
        /// chromatograms among all peaks, so a chromatogram lacking the name counts as zero. Ethane
        /// at 1.0 and 1.2 in two of three chromatograms gives 2.2 / 3 ≈ 0.733. Every peak of the
        /// name receives a new DeltaValue holding these averages.
        /// </summary>
        public static void CalcConc2(IEnumerable<PeakWrapper> allPeaks)
		{
            if (allPeaks.Count() < 1) return;
            var count = allPeaks.Select(p => p.ChromId).Distinct().Count();
            if (count == 0) return;
            foreach (var group in allPeaks.GroupBy(p => p.Name))
            {
                var conc2 = group.Sum(p => p.Conc.Value) / count;
                var delta2 = group.Sum(p => p.Conc.Delta) / count;
                foreach (var p in group)
                {
                    p.Conc2 = new DeltaValue { Value = conc2, Delta = delta2 };
                }
            }
		}

        /// <summary>
        /// Расчет неопределенности
        /// </summary>
        public static void CalcUncertainty(CombineData data, Gost31371DataProvider provider31371, bool isControlPeaks, double count)
        {
            // Sets Conc2.Delta for analysis or control peaks, reading Conc2.Value as filled by
            // CalcConc2. Peaks forced to zero get 0, and the main peak by difference is only
            // flagged MainComponent. Isothermal peaks have Conc2 replaced by the weighted mean.
            // All others go through the table-then-fallback cascade, and names outside the table
            // end with NaN.
            var peaks = isControlPeaks ? provider31371.AllControlPeaks : provider31371.AllPeaks;
            if (peaks.Count < 1) return;

            var isSumByGroups = DataPreparation.IsSumByGroups;
            // Fewer than five analysis-plus-control chromatograms in the whole package adds
            // MsgAnalysesLess5 to peaks that needed the spread-based estimate or lie outside the
            // table.
            var isLess5 = data.Package.AllChromatograms.Where(c =>
                c.Purpose == ChromatogramPurpose.Analysis || c.Purpose == ChromatogramPurpose.Control).ToArray().Length < 5;

            var mainPeakName = provider31371.MainPeakName;

            foreach (var peak in peaks)
            {
                if (peak.Extras.IsExtraExist(ControlledWithoutCalibration))
                {
                    peak.Conc2.Delta = 0;
                    continue;
                }
                if (provider31371.IsMethaneByDifference 
                    && CombineBase.IsRefSynonim(data, Id, mainPeakName, peak.Name))
                {
                    peak.Extras.AddOrSet(MainComponent, true);
                    continue;
                }

                if (peak.Identification == PeakIdentification.Isothermal)
                {
                    GetPeakUncertaintyData(data, peak, double.NaN, false);
                    // For isothermal peaks, the preceding lookup only flags OutOfTable1; value and
                    // uncertainty then come from the inverse-variance combination of the
                    // individual results.
                    peak.Conc2 = CalcConcAndUncertByWeightMethod(provider31371, peak, isControlPeaks);
                    continue;
                }
                var uncertaintyDetectedPeakInTable1 = CalcUncertaintyDetectedPeakInTable1(data, provider31371, peaks,
                    peak, peak.Conc2.Value, isSumByGroups, count);
                // MsgConcOutOfRange is present only when the last fallback,
                // CalcPeakUncertaintyByAppA, was used.
                if (peak.Extras.GetExtraValue(MsgConcOutOfRange, false) && isLess5)
                {
                    peak.AddExtra(MsgAnalysesLess5, peak.Name);
                }
                if (peak.Extras.IsExtraExist(OutOfTable1))
                {
                    if (isLess5)
                    {
                        peak.AddExtra(MsgAnalysesLess5, peak.Name);
                    }
                    uncertaintyDetectedPeakInTable1 = double.NaN;
                }
                peak.Conc2.Delta = uncertaintyDetectedPeakInTable1;
            }
        }
        /// <summary>
        /// Расчет неопределенности компонента
        /// </summary>
        /// <param name="withTolerance">Учитывать пределы напоминавшие из госта</param>
        public static double CalcPeakUncertainty(CombineData data, PeakWrapper peak, double conc, bool withTolerance)
        {
            // Returns Uk·c + Ub from the row GetPeakUncertaintyData settles on, or NaN when there
            // is none. With tolerance, a value flagged InToleranceRange is evaluated at the row's
            // Min or Max. Ethane at 0.0008 under scheme A (row from 0.001, tolerance from 0.0007)
            // gives 0.04·0.001 + 2.6e-4 = 3.0e-4. The literal keys read here equal Id +
            // InToleranceRange, RangeInfoMin and RangeInfoMax, which the lookup only ever sets to
            // true.
            if (peak == null) return double.NaN;

            var uData = GetPeakUncertaintyData(data, peak, conc, withTolerance);
            if (uData == null) return double.NaN;
            //Для расширения диапазонов измерений в соответствии с 33.1 Если полученные данные выходят за диапазоны приведенные в таблице 1 - применяем максимум и минимум (параметр вкл/выкл)
            if (withTolerance && peak.Extras.GetExtraValue("Gost31371_7_2020_1InToleranceRange", false))
            {
                if (peak.Extras.GetExtraValue(Id + "RangeInfoMin", false))
                {
                    return uData.Uk * uData.Min + uData.Ub;
                }
                if (peak.Extras.GetExtraValue(Id + "RangeInfoMax", false))
                {
                    return uData.Uk * uData.Max + uData.Ub;
                }
            }

            return uData.Uk * conc + uData.Ub;
        }

        /// <summary>
        /// Selects the table and tolerance set by the peak's scheme, then finds rows by name
        /// synonym, by the C6+ row for C6 synonyms on scheme B, or by formula group for
        /// hydrocarbons with six or more carbons. Finding no rows flags OutOfTable1, and a NaN
        /// concentration returns null right after that. Otherwise it records UkRef, UbRef and the
        /// RangeInfo values. It returns the row when the value lies inside it, or inside the
        /// tolerance bounds when tolerance is on, and null otherwise.
        /// </summary>
        private static UncertaintyData GetPeakUncertaintyData(CombineData data, PeakWrapper peak,
            double conc,  bool withTolerance)
        {
            if (peak == null)
            {
                return null;
            }
            UncertaintyData[] uAll = null;
            Gost31371_7_2020_1ComponentRange[] tolerances = null;
            var method = peak.Extras.GetExtraValue(Id + "Method", Gost31371Method.A);
            switch (method)
            {
                case Gost31371Method.A:
                    uAll = UncertaintyMethodA;
                    tolerances = ToleranceMethodA;
                    break;
                case Gost31371Method.B:
                    uAll = UncertaintyMethodB;
                    tolerances = ToleranceMethodB;
                    break;
                case Gost31371Method.V:
                    uAll = UncertaintyMethodV;
                    tolerances = ToleranceMethodV;
                    break;
                default:
                    break;
            }

            if (uAll == null || uAll.Length < 1) return null;

            var uData = uAll
                .Where(u => CombineBase.IsRefSynonim(data, Id, peak.Name, u.Name)).ToArray();
            var groupTolerance = tolerances.FirstOrDefault(t => CombineBase.IsRefSynonim(data, Id, peak.Name, t.Name));

            var isC6PlusMethodB = method == Gost31371Method.B && CombineBase.IsRefSynonim(data, Id, "C6", peak.Name);
            if (isC6PlusMethodB)
            {
                uData = UncertaintyMethodB
                    .Where(u => "C6+" == u.Name).ToArray();
                groupTolerance = ToleranceMethodB.FirstOrDefault(t => "C6+" == t.Name);
            }

            if (!uData.Any())
            {
                // The formula fallback requires six or more carbons and the hydrocarbon flag, and
                // finds only rows named after a group from GetGroupSynonym.
                if (peak.ChemFormula?.AtomCount("C") >= 6 && peak.ChemFormula?.IsHydrocarbon == true)
                {
                    var groupName = GetGroupSynonym(peak);
                    if (!string.IsNullOrEmpty(groupName))
                    {
                        uData = uAll.Where(u =>
                            u.Name == groupName).ToArray();
                        groupTolerance = tolerances.FirstOrDefault(t =>
                            t.Name == groupName);
                    }
                }
            }

            if (uData.Length < 1)
            {
                peak.AddExtra(OutOfTable1, true);
            }

            if (double.IsNaN(conc) || uData.Length < 1)
            {
                return null;
            }

            // UkRef and UbRef come from the first row found, even when the walk below settles on a
            // later row; only the scheme A replacement further down changes them.
            var uk = uData.FirstOrDefault().Uk;
            var ub = uData.FirstOrDefault().Ub;

            UncertaintyData currentUData = null;
            var rangeInfo = "";
            var rangeInfoMin = false;
            var rangeInfoMax = false;
            // Rows are walked in order. Below a row's Min, the walk stops with a "<" text; above
            // its Max, it records ">" and tries the next row; inside a row, it clears the text and
            // stops. CO2 on scheme V at 0.5 passes the low row (Max 0.025) and stops in the high
            // row. At 12 it ends beyond the high row with RangeInfoMax set.
            foreach (var u in uData)
            {
                currentUData = u;
                if (conc < u.Min)
                {
                    var left = Welnovel.ReportHelper.ReportExt.Round(u.Min, "F3");
                    rangeInfo = "&lt;" + left;
                    rangeInfoMin = true;
                    rangeInfoMax = false;
                    break;
                }
                if (conc > u.Max)
                {
                    var right = Welnovel.ReportHelper.ReportExt.Round(u.Max, "F3");
                    rangeInfo = "&gt;" + right;
                    rangeInfoMin = false;
                    rangeInfoMax = true;
                    continue;
                }

                rangeInfo = "";
                rangeInfoMin = false;
                rangeInfoMax = false;
                break;
            }
            //Переопределение коэффициентов для С6+. Весь диапазон концентраций  0,5-1,5)% по объёму попадает в уточнённый диапазон (0,1-1,0)%
            if (method == Gost31371Method.B && !string.IsNullOrEmpty(rangeInfo) && !isC6PlusMethodB)
            {
                // For a scheme B peak outside its row (C6 redirect excluded), the scheme A row and
                // ToleranceMethodA take over. A value between the A row's Min and the B row's Min
                // counts as in range with A's coefficients: ethane at 0.003 (B from 0.005, A from
                // 0.001) gets InRangeMethodA and 0.04·0.003 + 2.6e-4 = 3.8e-4. Below A's Min or
                // above B's Max, the range text is rebuilt from those limits.
                var uDataHexane = UncertaintyMethodA.FirstOrDefault(u =>
                    CombineBase.IsRefSynonim(data, Id, peak.Name, u.Name));
                var uDataHeptane = UncertaintyMethodB.FirstOrDefault(u =>
                    CombineBase.IsRefSynonim(data, Id, peak.Name, u.Name));
                //replacement
                currentUData = uDataHexane;
                groupTolerance = ToleranceMethodA.FirstOrDefault(t =>
                    CombineBase.IsRefSynonim(data, Id, peak.Name, t.Name));

                if (conc >= uDataHexane?.Min && conc < uDataHeptane?.Min)
                {
                    rangeInfo = "";
                    peak.Extras.AddOrSet(Id + InRangeMethodA, true);
                    uk = currentUData.Uk;
                    ub = currentUData.Ub;
                    rangeInfoMin = false;
                    rangeInfoMax = false;
                }
                if (conc < uDataHexane?.Min)
                {
                    rangeInfo = "&lt;" + Welnovel.ReportHelper.ReportExt.Round(uDataHexane.Min, "F3");
                    rangeInfoMin = true;
                    rangeInfoMax = false;
                }
                if (conc > uDataHeptane?.Max)
                {
                    rangeInfo = "&gt;" + Welnovel.ReportHelper.ReportExt.Round(uDataHeptane.Max, "F3");
                    rangeInfoMin = false;
                    rangeInfoMax = true;
                }
            }

            peak.Extras.AddOrSet(new Extra
            {
                Key = Id + "UkRef",
                Value = uk
            });
            peak.Extras.AddOrSet(new Extra
            {
                Key = Id + "UbRef",
                Value = ub
            });
            peak.Extras.AddOrSet(Id + "RangeInfo", rangeInfo);
            if (rangeInfoMin)
                peak.Extras.AddOrSet(Id + "RangeInfoMin", true);
            if (rangeInfoMax)
                peak.Extras.AddOrSet(Id + "RangeInfoMax", true);

            // A value inside its row returns that row. Outside it, the row is returned only when
            // tolerance is requested and the value is within the tolerance bounds, which also
            // flags InToleranceRange. Otherwise the result is null, which callers turn into NaN.
            if (string.IsNullOrEmpty(rangeInfo))
            {
                return currentUData;
            }

            if (withTolerance && groupTolerance != null && conc >= groupTolerance.Min &&
                conc <= groupTolerance.Max)
            {
                peak.Extras.AddOrSet(Id + "InToleranceRange", true);
                return currentUData;
            }

            return null;
        }

        /// <summary>
        /// Cascade for one peak. First, the table value without tolerance; a name outside the table
        /// returns that NaN at once. If the value is NaN for a name in the table, the
        /// UncertOutOfRange option is tried, flagging MsgConcOutOfRange + "2" on success. If that
        /// is NaN too, MsgConcOutOfRange is flagged and the spread-based CalcPeakUncertaintyByAppA
        /// is used.
        /// </summary>
        public static double CalcUncertaintyDetectedPeakInTable1(CombineData data,
                                                                         Gost31371DataProvider provider31371,
                                                                         IEnumerable<PeakWrapper> allPeaks,
                                                                         PeakWrapper peak,
                                                                         double conc,
                                                                         bool isSumByGroups,
                                                                         double count)
        {   
            
            var uncertaintyByApp3 = CalcPeakUncertainty(data, peak, conc, false);
            if (!double.IsNaN(uncertaintyByApp3) || peak.Extras.IsExtraExist(OutOfTable1))
            {
                return uncertaintyByApp3;
            }

            //пункт 33.1.2
            uncertaintyByApp3 = CalcPeakUncertaintyBySettings(data, peak, conc);
            if (!double.IsNaN(uncertaintyByApp3))
            {
                peak.AddExtra(MsgConcOutOfRange + 2, true);
                return uncertaintyByApp3;
            }

            peak.AddExtra(MsgConcOutOfRange, true);
            //пункт 33.1.3
            uncertaintyByApp3 = CalcPeakUncertaintyByAppA(allPeaks,
                                                                  provider31371.AnalysedPeakIndividualParameters.IndividualParametersInGroups,
                                                                  isSumByGroups,
                                                                  peak.Name,
                                                                  conc, count);
            return uncertaintyByApp3;
        }
        
        /// <summary>
		/// Расчет неопределенности при выхода за области указанные в таблице 1.
		/// </summary>
		/// <param name="allPeaks">Пики анализа/контроля</param>
		/// <param name="groupsParameters">Параметры моделирования в разрезе суммы</param>
		/// <param name="isSumByGroups">Моделирование в разрезе суммы</param>
		/// <param name="name">Имя пика</param>
        /// <param name="conc2">Концентрация пика</param>
		/// <param name="count">Кол-во Хроматограмм</param>
		public static double CalcPeakUncertaintyByAppA(IEnumerable<PeakWrapper> allPeaks,
													   List<Gost31371IndividualParametersInGroup> groupsParameters,
													   bool isSumByGroups,
													   string name,
													   double conc2,
													   double count)
		{
            // Returns 2·√(s² + (0.5·δ)²·(c/100)²/3). s² is the spread of this name's individual
            // concentrations around c over count − 1: chromatograms lacking the name add (count −
            // n)·c², and NaN values count as 0. δ is Delta/Value of the standard from
            // GetIndividualOrGroupStandard, or 0 when Value is zero. With count 3, results 1.0 and
            // 1.2, and c ≈ 0.7333: s² = (0.0711 + 0.2178 + 0.5378) / 2 = 0.4133, and δ = 0 gives
            // 2·0.6429 ≈ 1.286.
            var peaks = allPeaks.Where(p => p.Name == name);
			var peak = peaks.FirstOrDefault();
            if (!peaks.Any() || peak == null)
            {
                return double.NaN;
            }
            var sum = peaks.Sum(p => Math.Pow((double.IsNaN(p.Conc.Value) ? 0 : p.Conc.Value) - conc2, 2));
            var length = peaks.Count();
            if (length < count)
            {
                sum += (count - length) * Math.Pow(conc2, 2);
            }
            var denominator = count - 1;
            // A count of one or less drops the spread term instead of dividing by zero or a
            // negative number.
            var elementZero = denominator > 0 ? sum / denominator : 0;
            var standardValue = Gost31371IndividualParametersInGroup.GetIndividualOrGroupStandard(groupsParameters, isSumByGroups, name, conc2);
            var deltaStandard = standardValue.Value.IsZero() ? 0.0 : standardValue.Delta / standardValue.Value;
            return 2 * Math.Sqrt(elementZero + (Math.Pow(0.5 * deltaStandard, 2) + Math.Pow(0, 2)) * Math.Pow(conc2 / 100, 2) / 3);
		}

        /// <summary>
        /// применения настроек расчета неопределенности из настроек в ФА.
        /// </summary>
        private static double CalcPeakUncertaintyBySettings(CombineData data, PeakWrapper peak, double conc2)
        {
            // Gives an uncertainty for a concentration outside its table row, according to
            // UncertOutOfRange. Below 0.005, schemes B and V borrow scheme A's rows; rows are
            // matched by synonym or formula group. Approximation evaluates at the actual
            // concentration, using the first row, or the last row when the value is above the
            // first row's Max. ClosestLimit clamps instead: above the first row's Max it uses the
            // last row at its Max, and below the first row's Min it uses the first row at its Min.
            // A value inside either of the first two rows uses that row at the actual value.
            if (UncertOutOfRange == UncertOutOfRangeAnnexA)
            {
                return double.NaN;
            }
            UncertaintyData[] uAll = null;
            var method = peak.Extras.GetExtraValue(Id + "Method", Gost31371Method.A);
            switch (method)
            {
                case Gost31371Method.A:
                    uAll = UncertaintyMethodA;
                    break;
                case Gost31371Method.B:
                    uAll = conc2 < 0.005 ? UncertaintyMethodA : UncertaintyMethodB;
                    break;
                case Gost31371Method.V:
                    uAll = conc2 < 0.005 ? UncertaintyMethodA : UncertaintyMethodV;
                    break;
            }
            if (uAll == null) return double.NaN;

            var uData = uAll
                .Where(u => CombineBase.IsRefSynonim(data, Id, peak.Name, u.Name)).ToArray();

            if (uData.Length < 1)
            {
                var groupName = GetGroupSynonym(peak);
                if (!string.IsNullOrEmpty(groupName))
                {
                    uData = uAll.Where(u =>
                        u.Name == groupName).ToArray();
                }
            }
            if (uData.Length < 1)
            {
                return double.NaN;
            }

            var uk = double.NaN;
            var ub = double.NaN;
            var concForCalc = double.NaN;
            if (UncertOutOfRange == UncertOutOfRangeApproximation)
            {
                var row = conc2 > uData[0].Max ? uData[uData.Length - 1] : uData[0];
                uk = row.Uk;
                ub = row.Ub;
                concForCalc = conc2;
            }
            // The ClosestLimit tests run in sequence, and later matches overwrite earlier ones.
            // CO2 on scheme V at 0.5 first takes the high row at its Max, 0.07·10 + 0.003 = 0.703,
            // and is then overwritten by the high row at 0.5, 0.07·0.5 + 0.003 = 0.038. Ethane on
            // scheme A at 20 keeps its only row at Max: 0.04·15 + 2.6e-4 = 0.60026.
            if (UncertOutOfRange == UncertOutOfRangeClosestLimit)
            {
                if (conc2 >= uData[0].Max)
                {
                    var last = uData.Length - 1;
                    uk = uData[last].Uk;
                    ub = uData[last].Ub;
                    concForCalc = uData[last].Max;
                }
                if (conc2 >= uData[0].Min && conc2 < uData[0].Max)
                {
                    uk = uData[0].Uk;
                    ub = uData[0].Ub;
                    concForCalc = conc2;
                }
                if (uData.Length > 1 && conc2 >= uData[1].Min && conc2 < uData[1].Max)
                {
                    uk = uData[1].Uk;
                    ub = uData[1].Ub;
                    concForCalc = conc2;
                }
                if (conc2 < uData[0].Min)
                {
                    uk = uData[0].Uk;
                    ub = uData[0].Ub;
                    concForCalc = uData[0].Min;
                }
            }
            // If no branch matched, for example with a NaN concentration, the NaN defaults make
            // the result NaN.
            return uk * concForCalc + ub;
        }

        /// <summary>
        /// Combines this name's individual results by inverse-variance weighting: c = Σ(ci/ui²) /
        /// Σ(1/ui²) and U = √(n / Σ(1/ui²)). Results 1.0 (u 0.1) and 1.2 (u 0.2) give 130 / 125 =
        /// 1.04 and √(2/125) ≈ 0.126. If any individual uncertainty is zero or NaN, the plain mean
        /// is returned with zero uncertainty.
        /// </summary>
        private static DeltaValue CalcConcAndUncertByWeightMethod(Gost31371DataProvider provider31371, PeakWrapper peak, bool isControlPeaks)
        {
            //Формула (39)
            var baseisothermalIndividualPeaks = (isControlPeaks
                ? provider31371.AllControlPeaks
                : provider31371.AllPeaks).Where(p => p.Name == peak.Name);
            if (baseisothermalIndividualPeaks.Any(p => p.Conc.Delta.IsZero() || double.IsNaN(p.Conc.Delta)))
            {
                var conc = baseisothermalIndividualPeaks.Average(p => p.Conc.Value);
                return new DeltaValue { Value = conc, Delta = 0.0 };
            }

            var sum1 = 0.0;
            var sum2 = 0.0;
            foreach (var baseisothermalIndividualPeak in baseisothermalIndividualPeaks)
            {
                sum1 += baseisothermalIndividualPeak.Conc.Value / Math.Pow(baseisothermalIndividualPeak.Conc.Delta, 2);
                sum2 += 1 / Math.Pow(baseisothermalIndividualPeak.Conc.Delta, 2);
            }

            var concentration = sum1 / sum2;
            //Формула (40)
            var uncertainty = Math.Sqrt(baseisothermalIndividualPeaks.Count() / sum2);
            return new DeltaValue { Value = concentration, Delta = uncertainty };
        }

        /// <summary>
        /// Групповой ли компонент
        /// </summary>
        public static string GetGroupSynonym(PeakWrapper peak)
        {
            // Maps only the formulas C6H14, C7H16 and C8H18 to group rows. Any other hydrocarbon,
            // such as C7H8, any non-hydrocarbon, and any peak without a formula give an empty
            // string, which callers treat as no group.
            if (peak.ChemFormula == null || !peak.ChemFormula.IsHydrocarbon) return "";
            var c = peak.ChemFormula.AtomCount("C");
            var h = peak.ChemFormula.AtomCount("H");

            if (c == 6 && h == 14)
            {
                return "гексаны";
            }
            if (c == 7 && h == 16)
            {
                return "гептаны";
            }
            if (c == 8 && h == 18)
            {
                return "октаны";
            }
            return "";
        }

        /// <summary>
        /// Piecewise-linear norm of the standard concentration; callers compare deviations with 2σ.
        /// It is 0 below 0.0035, above 15 up to 40, and above 99.495, which callers treat as no
        /// norm. Examples: 0.008 gives 20 − 8 = 12, 0.05 gives 10 − 2 = 8, 5 gives 3 − 0.6 = 2.4,
        /// and 95 gives 0.68 − 0.5985 = 0.0815.
        /// </summary>
        public static double CalcSigma(double concStandard)
        {
            if (concStandard >= 0.0035 && concStandard < 0.005)
            {
                return 15;
            }
            if (concStandard >= 0.005 && concStandard <= 0.01)
            {
                return 20 - 1000 * concStandard;
            }
            if (concStandard > 0.01 && concStandard <= 0.1)
            {
                return 10 - 40 * concStandard;
            }
            if (concStandard > 0.1 && concStandard <= 1)
            {
                return 6 - 3 * concStandard;
            }
            if (concStandard > 1 && concStandard <= 15)
            {
                return 3 - 0.12 * concStandard;
            }
            if (concStandard > 40 && concStandard <= 99)
            {
                return 0.68 - 0.0063 * concStandard;
            }
            if (concStandard > 99 && concStandard <= 99.495)
            {
                return 0.0563;
            }
            return 0;
        }

        /// <summary>
        /// Нормативы для основных компонентов (см. таблицу 18 [1]) и выявления "ряда грубых погрешностей при выполнении измерений массовой доли, молярной доли или объемной доли компонентов в газовых средах"
        /// </summary>
        public static double GetStandardAcceptabilityNorm(CombineData data, PeakWrapper peak, out bool dangerousRange)
        {
            // Returns the acceptance norm for a standard-mixture concentration. A name with a row
            // in UncertaintyStandard, directly or through a formula group, gets Uk·c + Ub from the
            // first row containing the concentration, or NaN if none does, and never reaches the
            // later branches. Methane takes the largest applicable linear limit: at 95 the
            // candidates 0.110, 0.0555 and 0.1075 give 0.110. Hexane and C6+ use fixed lines that
            // depend on the scheme, and for any other scheme the peak's Group decides.
            dangerousRange = false;
            var concStandard = peak.ConcStandard.Value;
            var uData = UncertaintyStandard.Where(u =>
                CombineBase.IsRefSynonim(data, Id, peak.Name, u.Name));
            // Hexanes have no row in UncertaintyStandard, so this group lookup finds nothing for
            // them and they continue to the formulas below.
            if (uData.Count() < 1)
            {
                var groupName = GetGroupSynonym(peak);
                if (!string.IsNullOrEmpty(groupName))
                {
                    uData = UncertaintyStandard.Where(u =>
                        u.Name == groupName);
                }
            }
            if (uData.Count() > 0)
            {
                var ck = uData.FirstOrDefault(u => concStandard >= u.Min && concStandard <= u.Max);
                return ck == null ? double.NaN : ck.Uk * concStandard + ck.Ub;
            }

            if (CombineBase.IsRefSynonim(data, Id, "метан", peak.Name))
            {
                var list = new List<double>();
                if (concStandard >= 39.2 && concStandard <= 100)
                {
                    list.Add(-0.0012 * concStandard + 0.224);
                    list.Add(-0.0093 * concStandard + 0.939);
                }
                if (concStandard >= 39.2 && concStandard <= 70)
                {
                    list.Add(-0.008 * concStandard + 0.760);
                }
                else if (concStandard > 70 && concStandard <= 97)
                {
                    list.Add(-0.0037 * concStandard + 0.459);
                }
                else if (concStandard > 97 && concStandard <= 100)
                {
                    list.Add(0.1);
                }

                return list.Count > 0 ? list.Max() : double.NaN;
            }

            // Scheme A covers hexanes only and scheme B covers hexanes and C6+; any other scheme
            // falls through to the Group-based rules below.
            var isC6Plus = CombineBase.IsRefSynonim(data, Id, "C6+", peak.Name);
            var isHexane = !isC6Plus && (CombineBase.IsRefSynonim(data, Id, "н-гексан", peak.Name) ||
                           GetGroupSynonym(peak) == "гексаны");
            var method = peak.Extras.GetExtraValue(Id + "Method", Gost31371Method.A);
            if (method == Gost31371Method.A)
            {
                if (isHexane && 0.0007 <= concStandard && concStandard <= 1.07)
                {
                    return 0.03 * concStandard + 0.00008;
                }

                return double.NaN;
            }
            else if (method == Gost31371Method.B)
            {
                if (isHexane)
                {
                    if (0.0007 <= concStandard && concStandard <= 1.07)
                    {
                        return 0.03 * concStandard + 0.00008;
                    }

                    return double.NaN;
                }
                if (isC6Plus && 0.005 <= concStandard && concStandard <= 1.5)
                {
                    return 0.05 * concStandard + 0.0005;
                }
                return double.NaN;
            }

            // For the C6+ group, 1 < c ≤ 1.575 returns 0.03·c without the constant and sets
            // dangerousRange, the only place that sets it; at c = 1.2 the norm is 0.036.
            var isC6PlusGroup = CombineBase.IsRefSynonim(data, Id, "C6+", peak.Group);
            var isHexaneGroup = !isC6PlusGroup && CombineBase.IsRefSynonim(data, Id, "н-гексан", peak.Group);
            if (isHexaneGroup)
            {
                if (0.0007 <= concStandard && concStandard <= 1.07)
                {
                    return 0.03 * concStandard + 0.00008;
                }
                return double.NaN;
            }
            if (isC6PlusGroup)
            {
                if (concStandard < 0.0007)
                {
                    return double.NaN;
                }
                if (0.0007 <= concStandard && concStandard <= 1)
                {
                    return 0.03 * concStandard + 0.00008;
                }
                if (1 < concStandard && concStandard <= 1.575)
                {
                    dangerousRange = true;
                    return 0.03 * concStandard;
                }
                return double.NaN;
            }
            return double.NaN;
        }

    }
}
