/*
 * Builds two report sub-sections for the MI 2023 method: a table of calibration coefficients per
 * component across the calibration chromatograms, and a table of resolution checks for peak pairs.
 * Both take a format string and a shared NoteCheck, and they set its NeedMessage flag when a
 * component fails a check so the caller can react. The calibration table reads the acceptability
 * already stored on each peak. It only overrides that to unacceptable for components with fewer
 * than three coefficients. The resolution report filters and mutates the peak list it is given,
 * and returns null when nothing is left to show.
 */
using Welnovel.Analytic31.Combine.Properties;

namespace Welnovel.Analytic31.Combine.Calculations
{
    using System;
    using System.Linq;
    using ReportHelper;
    using System.Collections.Generic;

    /// <summary>
    ///     добавленные расчеты для метода МИ 2023
    /// </summary>
    public partial class MI_313939_31_665_2023
    {
        /// <summary>
        /// Формирование таблицы по результату расчета
        /// </summary>
        /// <param name="peaks">Все пики всех хроматограм</param>
        /// <param name="gCh">Только градуировочные хроматограммы</param>
        private static ReportSubSection GetCalibrationCoefsReportTable(List<PeakShape> peaks,
            List<Chromatogram.Model.Chromatogram> gCh, string round, NoteCheck needMessage)
        {
            // Columns run as component, one per calibration chromatogram, average, range,
            // normative and acceptability, so n chromatograms give n + 5 columns; the group list
            // starts with the fixed indexes and the loop below adds 2..n+1.
            var res = new ReportSubSection
            {
                Id = CalibrationCoefsConst,
                Name = Resources.Mi2024TableAcceptGradCoeffs,
                Style = TableStyle.Borders,
                SimpleHeaders = new List<string>(),
                AdditionalHeaders = new List<string>(),
                GroupForColumns = new List<int>() { 0, 1, gCh.Count + 2, gCh.Count + 3, gCh.Count + 4 },
                Table = new ReportTable {},
                IsNumerableMessages = false
            };

            // Names of components with fewer than three coefficients, gathered for the summary
            // message.
            var noComp = new List<string>();
            // Counts only the peaks that are actually shown; its parity drives the space prefix
            // further down.
            var color = 0;

            for (var i = 0; i < gCh.Count; i++)
            {
                res.GroupForColumns.Add(i+2);
            }

            res.AdditionalHeaders.Add(Resources.CommonComponent);
            // n + 1 copies put the chromatogram columns and the average column under one shared
            // upper header.
            res.AdditionalHeaders.AddRange(Enumerable.Repeat(Resources.Mi2024TabAGCGradCoeffK, gCh.Count + 1));
            res.AdditionalHeaders.Add(Resources.Mi2024TabAGCRange);
            res.AdditionalHeaders.Add(Resources.Mi2024TabAGCNormative);
            res.AdditionalHeaders.Add(Resources.CommonAcceptability);

            res.AddKeyAndSimpleHeader(ComponentConst, Resources.CommonComponent);
            for (var i = 0; i < gCh.Count; i++)
            {
                res.AddKeyAndSimpleHeader(ChromatogramConst + i, "#" + gCh[i].Number);
            }
            res.AddKeyAndSimpleHeader(KaverageConst, Resources.CommonAverage2);
            res.AddKeyAndSimpleHeader(CalibrationFactorRangeConst, Resources.Mi2024TabAGCRange);
            res.AddKeyAndSimpleHeader(NormativeConst, Resources.Mi2024TabAGCNormative);
            res.AddKeyAndSimpleHeader(AcceptabilityConst, Resources.CommonAcceptability);

            // Any format other than "R" has its first letter swapped for exponential notation,
            // e.g. "F3" becomes "E3"; Replace changes every occurrence of that letter, not just
            // the first.
            var newRound = round;
            if (round != "R")
            {
                newRound = round.Replace(round[0].ToString(), "E");
            }
            foreach (var peak in peaks)
            {
                // Peaks not marked for calibration, or with no average coefficient, produce no
                // rows and don't advance color.
                if (!peak.ControlToCalcK || double.IsNaN(peak.KAver)) continue;


                // The peak is still shown, but its acceptability is forced to unacceptable before
                // the rows below read it.
                if (peak.Coeffs.Count < 3)
                {
                    noComp.Add(peak.Name);
                    peak.AcceptabilityGrad = Resources.CommonUnacceptable;
                }

                foreach (var coeffGrad in peak.Coeffs)
                {
                    var cells = new Cells(
                    new Cell(coeffGrad.Name, CellStyle.Tile, "R"));

                    // Cells follow chromatogram Number order, and a chromatogram with no
                    // coefficient for this peak gets an empty cell.
                    foreach (var chromNum in from gChrom in gCh.ToList() orderby gChrom.Number select gChrom)
                    {
                        // The lookup spans all of the peak's coefficients, so every row of one
                        // peak gets the same values here and rows differ only in their first cell.
                        var coefGr = peak.Coeffs.FirstOrDefault(n => n.ChromNumber == chromNum.Number);
                        if (coefGr == null)
                        {
                            cells.AddCell("", "R");
                        }
                        else
                        {
                            cells.AddCell(coefGr.K, newRound);
                        }
                    }
                    var kaver = peak.KAver.ToString(newRound);
                    // Range and normative are rounded to two digits through DeltaValueRounded,
                    // unless the raw "R" format is requested below.
                    var rangeGrad = new DeltaValueRounded(peak.RangeGrad, peak.RangeGrad, 2).ValueString;
                    var normativeGrad =
                        new DeltaValueRounded(peak.NormativeGrad, peak.NormativeGrad, 2).ValueString;


                    if (round == "R")
                    {
                        rangeGrad = peak.RangeGrad.ToString();
                        normativeGrad = peak.NormativeGrad.ToString();
                    }

                    var accep = peak.AcceptabilityGrad;


                    var cellStyle = CellStyle.Measurement;
                    // An unacceptable result marks the range and acceptability cells as bad;
                    // average and normative keep the measurement style.
                    if (accep == Resources.CommonUnacceptable)
                    {
                        cellStyle = CellStyle.BadResult;
                    }

                    // Even-positioned peaks get a leading space: the first included peak (color 0)
                    // shows " 1.23" and the second shows "1.23", so equal texts of neighbouring
                    // peaks stay distinct strings.
                    kaver = (color % 2 == 0 ? " " : string.Empty) + kaver;
                    rangeGrad = (color % 2 == 0 ? " " : string.Empty) + rangeGrad;
                    normativeGrad = (color % 2 == 0 ? " " : string.Empty) + normativeGrad;
                    accep = (color % 2 == 0 ? " " : string.Empty) + accep;


                    cells.AddCell(kaver, CellStyle.Measurement, "R");
                    cells.AddCell(rangeGrad, cellStyle, "R");
                    cells.AddCell(normativeGrad, CellStyle.Measurement, "R");
                    cells.AddCell(accep, cellStyle, "R");

                    res.Table.Add(cells);
                }
                color++;
            }

            if (noComp.Count > 0)
            {
                needMessage.NeedMessage = true;
                // Distinct keeps a name from appearing twice in the message.
                res.Messages.AddCell(string.Format(Resources.Mi2024TabAGCLess3MeasurementsMessage, string.Join(", ", noComp.Distinct())), "R");
            }

            // An empty table gets a no-components notice instead of the explanatory footnote.
            if (res.Table.Count == 0)
            {
                res.Messages.AddCell(Resources.Mi2024TabAGCNoComps, CellStyle.HighlightRow, "R");
            }
            else
            {
                res.Messages.AddCell(Resources.Mi2024TabAGCUpMessage, CellStyle.HighlightRow, "R");
            }

            return res;
        }


        /// <summary>
        /// отчет разделение пиков
        /// </summary>
        private static ReportSubSection MiPeakResolutionReport(List<PeakShape> peakResolutionWrapper,
            string round, NoteCheck needMessage)
        {
            var res = new ReportSubSection
            {
                Id = PeakResolutionConst,
                Name = Resources.Mi2024Resolution,
                Style = TableStyle.Borders,
                Table = new ReportTable(),
            };
            res.AddKeyAndSimpleHeader(ComponentsConst, Resources.Gost34723Components);
            res.AddKeyAndSimpleHeader(ResolutionConst, Resources.CommonResolution);
            res.AddKeyAndSimpleHeader(ResolutionNormativeConst, Resources.Mi2024ResolutionNorm);
            res.AddKeyAndSimpleHeader(AcceptabilityConst, Resources.CommonAcceptability);

            // Peaks with NaN resolution are removed from the caller's own list; the ToList
            // snapshot keeps the list from being modified while it is enumerated.
            foreach (var peak in peakResolutionWrapper.Where(x => double.IsNaN(x.Resolution)).ToList())
            {
                peakResolutionWrapper.Remove(peak);
            }

            foreach (var peak in peakResolutionWrapper)
            {
                // The absolute value is written back onto the peak, so later users see it without
                // its sign.
                peak.Resolution = Math.Abs(peak.Resolution);
                var res2 = 1d;
                // Peaks flagged for the sulfur coefficient need a resolution of at least 2 instead
                // of 1.
                if (peak.ControlToCalcSulfurK)
                {
                    res2 = 2;
                }
                var accep = Resources.CommonAcceptable;
                // The comparison uses the value rounded to one decimal: 1.96 becomes 2.0 and
                // passes a threshold of 2, while 0.94 becomes 0.9 and fails a threshold of 1.
                if (Math.Round(peak.Resolution, 1) < res2)
                {
                    needMessage.NeedMessage = true;
                    accep = Resources.CommonUnacceptable;
                }

                res.Table.Add(new Cells(
                    new Cell(peak.Name + " - " + peak.Name2, "R"),
                    new Cell(peak.Resolution, "F1"),
                    new Cell(res2, "F1"),
                    new Cell(accep, round)
                ));

            }
            // Returns null rather than an empty section when no peak pair remains.
            return res.Table.Count > 0 ? res : null;
        }
    }
}
