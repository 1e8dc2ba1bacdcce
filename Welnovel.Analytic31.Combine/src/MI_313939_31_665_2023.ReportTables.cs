/*
 * Builds the report subsections for the МИ 31939-31-665-2023 method: a quality-control table for
 * accuracy or precision, a normalized-sample composition table with uncertainties, a
 * calibration-coefficient stability table and a table of calibration equations, plus a helper that
 * blanks NaN text. Each builder adds keyed column headers first and then one row of cells per
 * component, in the same column order. They share state through the caller's objects:
 * GetTableNormSampleReportTable writes PeakShape.MolarConcRound and may set NoteCheck.NeedMessage,
 * and QualityControlReportTable reads both, so the normalized-sample table has to be built first.
 * Most tables prefix a space to the cell strings of even-indexed components. Some builders return
 * null when no row was produced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.ReportHelper;
using Welnovel.Chromatogram.Model;
using Welnovel.Analytic31.Calculation;
using Welnovel.Chromatogram.Quantitation.Process;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Analytic31.Combine.Base;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// Методика МИ 31939-31-665-2023
    /// </summary>
    public partial class MI_313939_31_665_2023
    {
        /// <summary>
        /// Compares each component's rounded measured concentration with its passport concentration
        /// against a normative from the component's DataTable2 entry, and marks each row
        /// acceptable, unacceptable or uncontrolled.
        /// </summary>
        private static ReportSubSection QualityControlReportTable(List<PeakShape> peaks, string round, Mi2024QualityControl qualityControl,NoteCheck needMessage)
        {
            // The title gets the lower-cased name of the chosen check, and any value other than
            // Accuracy gets the precision name.
            string title = Resources.Mi2024TableQualityControl;
            if (qualityControl == Mi2024QualityControl.Accuracy)
                title += " " + Resources.Mi2024QualityControl_Accuracy.ToLower();
            else
                title += " " + Resources.Mi2024QualityControl_Precision.ToLower();

            ReportSubSection result = new ReportSubSection
            {
                Id = OperativeControlConst,
                Name = title,
                Style = TableStyle.CompactNoBackGroundColumns,
                GroupForColumns = new List<int>(),
                IsNumerableMessages = false,
                Table = new ReportTable()
            };
            // These six headers match the six cells of each row added below, in the same order.
            result.AddKeyAndSimpleHeader(ComponentConst, Resources.CommonComponent);
            result.AddKeyAndSimpleHeader(MolarConst, Resources.Mi2024ConcMeasured);
            result.AddKeyAndSimpleHeader(PassportMolConst, Resources.Mi2024ConcSetted);
            result.AddKeyAndSimpleHeader(RangeConst, Resources.Mi2024Deviation);
            result.AddKeyAndSimpleHeader(NormativeConst, Resources.Mi2024AccuracyNormative);
            result.AddKeyAndSimpleHeader(AcceptabilityConst, Resources.CommonAcceptability);

            // acceptability is not reset at the top of the loop, but every path through the loop
            // body assigns it before the row uses it.
            double delta = double.NaN;
            double accuracy = double.NaN;
            double deltaRounded = double.NaN;
            double accuracyRounded = double.NaN;
            string acceptability = "";
            
            foreach (PeakShape item in peaks)
			{                
                 
                delta = double.NaN;
                accuracy = double.NaN;
                deltaRounded = double.NaN;
                accuracyRounded = double.NaN;
                // A peak is evaluated only if it has a positive passport concentration and a
                // DataTable2 entry. Any other peak is marked uncontrolled.
                if(item.ConcStandard > 0 && item.InTable2 && item.DataTable2.Count > 0)
                {
                    acceptability = "";
                    // MolarConcRound is the value GetTableNormSampleReportTable stored on the
                    // peak. For example, 40.12 measured against 40.00 gives a delta of 0.12.
                    delta = Math.Abs(item.MolarConcRound - item.ConcStandard);

                    switch (qualityControl)
                    {
                        // For accuracy the normative is a percentage of the passport concentration
                        // taken from DataTable2[2], e.g. 2.5 % of 40 gives 1.0; outside the
                        // DataTable2Range bounds the component is marked uncontrolled and accuracy
                        // stays NaN.
                        case Mi2024QualityControl.Accuracy:
                            //Расчет норматива, числовое значение записывается без знака после округления до двух значащих цифр
                            if (item.ConcStandard >= item.DataTable2Range[0] && item.ConcStandard <= item.DataTable2Range[1])
                                accuracy = 0.01 * item.DataTable2[2] * item.ConcStandard;
                            else
                                acceptability = Resources.Gost34723NonControled;

                            break;
                        // For precision the normative uses DataTable2[1] and the mean of the
                        // unrounded MolarConc and the passport value. For example, 39.8 and 40.2
                        // average 40.0, and 3 % of that gives 1.2.
                        default:
                            double ConcGC_ConcPass = (item.MolarConc + item.ConcStandard) / 2;                            
                            if (item.ConcStandard >= item.DataTable2Range[0] && item.ConcStandard <= item.DataTable2Range[1])
                                accuracy = 0.01 * item.DataTable2[1] * ConcGC_ConcPass;
                            else
                                acceptability = Resources.Gost34723NonControled;
                            break;
                    }

                    // Both values are rounded with the same rule before they are compared, so the
                    // decision rests on the same rounded figures that the row strings show.
                    deltaRounded = new DeltaValueRounded(delta, delta, UncertaintyRule.CountValueAfterSeparator2).Value;
                    accuracyRounded = new DeltaValueRounded(accuracy, accuracy, UncertaintyRule.CountValueAfterSeparator2).Value;

                    // Only a controlled component gets a verdict. For example, delta 0.12 ≤
                    // normative 1.2 gives acceptable, and delta 1.3 > 1.2 gives unacceptable.
                    if (acceptability != Resources.Gost34723NonControled)
                    {
                        if (deltaRounded <= accuracyRounded)
                            acceptability = Resources.CommonAcceptable;
                        else
                            acceptability = Resources.CommonUnacceptable;
                    }
                }
                else
                {
                    acceptability = Resources.Gost34723NonControled;
                }

                // The deltaRounded and accuracyRounded values compared here are reset for every
                // peak, so a skipped row is never styled from a previous comparison.
                CellStyle deltaStyle = CellStyle.Default;

                // A comparison involving NaN is false, so a row whose delta or normative is NaN
                // keeps the default style.
                if (deltaRounded > accuracyRounded)
                    deltaStyle = CellStyle.Important;

                // NanCheck turns a NaN value into an empty cell instead of the text NaN.
                string deltaRoundedString = NanCheck(new DeltaValueRounded(delta, delta, UncertaintyRule.CountValueAfterSeparator2).ValueString);
                string accuracyRoundedString = NanCheck(new DeltaValueRounded(accuracy, accuracy, UncertaintyRule.CountValueAfterSeparator2).ValueString);

                // Only peaks with a positive passport concentration get a row, so a peak that has
                // one but no DataTable2 entry appears as uncontrolled with blank delta and
                // normative cells.
                if(item.ConcStandard > 0)
                    result.Table.Add(new Cells
                    {
                        new Cell(item.Name, "R"),
                        new Cell(item.MolarConcRound, "R"),
                        new Cell(item.ConcStandard, "R"),
                        new Cell(deltaRoundedString, deltaStyle, "R"),
                        new Cell(accuracyRoundedString, "R"),
                        new Cell(acceptability, "R")
                    });
            }
			
            // This flag is set by GetTableNormSampleReportTable when any of its rows is
            // unacceptable.
            if (needMessage.NeedMessage)
                result.Messages.AddCell(Resources.Mi2024OperatorResponsibilityQ, CellStyle.Error, "R");

            // A table with no rows is returned as null, so the caller must handle null.
            if (result.Table.Count > 0)
                return result;
            else
                return null;
        }

        #region Таблица "Результаты измерений молярных концентраций компонентов и неопределенности результатов измерений (НСО)"
        /// <summary>
        /// Таблица "Результаты измерений СПГ компонентов и неопределенности результатов измерений (НСО)"
        /// Определяется СПГ компонентов смеси с расчетом их неопределенности.
        /// </summary>
        /// <returns>Таблица молярных концентраций компонентов (в %) смеси.</returns>
        private static ReportSubSection GetTableNormSampleReportTable(
            List<PeakShape> peaks, 
            string round, 
            List<string> less32Components, 
            List<string> noRange10PerComponents, 
            List<string> uncertCalcSettings,
            List<Welnovel.Chromatogram.Model.Chromatogram> gCh, 
            NoteCheck needMessage)
        {
            // Column 0 and the five columns after the n chromatogram columns are grouped here, and
            // the loop below adds 1..n. For example, n = 3 gives 0, 4, 5, 6, 7, 8 and then 1, 2,
            // 3.
            ReportSubSection result = new ReportSubSection
            {
                Id = CompositionConst,
                Name = Resources.Mi2024TableNormSampleComp,
                Style = TableStyle.CompactNoBackGroundColumns,
                GroupForColumns = new List<int> { 0, gCh.Count + 1, gCh.Count + 2, gCh.Count + 3, gCh.Count + 4, gCh.Count + 5 },
                IsNumerableMessages = false,
            };


            result.AddKeyAndSimpleHeader(ComponentConst, Resources.CommonComponent);

            // Each chromatogram gets a header keyed by its number, in the order of gCh.
            for (int i = 0; i < gCh.Count; ++i)
            {
                result.AddKeyAndSimpleHeader(ChromatogramConst + gCh[i].Number.ToString(), "#" + gCh[i].Number.ToString());
                result.GroupForColumns.Add(i + 1);
            }

            result.AddKeyAndSimpleHeader(RangeConst, Resources.Mi2024TabQCRange);
            result.AddKeyAndSimpleHeader(NormativeConst, Resources.Mi2024TabQCNormative);
            result.AddKeyAndSimpleHeader(MolarConst, Resources.Mi2024TabNSCNormMolFr);
            result.AddKeyAndSimpleHeader(UncertaintyConst, Resources.Mi2024TabNSCExtendedMolUncert);
            result.AddKeyAndSimpleHeader(AcceptabilityConst, Resources.CommonAcceptability);

            // i2 counts peaks, and its parity decides which peaks' strings get a leading space.
            int i2 = 0;
            var table = new ReportTable();
            foreach (PeakShape p in peaks)
            {
                // A row is added for each CoeffsAnalysis entry, so a peak with an empty list adds
                // no row but still advances i2.
                foreach (var item in p.CoeffsAnalysis)
                {
                    Cells cells = new Cells { new Cell(p.Name, CellStyle.GreyBack, "R") };

                    double rangeCalc = p.RangeCalc;
                    double normativeCalc = p.NormativeCalc;
                    double concMolar = p.MolarConc;
                    double uncertDelta = new DeltaValueRounded(p.ExtendedUncertDelta, p.ExtendedUncertDelta, UncertaintyRule.IntegerNear).Value;
                    string acceptabilityString = p.AcceptabilityNormSample;

                    // Cells are filled in ascending chromatogram number. A chromatogram with no
                    // matching coefficient shows the peak's first coefficient, which exists
                    // because this runs inside the loop over CoeffsAnalysis.
                    foreach (var chromNum in gCh.OrderBy(n => n.Number).ToList())
                    {
                        var coeffGrad = p.CoeffsAnalysis.FirstOrDefault(n => n.ChromNumber == chromNum.Number);
                        if (coeffGrad == null)
                            coeffGrad = p.CoeffsAnalysis[0];

                        string concMolarNorm = coeffGrad.ConcMolarNorm.ToString(round);
                        concMolarNorm = (i2 % 2 == 0 ? " " : string.Empty) + concMolarNorm;
                        cells.AddCell(concMolarNorm, "R");
                    }

                    // The range value is rounded and then written to two significant digits as a
                    // string.
                    string rangeCalcString = ReportExt.RoundToSignificantDigits(new DeltaValueRounded(rangeCalc, rangeCalc, UncertaintyRule.CountValueAfterSeparator2).Value, 2);
                    string normativeCalcString = new DeltaValueRounded(normativeCalc, normativeCalc, UncertaintyRule.CountValueAfterSeparator2).ValueString;
                    // The concentration is rounded against the extended uncertainty, which is
                    // first rounded with the IntegerNear rule. If either value is NaN, the
                    // displayed text becomes "0".
                    DeltaValueRounded concMolarRounded = new DeltaValueRounded(concMolar, uncertDelta, UncertaintyRule.IntegerNear);
                    string concMolarString = new DeltaValueRounded(concMolar, uncertDelta, UncertaintyRule.IntegerNear).ValueString;
                    if (Double.IsNaN(concMolar) | Double.IsNaN(uncertDelta))
                        concMolarString = "0";
                    p.MolarConcRound = concMolarRounded.Value;
                    if (p.MolarConcRound == 0)
                    {
                        p.MolarConcRound = Convert.ToDouble(concMolarString);
                    }
                    // The uncertainty is rounded once to a number and then rounded again from that
                    // number to produce the displayed text.
                    double uncertDeltaRounded = new DeltaValueRounded(p.ExtendedUncertDelta, p.ExtendedUncertDelta, UncertaintyRule.IntegerNear).Value;
                    string uncertDeltaString = new DeltaValueRounded(uncertDeltaRounded, uncertDeltaRounded, UncertaintyRule.IntegerNear).ValueString;


                    //Для R выводим результаты расчетов без округления
                    if (round == "R")
                    {
                        // In "R" mode the raw values are shown, and a NaN value gives an empty
                        // cell.
                        rangeCalcString = Double.IsNaN(rangeCalc) ? string.Empty : rangeCalc.ToString();
                        normativeCalcString = Double.IsNaN(normativeCalc) ? string.Empty : normativeCalc.ToString();
                        concMolarString = Double.IsNaN(concMolar) ? string.Empty : concMolar.ToString();
                        uncertDeltaString = Double.IsNaN(p.ExtendedUncertDelta) ? string.Empty : p.ExtendedUncertDelta.ToString();
                    }

                    rangeCalcString = (i2 % 2 == 0 ? " " : string.Empty) + rangeCalcString;
                    normativeCalcString = (i2 % 2 == 0 ? " " : string.Empty) + normativeCalcString;
                    concMolarString = (i2 % 2 == 0 ? " " : string.Empty) + concMolarString;
                    uncertDeltaString = (i2 % 2 == 0 ? " " : string.Empty) + uncertDeltaString;

                    acceptabilityString = (i2 % 2 == 0 ? " " : string.Empty) + acceptabilityString;

                    CellStyle acceptabilityStyle = CellStyle.Default;
                    // Contains still matches after the leading space is added. An unacceptable row
                    // sets the shared NeedMessage flag and highlights both the range cell and the
                    // acceptability cell.
                    if (acceptabilityString.Contains(Resources.CommonUnacceptable))
                    {
                        needMessage.NeedMessage = true;
                        acceptabilityStyle = CellStyle.Important;
                    }

                    cells.AddCell(rangeCalcString, acceptabilityStyle, "R");
                    cells.AddCell(normativeCalcString, "R");
                    cells.AddCell(concMolarString, "R");
                    cells.AddCell(uncertDeltaString, "R");
                    cells.AddCell(acceptabilityString, acceptabilityStyle, "R");

                    table.Add(cells);
                }
                i2++;
            }
            result.Table = table;

            // Each message lists the names without duplicates. For example, A, A, B is printed as
            // "A, B".
            if (less32Components.Count > 0)
                result.Messages.AddCell(string.Format(Resources.Mi2024TabNSCMessageLess32Components,
                    string.Join(", ", less32Components.Distinct())), "R");

            if (noRange10PerComponents.Count > 0)
                result.Messages.AddCell(string.Format(Resources.Mi2024NoRange10Per,
                    string.Join(", ", noRange10PerComponents.Distinct())), "R");

            if (uncertCalcSettings.Count > 0)
                result.Messages.AddCell(string.Format(Resources.Mi2024UncertError,
                    string.Join(", ", uncertCalcSettings.Distinct())), "R");

            // NeedMessageUnc is only read here. Whatever sets it before this call decides whether
            // the message appears.
            if (needMessage.NeedMessageUnc)
                result.Messages.AddCell(Resources.Mi2024OperatorResponsibilityUnc, CellStyle.Error, "R");

            if (needMessage.NeedMessage)
                result.Messages.AddCell(Resources.Mi2024OperatorResponsibility, CellStyle.Error, "R");
            // This table is returned even when it has no rows, unlike QualityControlReportTable
            // and GetTableGradDependenciesReportTable.
            return result;
        }
        #endregion

        //контроль стабильности градировочного коэффициента, если нет контрольных хроматограмм
        private static ReportSubSection GetTableControlStableGradReportTable()
        {   
            // This overload produces a subsection that holds only the message about missing
            // control chromatograms, with no Id, name or table.
            ReportSubSection result = new ReportSubSection();
            result.Messages.AddCell(Resources.Mi2024NoControlChroms, "R");
            return result;
        }

        #region Таблица "Контроль состава поверочной газовой смеси. Контроль стабильности градуировочного коэффициента"
        /// <summary>
        /// Таблица "Контроль состава поверочной газовой смеси. Контроль стабильности градуировочного коэффициента"
        /// </summary>
        /// <param name="components"></param>
        /// <param name="round"></param>
        /// <returns></returns>
        private static ReportSubSection GetTableControlStableGradReportTable(List<GradStabilityControlWrMainn> components, string round, NoteCheck needMessage)
        {
            // Ten columns are grouped. AdditionalHeaders carries ten captions next to the ten
            // keyed headers, and the same caption is repeated for the minimum and maximum columns.
            ReportSubSection result = new ReportSubSection
            {
                Id = ControlStableGradConst,
                Name = string.Empty,
                Style = TableStyle.CompactNoBackGroundColumns,
                AdditionalHeaders = new List<string>(),
                GroupForColumns = new List<int> { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, },
                IsNumerableMessages = false,
                Table = new ReportTable(),
            };
            result.AdditionalHeaders.Add(Resources.CommonComponent);
            result.AdditionalHeaders.Add(Resources.Mi2024TableGSOUnits);
            result.AdditionalHeaders.Add(Resources.Mi2024TabGSOSCNonNormMolFr);
            result.AdditionalHeaders.Add(Resources.Mi2024TableGSOPaspConc);
            result.AdditionalHeaders.Add(Resources.Mi2024TableGSOAcc);
            result.AdditionalHeaders.Add(Resources.CommonNormative);
            result.AdditionalHeaders.Add(Resources.Mi2024TabGSOSCRangeMol);
            result.AdditionalHeaders.Add(Resources.Mi2024TabGSOSCRangeMol);
            result.AdditionalHeaders.Add(Resources.Mi2024TableGSOGradConc);
            result.AdditionalHeaders.Add(Resources.CommonAcceptability);
            result.AddKeyAndSimpleHeader(ComponentConst, Resources.CommonComponent);
            result.AddKeyAndSimpleHeader(UnitsConst, Resources.Mi2024TableGSOUnits);
            result.AddKeyAndSimpleHeader(NonNormMolFrConst, Resources.Mi2024TabGSOSCNonNormMolFr);
            result.AddKeyAndSimpleHeader(PassportMolConst, Resources.Mi2024TableGSOPaspConc);
            result.AddKeyAndSimpleHeader(AccuracyConst, Resources.Mi2024TableGSOAcc);
            result.AddKeyAndSimpleHeader(NormativeConst, Resources.CommonNormative);
            result.AddKeyAndSimpleHeader(MinConst, Resources.Mi2024TabGSOSCMin);
            result.AddKeyAndSimpleHeader(MaxConst, Resources.Mi2024TabGSOSCMax);
            result.AddKeyAndSimpleHeader(ConcGradConst, Resources.Mi2024TableGSOGradConc);
            result.AddKeyAndSimpleHeader(AcceptabilityConst, Resources.CommonAcceptability);            
            
			// uncontrolled collects whether any row in the whole table is uncontrolled. i counts
			// components, so all rows of one component share the same parity.
			bool uncontrolled = false;
			int i = 0;
            foreach (GradStabilityControlWrMainn comp in components)
            {
                foreach (var item in comp.Information)
                {
                    string name = item.Name;
                    string units = item.Units;
                    // Only the measured concentration is formatted with round. The other numbers
                    // use the default ToString.
                    string aizm = item.C_Izm.ToString(round);
                    aizm = NanCheck(aizm);
                    string aaspn = item.ConcSt.ToString();
                    aaspn = NanCheck(aaspn);
                    string accuracy = item.AccuracyRound.ValueString;
                    accuracy = NanCheck(accuracy);
                    string normative = item.NormativeRound.ValueString;
                    normative = NanCheck(normative);

                    string concMin = item.RangeCgradCpasp[0].ToString();
                    string concMax = item.RangeCgradCpasp[1].ToString();
                    string accGradConc = item.CGrad.ToString();
                    string acceptability = item.Acceptability;
                    CellStyle concStyle = CellStyle.Default;
                    CellStyle cGradStyle;
                    CellStyle rangeStyle;

					// For a PPFD sulfur row the calibration concentration is left blank, and the
					// bounds are replaced by the minimum and maximum passport concentrations. For
					// example, passport values 10, 12 and 15 give bounds of 10 and 15, and a
					// ConcSt of 16 is then unacceptable with its passport cell highlighted.
					if (item.PPFD && item.IsSulfur)
                    {
                        //в Эталонах единиц вывести границы, а не таблицу х2
                        double concMinS = 0;
                        double concMaxS = 0;
                        accGradConc = "";

                        //По ТЗ FIELD-104: вывести границы из Эталонов единиц
                        if (comp.PassportConcs.Count > 0) //Паспортные данные берем из Эталонов единиц                        
                        {
                            concMinS = comp.PassportConcs.Min();
                            concMaxS = comp.PassportConcs.Max();
                            concMin = concMinS.ToString();
                            concMax = concMaxS.ToString();

                            if (!(concMinS <= item.ConcSt && item.ConcSt <= concMaxS))
                            {
                                concStyle = CellStyle.Important;
                                acceptability = Resources.CommonUnacceptable;
                            }
                        }                                              
                    }

                    // Every cell of an even-indexed component gets a leading space.
                    name = (i % 2 == 0 ? " " : string.Empty) + name;
                    units = (i % 2 == 0 ? " " : string.Empty) + units;
                    aizm = (i % 2 == 0 ? " " : string.Empty) + aizm;
                    aaspn = (i % 2 == 0 ? " " : string.Empty) + aaspn;
                    accuracy = (i % 2 == 0 ? " " : string.Empty) + accuracy;
                    normative = (i % 2 == 0 ? " " : string.Empty) + normative;
                    concMin = (i % 2 == 0 ? " " : string.Empty) + concMin;
                    concMax = (i % 2 == 0 ? " " : string.Empty) + concMax;
                    accGradConc = (i % 2 == 0 ? " " : string.Empty) + accGradConc;
                    acceptability = (i % 2 == 0 ? " " : string.Empty) + acceptability;

                    cGradStyle = CellStyle.Default;
                    rangeStyle = CellStyle.Default;

                    // Trim removes that leading space before the text is matched against the
                    // resource strings.
                    if (acceptability.Trim().Contains(Resources.CommonUnacceptable))
                        cGradStyle = CellStyle.Important;

                    if (acceptability.Trim().Contains(Resources.Gost34723NonControled))
                        uncontrolled = true;

                    //Выход значения Сгр за пределы границ измерений
                    if (!(item.CGrad >= item.RangeCgradCpasp[0] && (item.CGrad <= item.RangeCgradCpasp[1])))
                    {
                        rangeStyle = CellStyle.Important;
                    }

                    result.Table.Add(new Cells
                    {
                        new Cell(name, "R"),
                        new Cell(units, "R"),
                        new Cell(aizm, "R"),
                        new Cell(aaspn, concStyle, "R"),
                        new Cell(accuracy, "R"),
                        new Cell(normative, "R"),
                        new Cell(concMin, "R"),
                        new Cell(concMax, "R"),
                        new Cell(accGradConc, rangeStyle, "R"),
                        new Cell(acceptability, cGradStyle, "R")
                    });
                }
                i++;
            }

            // A single note is added after the table if any row was uncontrolled.
            if(uncontrolled)
                result.Messages.AddCell(Resources.Mi2024Uncontrolled, "R");

            return result;
        }

        /// <summary>
        /// Any string that contains "nan" in any letter case becomes empty, so "NaN" gives "". A
        /// null argument throws, because ToLower is called on it.
        /// </summary>
        public static string NanCheck(string str)
        {
            if(str.ToLower().Contains("nan"))
                str = "";
            return str;
        }
        #endregion

        #region Таблица "Зависимость для расчета молярных долей компонентов по данным хроматографического анализа"
        /// <summary>
        /// Таблица "Зависимость для расчета молярных долей компонентов по данным хроматографического анализа"
        /// 
        /// Рассчитывается зависимость отношения площадей от молярной доли компонента в составе ГС.
        /// </summary>
        /// <returns>Таблица "Зависимость для расчета молярных долей компонентов по данным хроматографического анализа".</returns>
        private static ReportSubSection GetTableGradDependenciesReportTable(List<PeakShape> peaks, bool needBigTable, bool onlyControlled, bool needLongMessage)
        {
            // Lists the calibration equation of each component, one row per coefficient. It
            // optionally adds a chromatogram-number column and an external-standard column, and
            // can restrict the rows to controlled components.
            ReportSubSection result = new ReportSubSection
            {
                Id = TableGradDependenciesConst,
                Name = Resources.Mi2024TableGradDependencies, //Зависимость для расчета молярных долей компонентов по данным хроматографического анализа
                Style = TableStyle.CompactNoBackGroundColumns,
                GroupForColumns = new List<int> { 0, 1 },
                IsNumerableMessages = false
            };


            // The external-standard column appears only if some peak has a non-empty standard.
            // With onlyControlled, only controlled peaks count toward that.
            bool esSetted = peaks.Any(es => es.ExternalStandard != string.Empty);
            if (onlyControlled)
                esSetted = peaks.Any(es => es.ExternalStandard != string.Empty && (es.ControlToCalcK || es.ControlToCalcSulfurK));

            result.AddKeyAndSimpleHeader(ComponentConst, Resources.CommonComponent);
            result.AddKeyAndSimpleHeader(EquationConst, Resources.Mi2024TabGDEquation);



            if (needBigTable)
            {
                // The header is "#" followed by twenty &nbsp; entities.
                string symbols = "#" + string.Join("", Enumerable.Repeat("&nbsp;", 20).ToList());
                result.AddKeyAndSimpleHeader(ChromatogramConst, symbols);
                result.GroupForColumns.Add(2);
                result.GroupForColumns.Add(3);
            }

            if (esSetted)
            {
                result.AddKeyAndSimpleHeader(ExternalStandardConst, Resources.Mi2024TabGDExternalStandard);
                result.GroupForColumns.Add(2);
                result.GroupForColumns.Add(3);
            }


            var table = new ReportTable();
            // i advances once per displayed peak. Peaks skipped by onlyControlled do not advance
            // it, because the continue comes before i++.
            int i = 0;
            foreach (PeakShape p in peaks)
            {
                if (onlyControlled && p.ControlToCalcK == false && p.ControlToCalcSulfurK == false)
                    continue;

                // The first equation is used below to test whether all of the peak's coefficients
                // share one equation.
                string firstEquation = "";

                if (p.Coeffs.Count > 0)
                    firstEquation = p.Coeffs[0].Equation;

                // пропускаем формулы, содержащие "NaN"
                foreach (var coeff in p.Coeffs)
                {
                    if (coeff.Equation.ToLower().Contains("nan"))
                        continue;

                    string action = coeff.Equation;

                    // With NoEquation set, the row keeps the component name and has an empty
                    // equation cell.
                    if (p.NoEquation)
                        action = "";

                    string number = coeff.ChromNumber.ToString();
                    string es = p.ExternalStandard;

                    action = (i % 2 == 0 ? " " : string.Empty) + action;
                    number = (i % 2 == 0 ? " " : string.Empty) + number;
                    es = (i % 2 == 0 ? " " : string.Empty) + es;

                    Cells cells = new Cells
                    {
                        new Cell(coeff.Name, CellStyle.GreyBack, "R"),
                        new Cell(action, CellStyle.GreyBack, "R")
                    };

                    // Several cases decide the chromatogram number. With a single entry in
                    // CoeffsOnly or with ControlToCalcK set, even rows get a second leading space.
                    // A sulfur-control peak shows no number. If every coefficient has the first
                    // equation, for example two chromatograms with the same equation, the number
                    // is blanked as well.
                    if (needBigTable)
                    {
                        if (p.CoeffsOnly.Count <= 1 || p.ControlToCalcK)
                            number = (i % 2 == 0 ? " " : string.Empty) + number;

                        if (p.ControlToCalcSulfurK)
                            number = (i % 2 == 0 ? " " : string.Empty);


                        if (p.Coeffs.All(e => e.Equation == firstEquation))
                            number = (i % 2 == 0 ? " " : string.Empty);
                        cells.AddCell(number, CellStyle.GreyBack, "R");
                    }

                    // The external-standard cell is added only when that column exists, so every
                    // row has as many cells as there are headers.
                    if (esSetted)
                    {
                        cells.AddCell(es, CellStyle.Default, "R");
                    }

                    table.Add(cells);
                }
                i++;
            }
            result.Table = table;

            // needLongMessage chooses which of the two notes explaining the equation's symbols is
            // added.
            if (needLongMessage)
                result.Messages.AddCell(Resources.Mi2024TabGDMessageXSSS, "R");
            else
                result.Messages.AddCell(Resources.Mi2024TabGDMessageX, "R");

            if (onlyControlled)
                result.Messages.AddCell(Resources.Mi2024TabGDMessageNoCalcChroms, CellStyle.Error, "R");

            // With no rows the method returns null, and the messages added above are dropped with
            // the subsection.
            if (result.Table.Count == 0)
                return null;

            return result;
        }
        #endregion

    }
}
