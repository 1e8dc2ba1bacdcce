/*
 * Turns detailed hydrocarbon analysis peaks into report content grouped by component group.
 * GetResultGroupsPeaksTable flattens peak wrappers, taken from grouped peaks or from every
 * parallel chromatogram, into PeaksForReport rows with formatted values, a sort rank and
 * uniqueness flags. GetPeaksByGroupsTable lays such rows out as a table section, with one layout
 * for a single chromatogram and another for several. GetResultOxygenatesTable builds oxygenate
 * rows plus a closing total row. The two peak methods share the SortNumber rank on peaks and the
 * IsUnique flag, and ParseTime turns formatted time strings back into numbers for ordering.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Welnovel.ReportHelper;
using Welnovel.Analytic31.Combine;
using Welnovel.Chromatogram.Model;
using Welnovel.Controls.Common;
using Welnovel.Analytic31.DataProcess;
using Welnovel.Analytic31.Combine.Base;
using System.Diagnostics.Contracts;
using Welnovel.Analytic31.Combine.Calculations;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public static partial class Dha
    {
        /// <summary>
        /// Builds the peaks-by-group section from result.GroupPeaksForReport and
        /// result.ReportChroms. With one chromatogram it also rewrites result.GroupPeaksForReport,
        /// replacing the list with a regrouped one whose Group texts are localized in place.
        /// </summary>
        private static Welnovel.ReportHelper.ReportSubSection GetPeaksByGroupsTable(ReportObjectDha result, string round)
        {
            ReportSubSection table = new ReportSubSection
            {
                Id = "GrComp",
                Name = Properties.Resources.DhaPeaksGroups,
                Style = TableStyle.Light1HeaderZebra,
                SimpleHeaders = new List<string>(),
                AdditionalHeaders = new List<string>(),
                IsNumerableMessages = false,
                Table = new ReportTable()
            };

            table.AdditionalHeaders.Add(Properties.Resources.CommonGroup);
            table.AdditionalHeaders.Add(Properties.Resources.CommonTime);
            table.AdditionalHeaders.Add(Properties.Resources.CommonComponent);

            // AdditionalHeaders is a top band over three blocks of N columns each, where N is
            // ReportChroms.Count. With N = 2 it reads Group, Time, Component, Mass, Mass, Volume,
            // Volume, Molar, Molar.
            table.AdditionalHeaders.AddRange(Enumerable.Repeat<string>(Properties.Resources.DhaMassPerc, result.ReportChroms.Count));

            table.AdditionalHeaders.AddRange(Enumerable.Repeat<string>(Properties.Resources.DhaVolumePerc, result.ReportChroms.Count));

            table.AdditionalHeaders.AddRange(Enumerable.Repeat<string>(Properties.Resources.DhaMolarPerc, result.ReportChroms.Count));

            table.SimpleHeaders.Add(Properties.Resources.CommonGroup);
            table.SimpleHeaders.Add(Properties.Resources.CommonTime);
            table.SimpleHeaders.Add(Properties.Resources.CommonComponent);

            // With several chromatograms the lower header row names each chromatogram by number
            // under every block, so "#1", "#2" appears three times. With one chromatogram, the
            // three percentage captions are used instead.
            if (result.ReportChroms.Count > 1)
            {
                table.SimpleHeaders.AddRange(result.ReportChroms.Select<ChromatogramsForReport, string>((ChromatogramsForReport c) => "#" + c.ChromatogramNumber).ToList<string>());

                table.SimpleHeaders.AddRange(result.ReportChroms.Select<ChromatogramsForReport, string>((ChromatogramsForReport c) => "#" + c.ChromatogramNumber).ToList<string>());

                table.SimpleHeaders.AddRange(result.ReportChroms.Select<ChromatogramsForReport, string>((ChromatogramsForReport c) => "#" + c.ChromatogramNumber).ToList<string>());
            }
            else
            {
                table.SimpleHeaders.Add(Properties.Resources.DhaMassPerc);
                table.SimpleHeaders.Add(Properties.Resources.DhaVolumePerc);
                table.SimpleHeaders.Add(Properties.Resources.DhaMolarPerc);

            }
            // These stay empty here and are handed unchanged to HelpingPeaksByGroupsTable on every
            // call.
            string cn = "";
            string date = "";
            string cnChrom = "";

            if (result.ReportChroms.Count > 1)
            {
                // Ranks follow group text: paraffins 1, isoparaffins 2, aromatics 3, naphtenes 4,
                // olefins 5, oxygenates 6, not identified 7. The checks are separate ifs, so when
                // a group text matches more than one, the last match sets the rank. A peak
                // matching none keeps the SortNumber it already had, which is 8 when the source
                // value was null.
                foreach (PeaksForReport p in result.GroupPeaksForReport)
                {
                    if (p.Group == Properties.Resources.DhaParaffins)
                        p.SortNumber = 1;
                    if (p.Group.Contains(Properties.Resources.DhaIsoparaffins))
                        p.SortNumber = 2;
                    if (p.Group.Contains(Properties.Resources.DhaAromatics))
                        p.SortNumber = 3;
                    if (p.Group.Contains(Properties.Resources.DhaNaphtenes))
                        p.SortNumber = 4;
                    if (p.Group.Contains(Properties.Resources.DhaOlefins))
                        p.SortNumber = 5;
                    if (p.Group.Contains(Properties.Resources.DhaOxygenates))
                        p.SortNumber = 6;
                    if (p.Group.Contains(Properties.Resources.DhaNotIdentified))
                        p.SortNumber = 7;
                }
                // Rows are ordered by rank, then by retention time. An empty time parses to NaN,
                // and the default double comparer places NaN before every number, so rows without
                // a time come first within their rank.
                List<PeaksForReport> k = result.GroupPeaksForReport
                    .OrderBy(t => t.SortNumber)
                    .ThenBy(t => ParseTime(t.Time)).ToList();

                // Identified peaks are bundled by component name. Each bundle holds that
                // component's rows from all chromatograms, and bundles keep the rank-then-time
                // order of their first row.
                var peaks = k.Where(n => !n.Group.Contains(Properties.Resources.DhaNotIdentified)).ToList().GroupBy(n => n.Name).ToList();

                // Not-identified peaks have no usable name, so they are bundled by parsed
                // retention time instead. Peaks at the same time in different chromatograms land
                // in one bundle.
                var unique1 = k.Where(n => n.Group.Contains(Properties.Resources.DhaNotIdentified)).OrderBy(n => ParseTime(n.Time)).ThenBy(n => ParseTime(n.Time)).ToList().GroupBy(n => ParseTime(n.Time));

                foreach (var p in peaks)
                {
                    // The helper receives the full sorted list k and a name key. The final false
                    // marks the key as a component name.
                    HelpingPeaksByGroupsTable(result, table, k, cn, date, cnChrom, p.Key, false);

                }

                foreach (var n in unique1)
                {
                    // Here the key is the numeric time turned back into text with the current
                    // culture, and true marks it as a time key. An empty time yields the text of
                    // NaN.
                    HelpingPeaksByGroupsTable(result, table, k, cn, date, cnChrom, n.Key.ToString(), true);

                }

            }
            else
            {
                // With a single chromatogram, peaks are bucketed by group and each bucket is
                // emitted in turn. The output order is paraffins, isoparaffins, naphtenes,
                // aromatics, olefins, oxygenates, then the rest. That order differs from the
                // multi-chromatogram ranking, where aromatics come before naphtenes.
                List<PeaksForReport> parafs = new List<PeaksForReport>();
                List<PeaksForReport> isoparafs = new List<PeaksForReport>();
                List<PeaksForReport> onaft = new List<PeaksForReport>();
                List<PeaksForReport> aromat = new List<PeaksForReport>();
                List<PeaksForReport> oxygenat = new List<PeaksForReport>();
                List<PeaksForReport> naphtenes = new List<PeaksForReport>();
                List<PeaksForReport> unknownGroup = new List<PeaksForReport>();

                foreach (PeaksForReport p in result.GroupPeaksForReport)
                {
                    // A peak matches on either the internal group constant or its localized text.
                    // The else-if chain puts it only in the first bucket it matches, checked in
                    // the order paraffins, isoparaffins, olefins, aromatics, oxygenates,
                    // naphtenes.
                    if (p.Group.Contains(GroupParaffins) | p.Group.Contains(Properties.Resources.DhaParaffins))
                    {
                        // Swaps the internal group constant for its localized text while keeping
                        // the rest, such as the carbon-number suffix. A text that already holds
                        // the localized form is left unchanged.
                        p.Group = p.Group.Replace(GroupParaffins, Properties.Resources.DhaParaffins);
                        parafs.Add(p);
                    }
                    else if (p.Group.Contains(GroupIsoparaffins) | p.Group.Contains(Properties.Resources.DhaIsoparaffins))
                    {
                        p.Group = p.Group.Replace(GroupIsoparaffins, Properties.Resources.DhaIsoparaffins);
                        isoparafs.Add(p);
                    }
                    else if (p.Group.Contains(GroupOlefins) | p.Group.Contains(Properties.Resources.DhaOlefins))
                    {
                        p.Group = p.Group.Replace(GroupOlefins, Properties.Resources.DhaOlefins);
                        onaft.Add(p);
                    }
                    else if (p.Group.Contains(GroupAromatics) | p.Group.Contains(Properties.Resources.DhaAromatics))
                    {
                        p.Group = p.Group.Replace(GroupAromatics, Properties.Resources.DhaAromatics);
                        aromat.Add(p);
                    }
                    else if (p.Group.Contains(GroupOxygenates) | p.Group.Contains(Properties.Resources.DhaOxygenates))
                    {
                        p.Group = p.Group.Replace(GroupOxygenates, Properties.Resources.DhaOxygenates);
                        oxygenat.Add(p);
                    }
                    else if (p.Group.Contains(GroupNaphtenes) | p.Group.Contains(Properties.Resources.DhaNaphtenes))
                    {
                        p.Group = p.Group.Replace(GroupNaphtenes, Properties.Resources.DhaNaphtenes);
                        naphtenes.Add(p);
                    }
                    else
                    {
                        unknownGroup.Add(p);
                    }
                    // Every bucket is re-sorted by time after each peak, so all buckets end up
                    // time-ordered. OrderBy is stable, so peaks with equal times keep their
                    // arrival order.
                    parafs = parafs.OrderBy(t => ParseTime(t.Time)).ToList();
                    isoparafs = isoparafs.OrderBy(t => ParseTime(t.Time)).ToList();
                    naphtenes = naphtenes.OrderBy(t => ParseTime(t.Time)).ToList();
                    aromat = aromat.OrderBy(t => ParseTime(t.Time)).ToList();
                    onaft = onaft.OrderBy(t => ParseTime(t.Time)).ToList();
                    oxygenat = oxygenat.OrderBy(t => ParseTime(t.Time)).ToList();
                    unknownGroup = unknownGroup.OrderBy(t => ParseTime(t.Time)).ToList();
                }
                {
                    var approvedPeaks = new List<PeaksForReport>();

                    approvedPeaks.AddRange(parafs);
                    approvedPeaks.AddRange(isoparafs);
                    approvedPeaks.AddRange(naphtenes);
                    approvedPeaks.AddRange(aromat);
                    approvedPeaks.AddRange(onaft);
                    approvedPeaks.AddRange(oxygenat);
                    approvedPeaks.AddRange(unknownGroup);

                    // Later readers of result.GroupPeaksForReport see this regrouped order and the
                    // localized group texts.
                    result.GroupPeaksForReport = approvedPeaks;

                    foreach (PeaksForReport p in result.GroupPeaksForReport)
                    {
                        string cr = p.Group;

                        // One row per peak, holding group, time, name and the three percentages
                        // formatted with round. A peak flagged as not unique has its name struck
                        // out.
                        table.Table.Add(new Cells(new[]
                        {
                            new Cell(cr, "R"),
                            new Cell(p.Time, "R"),
                            ((!p.IsUnique)) ? new Cell(p.Name, CellStyle.Strikeout, "R") : new Cell(p.Name, "R"),
                            new Cell(p.Mass, round),
                           new Cell(p.Volume, round),
                           new Cell(p.Molar, round),
                        }));
                    }
                }
            }
            // RepeatedPeaksMessage is split on '|' into separate message lines. An empty message
            // still yields one empty line, and two adjacent separators yield an empty line between
            // them.
            foreach (string st in result.RepeatedPeaksMessage.Split('|'))
            {
                table.Messages.AddCell(st, "R");
            }
            return table;
        }

        private static double ParseTime(string time)
        {
            return time == "" ? double.NaN : Convert.ToDouble(time);
        }

        /// <summary>
        /// Collects peaks from res.Chromatogram whose group equals the localized oxygenates text,
        /// which is a different check from the internal constants used elsewhere in this class.
        /// </summary>
        private static List<OxygenatesTable> GetResultOxygenatesTable(DhaResults res, string round)
        {
            var cells = new List<OxygenatesTable>();
            foreach (DhaAveragePeakWrapper peak in res.Chromatogram.Peaks)
            {
                if (peak.ComponentGroupStr == Properties.Resources.DhaOxygenates)
                {
                    // Oxygen mass is share times mass percent. For example, a share of 0.2 and a
                    // mass of 5 give 1.0. If either is null it becomes NaN, so the product is NaN
                    // too. The oxygen mass text is formatted directly, without the "-" placeholder
                    // the other outputs use.
                    cells.Add(new OxygenatesTable
                    {
                        Name = (String.IsNullOrEmpty(peak.Name)) ? "-" : peak.Name,
                        MassPerc = peak.MassPerc.IsNull() ? double.NaN : peak.MassPerc,
                        OxygenShare = peak.ComponentOxygen.IsNull() ? double.NaN : peak.ComponentOxygen,
                        OxygenMass = (peak.ComponentOxygen.IsNull() ? double.NaN : peak.ComponentOxygen) * (peak.MassPerc.IsNull() ? double.NaN : peak.MassPerc),
                        MassPercOutput = (double.IsNaN(peak.MassPerc) | peak.MassPerc.IsNull()) ? "-" : peak.MassPerc.ToString(round),
                        OxygenShareOutput = (double.IsNaN(peak.ComponentOxygen) | peak.ComponentOxygen.IsNull()) ? "-" : peak.ComponentOxygen.ToString(round),
                        OxygenMassOutput = ((peak.ComponentOxygen.IsNull() ? double.NaN : peak.ComponentOxygen) * (peak.MassPerc.IsNull() ? double.NaN : peak.MassPerc)).ToString(round)
                    });
                }
            }
            // The total row sums mass and oxygen mass over the rows above. Because double sums
            // carry NaN through, a single missing value makes that total NaN. OxygenShare is left
            // at its default on this row.
            cells.Add(new OxygenatesTable
            {
                Name = Properties.Resources.DhaTotal_Result,
                MassPerc = cells.Sum(m => m.MassPerc),
                MassPercOutput = cells.Sum(m => m.MassPerc).ToString(round),
                OxygenMass = cells.Sum(m => m.OxygenMass),
                OxygenMassOutput = cells.Sum(m => m.OxygenMass).ToString(round),
            });
            return cells;
        }
        /// <summary>
        /// Builds one PeaksForReport per peak. It also appends the names of non-unique averaged
        /// peaks to the caller's repeatPeaksStr, and because nothing checks for names already
        /// there, repeated calls can add duplicates.
        /// </summary>
        private static List<PeaksForReport> GetResultGroupsPeaksTable(DhaResults res, DhaChromatogramWrapper[] parallelChromatograms, string round, List<string> repeatPeaksStr)
        {
            var peaksList = new List<PeaksForReport>();
            // Pre-grouped peaks are used when present, with ChromNum "-" and no Date. Otherwise
            // every peak of every parallel chromatogram becomes its own row, tagged with that
            // chromatogram's date and number.
            if (res.GroupedPeaks != null)
            {
                foreach (DhaPeakWrapper peak in res.GroupedPeaks)
                {
                    // The rank is written onto the wrapper itself, matched by equality against the
                    // internal group constants. A wrapper whose group matches none keeps whatever
                    // SortNumber it had.
                    if (peak.ComponentGroupStr == GroupParaffins)
                        peak.SortNumber = 1;
                    if (peak.ComponentGroupStr == GroupIsoparaffins)
                        peak.SortNumber = 2;
                    if (peak.ComponentGroupStr == GroupAromatics)
                        peak.SortNumber = 3;
                    if (peak.ComponentGroupStr == GroupNaphtenes)
                        peak.SortNumber = 4;
                    if (peak.ComponentGroupStr == GroupOlefins)
                        peak.SortNumber = 5;
                    if (peak.ComponentGroupStr == GroupOxygenates)
                        peak.SortNumber = 6;
                    if (peak.ComponentGroupStr == Properties.Resources.DhaNotIdentified)
                        peak.SortNumber = 7;

                    // The label is group plus " C" plus carbon number. For example, group "X" with
                    // carbon number "7" gives "X C7", and with both missing it is just " C".
                    string cr = (string.IsNullOrEmpty(peak.ComponentGroupStr) ? "" : peak.ComponentGroupStr) + " C" + (string.IsNullOrEmpty(peak.ComponentCnStr) ? "" : peak.ComponentCnStr);

                    peaksList.Add(new PeaksForReport
                    {
                        Group = cr,
                        ComponentCn = peak.ComponentCn,
                        Time = (double.IsNaN(peak.Time) | peak.Time.IsNull()) ? "" : peak.Time.Round(round),
                        Name = (string.IsNullOrEmpty(peak.Name)) ? "" : peak.Name,
                        Mass = peak.MassPerc.IsNull() ? double.NaN : peak.MassPerc,
                        Volume = peak.VolumePerc.IsNull() ? double.NaN : peak.VolumePerc,
                        Molar = peak.MolarPerc.IsNull() ? double.NaN : peak.MolarPerc,
                        MassOutput = (double.IsNaN(peak.MassPerc) | peak.MassPerc.IsNull()) ? "-" : peak.MassPerc.ToString(round),
                        VolumeOutput = (double.IsNaN(peak.VolumePerc) | peak.VolumePerc.IsNull()) ? "-" : peak.VolumePerc.ToString(round),
                        MolarOutput = (double.IsNaN(peak.MolarPerc) | peak.MolarPerc.IsNull()) ? "-" : peak.MolarPerc.ToString(round),
                        ChromNum = "-",
                        IsUnique = peak.IsUnique.IsNull() || peak.IsUnique,
                        SortNumber = peak.SortNumber.IsNull() ? 8 : peak.SortNumber,
                        IsAttached = peak.IsComponentAttached.IsNull() || peak.IsComponentAttached
                    });
                }
            }
            else
            {
                // With no pre-grouped peaks, parallelChromatograms must be non-null here.
                foreach (DhaChromatogramWrapper chr in parallelChromatograms)
                {
                    foreach (DhaPeakWrapper peak in chr.Peaks)
                    {
                        if (peak.ComponentGroupStr == GroupParaffins)
                            peak.SortNumber = 1;
                        if (peak.ComponentGroupStr == GroupIsoparaffins)
                            peak.SortNumber = 2;
                        if (peak.ComponentGroupStr == GroupAromatics)
                            peak.SortNumber = 3;
                        if (peak.ComponentGroupStr == GroupNaphtenes)
                            peak.SortNumber = 4;
                        if (peak.ComponentGroupStr == GroupOlefins)
                            peak.SortNumber = 5;
                        if (peak.ComponentGroupStr == GroupOxygenates)
                            peak.SortNumber = 6;
                        if (peak.ComponentGroupStr == Properties.Resources.DhaNotIdentified)
                            peak.SortNumber = 7;

                        // The invariant-culture date text has its dots replaced by slashes. The
                        // invariant format already uses slashes, so this only affects any dots it
                        // might contain.
                        var date = chr.SamplingDate.ToString(CultureInfo.InvariantCulture);
                        date = date.Replace('.', '/');

                        string cr = (string.IsNullOrEmpty(peak.ComponentGroupStr) ? "" : peak.ComponentGroupStr) + " C" + (string.IsNullOrEmpty(peak.ComponentCnStr) ? "" : peak.ComponentCnStr);

                        peaksList.Add(new PeaksForReport
                        {
                            Group = cr,
                            ComponentCn = peak.ComponentCn,
                            Time = (double.IsNaN(peak.Time) | peak.Time.IsNull()) ? "" : peak.Time.Round(round),
                            Name = (string.IsNullOrEmpty(peak.Name)) ? "" : peak.Name,
                            Mass = peak.MassPerc.IsNull() ? double.NaN : peak.MassPerc,
                            Volume = peak.VolumePerc.IsNull() ? double.NaN : peak.VolumePerc,
                            Molar = peak.MolarPerc.IsNull() ? double.NaN : peak.MolarPerc,
                            MassOutput = (double.IsNaN(peak.MassPerc) | peak.MassPerc.IsNull()) ? "-" : peak.MassPerc.ToString(round),
                            VolumeOutput = (double.IsNaN(peak.VolumePerc) | peak.VolumePerc.IsNull()) ? "-" : peak.VolumePerc.ToString(round),
                            MolarOutput = (double.IsNaN(peak.MolarPerc) | peak.MolarPerc.IsNull()) ? "-" : peak.MolarPerc.ToString(round),
                            Date = date,
                            ChromNum = (double.IsNaN(chr.Number) | chr.Number.IsNull()) ? "" : chr.Number.ToString(),
                            IsUnique = peak.IsUnique.IsNull() || peak.IsUnique,
                            SortNumber = peak.SortNumber.IsNull() ? 8 : peak.SortNumber,
                            IsAttached = peak.IsComponentAttached.IsNull() || peak.IsComponentAttached
                        });
                    }
                }

            }


            // If any row of a name is flagged not unique, every row with that name is flagged too.
            // For example, if "A" is unique in chromatogram 1 but not in chromatogram 2, both rows
            // end up not unique.
            var uniquePeaks = new List<string>();

            foreach (var n in peaksList)
            {
                if (n.IsUnique == false)
                {
                    uniquePeaks.Add(n.Name);
                }
            }

            foreach (var u in uniquePeaks)
            {
                foreach (PeaksForReport n in peaksList)
                    if (u == n.Name)
                        n.IsUnique = false;
            }

            // Rows are ordered by rank, then group label, then time. A time that fails TryParse,
            // such as an empty one, counts as 0, so it sorts first.
            var list = peaksList.OrderBy(s => s.SortNumber).ThenBy(g => g.Group).ThenBy(t =>
            {
                double chTime;
                double.TryParse(t.Time, out chTime);
                return chTime;
            });

            if (res.RepeatabilityGroupPeaks != null)
            {
                foreach (DhaAveragePeakWrapper p in res.RepeatabilityGroupPeaks)//компоненты, повторяющиеся в хроматограммах
                {
                    if (p.IsUnique == false)//уникальные мы сразу помечаем в PeaksForReport
                    {
                        repeatPeaksStr.Add(p.Name);
                    }
                }

                // Each row takes IsUnique from the averaged peaks with the same name, and the last
                // match wins. This can set a row back to unique after the name pass above. The
                // query is deferred, but the rows are shared objects, so these changes carry into
                // the returned list.
                foreach (PeaksForReport l in list)
                {
                    foreach (DhaAveragePeakWrapper p in res.RepeatabilityGroupPeaks)//компоненты, повторяющиеся в хроматограммах
                    {
                        if (l.Name == p.Name)
                            l.IsUnique = p.IsUnique;
                    }
                }
            }

            // Enumerating here re-runs the ordering. IsUnique is not a sort key, so the order
            // matches the one seen during the loop above.
            return list.ToList();
        }
    }
}
