/*
 * Builds three composition tables from a set of peaks: one sums MassPerc, one VolumePerc and one
 * MolarPerc. Each table has a row per distinct carbon-number string and a closing total row. Every
 * cell adds up the percentages of the peaks whose carbon number and group match that row and
 * column, rounds the sum to three decimals, and keeps a text copy formatted with the caller's
 * format string. Groups outside the fixed set of known headers go into a per-row OtherGroups list
 * instead of named columns. The three sections repeat one pattern and share only the sorted peak
 * list, the carbon-number list and the extra-group list worked out first; the tables come back in
 * mass, volume, molar order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Controls.Common;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public static partial class Dha
    {
        /// <summary>
        /// 测试烃族组成表方法
        /// </summary>
        /// <param name="groupedPeaks">已有的碳数,正构等烃类</param>
        /// <param name="round">输出精度</param>
        /// <returns></returns>
        private static List<List<PercTable>> GetResultPercTables(IEnumerable<DhaPeakWrapper> groupedPeaks, string round)
        {
            // The input is materialised once so it is enumerated a single time. Every later cell
            // query scans this list again, so the work grows as rows times columns times peaks.
            // Ordering by Name has no effect on which peaks are summed, only on the order in which
            // each sum adds them. A null groupedPeaks throws here from ToList.
            var tempList = groupedPeaks.ToList().OrderBy(g => g.Name).ToList();
            //需要显示的碳数
            List<string> nameList = new List<string>();
            // Collects every peak's carbon-number string, duplicates included; the duplicates are
            // removed below.
            foreach (var peak in tempList)
            {
                // ComponentCnStr is taken as stored, so two peaks whose strings differ in any way
                // end up in two separate rows.
                nameList.Add(peak.ComponentCnStr);
            }
            // The distinct carbon numbers become the row keys of all three tables, ordered by the
            // default string comparison, so they sort as text rather than as numbers. An empty
            // input gives no rows here, which leaves each table with only its total row.
            List<string> totalCarbon = nameList.Distinct().ToList(); totalCarbon.Sort();

            //列头
            List<string> totalHead = new List<string>();
            // Gathers the group names found on the peaks, leaving out the not-identified label,
            // which is added back once below together with the total label.
            foreach (var peak in tempList)
            {
                // The comparison is an exact string match against the resource text.
                if (peak.ComponentGroupStr != Analytic31.Combine.Properties.Resources.DhaNotIdentified)
                {
                    totalHead.Add(peak.ComponentGroupStr);
                }
            }
            // Both labels added here are also in haveHead, so they end up in allHead but are never
            // counted as extra groups.
            totalHead.Add(Analytic31.Combine.Properties.Resources.DhaNotIdentified);
            totalHead.Add(Analytic31.Combine.Properties.Resources.DhaTotal_Result);
            // Distinct and Sort give a sorted set of header names. Because Except keeps the order
            // of its first sequence, this sort fixes the order of the extra groups in every
            // OtherGroups list.
            List<string> allHead = totalHead.Distinct().ToList();
            allHead.Sort();
            //找出列头多余的组分数
            List<string> haveHead = new List<string>{
                Analytic31.Combine.Properties.Resources.DhaParaffins,
                Analytic31.Combine.Properties.Resources.DhaIsoparaffins,
                Analytic31.Combine.Properties.Resources.DhaAromatics,
                Analytic31.Combine.Properties.Resources.DhaNaphtenes,
                Analytic31.Combine.Properties.Resources.DhaOlefins,
                Analytic31.Combine.Properties.Resources.DhaOxygenates,
                Analytic31.Combine.Properties.Resources.DhaTotal_Result,
                Analytic31.Combine.Properties.Resources.DhaNotIdentified
            };
            // exceptList holds the group names found on peaks that are neither one of the seven
            // named groups nor the total label, compared by exact string. Example: peaks grouped
            // as the paraffins label and as some other label X yield exceptList = [X]. If every
            // peak carries a known label, the list is empty and no OtherGroups are built.
            var exceptList = allHead.Except(haveHead).ToList();

            // The three tables are filled independently. Each starts with one row per carbon
            // number in totalCarbon order and gets its total row appended after its per-carbon
            // loop.
            List<PercTable> mPercTable = new List<PercTable>();
            List<PercTable> volumePercTable = new List<PercTable>();
            List<PercTable> molarPercTable = new List<PercTable>();

            // Rows are separate PercTable objects in each table, so the mass, volume and molar
            // rows for one carbon number never share state.
            foreach (var cn in totalCarbon)
            {
                mPercTable.Add(new PercTable { Group = cn });
                volumePercTable.Add(new PercTable { Group = cn });
                molarPercTable.Add(new PercTable { Group = cn });
            }

            //质量分数
            #region 质量分数
            foreach (var mPt in mPercTable)
            {
                // Each cell keeps the peaks that match both this row's carbon number and one group
                // label, with & evaluating both comparisons. It then sums MassPerc and rounds to
                // three decimals with Math.Round's default midpoint-to-even rule. A combination
                // with no peaks sums to 0.
                mPt.Parafins = Math.Round(tempList.Where(g => g.ComponentCnStr == mPt.Group & g.ComponentGroupStr == Analytic31.Combine.Properties.Resources.DhaParaffins).Sum(g => g.MassPerc), 3);
                mPt.Isoparafins = Math.Round(tempList.Where(g => g.ComponentCnStr == mPt.Group & g.ComponentGroupStr == Analytic31.Combine.Properties.Resources.DhaIsoparaffins).Sum(g => g.MassPerc), 3);
                mPt.Aromatic = Math.Round(tempList.Where(g => g.ComponentCnStr == mPt.Group & g.ComponentGroupStr == Analytic31.Combine.Properties.Resources.DhaAromatics).Sum(g => g.MassPerc), 3);
                mPt.Naftenes = Math.Round(tempList.Where(g => g.ComponentCnStr == mPt.Group & g.ComponentGroupStr == Analytic31.Combine.Properties.Resources.DhaNaphtenes).Sum(g => g.MassPerc), 3);
                mPt.Olefins = Math.Round(tempList.Where(g => g.ComponentCnStr == mPt.Group & g.ComponentGroupStr == Analytic31.Combine.Properties.Resources.DhaOlefins).Sum(g => g.MassPerc), 3);
                mPt.Oxygenates = Math.Round(tempList.Where(g => g.ComponentCnStr == mPt.Group & g.ComponentGroupStr == Analytic31.Combine.Properties.Resources.DhaOxygenates).Sum(g => g.MassPerc), 3);
                mPt.NotIden = Math.Round(tempList.Where(g => g.ComponentCnStr == mPt.Group & g.ComponentGroupStr == Analytic31.Combine.Properties.Resources.DhaNotIdentified).Sum(g => g.MassPerc), 3);
                // Total filters on carbon number alone, so it also counts peaks in the extra
                // groups. It is rounded from the raw sum rather than built from the rounded cells,
                // so it can differ in the last place from their sum.
                mPt.Total = Math.Round(tempList.Where(g => g.ComponentCnStr == mPt.Group).Sum(g => g.MassPerc), 3);

                // The text copy uses the caller's round format; when IsZeroOrNan or IsNull reports
                // true, the integer 0 is formatted instead. Because rounding comes first, a sum of
                // 0.0004 becomes 0.000 and takes the zero branch, giving "0.00" for round "F2". A
                // sum of 1.23456 becomes 1.235 and prints "1.2350" with "F4".
                mPt.OutputParafins = mPt.Parafins.IsZeroOrNan() || mPt.Parafins.IsNull() ? 0.ToString(round) : mPt.Parafins.ToString(round);
                mPt.OutputIsoparafins = mPt.Isoparafins.IsZeroOrNan() || mPt.Isoparafins.IsNull() ? 0.ToString(round) : mPt.Isoparafins.ToString(round);
                mPt.OutputAromatic = mPt.Aromatic.IsZeroOrNan() || mPt.Aromatic.IsNull() ? 0.ToString(round) : mPt.Aromatic.ToString(round);
                mPt.OutputNaftenes = mPt.Naftenes.IsZeroOrNan() || mPt.Naftenes.IsNull() ? 0.ToString(round) : mPt.Naftenes.ToString(round);
                mPt.OutputOlefins = mPt.Olefins.IsZeroOrNan() || mPt.Olefins.IsNull() ? 0.ToString(round) : mPt.Olefins.ToString(round);
                mPt.OutputOxygenates = mPt.Oxygenates.IsZeroOrNan() || mPt.Oxygenates.IsNull() ? 0.ToString(round) : mPt.Oxygenates.ToString(round);
                mPt.OutputNotIden = mPt.NotIden.IsZeroOrNan() || mPt.NotIden.IsNull() ? 0.ToString(round) : mPt.NotIden.ToString(round);
                mPt.OutputTotal = mPt.Total.IsZeroOrNan() || mPt.Total.IsNull() ? 0.ToString(round) : mPt.Total.ToString(round);

                #region 特殊
                // Each row builds its own OtherGroups list, one entry per extra group in
                // exceptList order, so the same index means the same group in every row. With no
                // extra groups, OtherGroups is not assigned here.
                if (exceptList.Count > 0)
                {
                    mPt.OtherGroups = new List<OtherGroupsPercTable>();
                    foreach (var sn in exceptList)
                    {
                        // Value 0 and an empty OutputValue are placeholders; the loop just below
                        // overwrites both for every entry.
                        mPt.OtherGroups.Add(new OtherGroupsPercTable
                        {
                            GroupName = sn,
                            Value = 0,
                            OutputValue = ""
                        });
                    }
                    // This second pass fills the entries just created. The row's Group is captured
                    // by the lambda, so only peaks of this carbon number count.
                    foreach (var mptOg in mPt.OtherGroups)
                    {
                        // The extra-group cell uses the same filter, three-decimal rounding and
                        // zero fallback as the named columns, matching the entry's GroupName
                        // against the peak's group string.
                        mptOg.Value = Math.Round(tempList.Where(g => g.ComponentCnStr == mPt.Group & g.ComponentGroupStr == mptOg.GroupName).Sum(g => g.MassPerc), 3);
                        mptOg.OutputValue = mptOg.Value.IsZeroOrNan() || mptOg.Value.IsNull() ? 0.ToString(round) : mptOg.Value.ToString(round);
                    }
                }
                #endregion
            }
            // The total row is appended after the carbon-number loop, so it is always the last row
            // and that loop never touches it.
            mPercTable.Add(new PercTable { Group = Analytic31.Combine.Properties.Resources.DhaTotal_Result });
            // The scan matches rows by their Group text and fills only the one carrying the total
            // label, leaving the carbon-number rows as they are.
            foreach (var mPt in mPercTable)
            {
                if (mPt.Group == Analytic31.Combine.Properties.Resources.DhaTotal_Result)
                {
                    // Total-row cells drop the carbon-number filter and sum a whole group across
                    // all carbon numbers. Each is rounded from the raw sum, so it need not equal
                    // the sum of the rounded cells above. For example, two rows of 0.0004 each
                    // show 0.000, while the total shows 0.001.
                    mPt.Parafins = Math.Round(tempList.Where(g => g.ComponentGroupStr == Analytic31.Combine.Properties.Resources.DhaParaffins).Sum(g => g.MassPerc), 3);
                    mPt.Isoparafins = Math.Round(tempList.Where(g => g.ComponentGroupStr == Analytic31.Combine.Properties.Resources.DhaIsoparaffins).Sum(g => g.MassPerc), 3);
                    mPt.Aromatic = Math.Round(tempList.Where(g => g.ComponentGroupStr == Analytic31.Combine.Properties.Resources.DhaAromatics).Sum(g => g.MassPerc), 3);
                    mPt.Naftenes = Math.Round(tempList.Where(g => g.ComponentGroupStr == Analytic31.Combine.Properties.Resources.DhaNaphtenes).Sum(g => g.MassPerc), 3);
                    mPt.Olefins = Math.Round(tempList.Where(g => g.ComponentGroupStr == Analytic31.Combine.Properties.Resources.DhaOlefins).Sum(g => g.MassPerc), 3);
                    mPt.Oxygenates = Math.Round(tempList.Where(g => g.ComponentGroupStr == Analytic31.Combine.Properties.Resources.DhaOxygenates).Sum(g => g.MassPerc), 3);
                    mPt.NotIden = Math.Round(tempList.Where(g => g.ComponentGroupStr == Analytic31.Combine.Properties.Resources.DhaNotIdentified).Sum(g => g.MassPerc), 3);
                    // The grand total adds every peak's MassPerc whatever its group, so extra
                    // groups and not-identified peaks count; with no peaks it is 0.
                    mPt.Total = Math.Round(tempList.Sum(g => g.MassPerc), 3);

                    #region 特殊
                    // These are the same extra-group entries as in the carbon-number rows, in the
                    // same order, but summed over all carbon numbers so this row lines up with the
                    // others.
                    if (exceptList.Count > 0)
                    {
                        mPt.OtherGroups = new List<OtherGroupsPercTable>();
                        foreach (var sn in exceptList)
                        {
                            mPt.OtherGroups.Add(new OtherGroupsPercTable
                            {
                                GroupName = sn,
                                Value = 0,
                                OutputValue = ""
                            });
                        }
                        foreach (var mptOg in mPt.OtherGroups)
                        {
                            mptOg.Value = Math.Round(tempList.Where(g => g.ComponentGroupStr == mptOg.GroupName).Sum(g => g.MassPerc), 3);
                            mptOg.OutputValue = mptOg.Value.IsZeroOrNan() || mptOg.Value.IsNull() ? 0.ToString(round) : mptOg.Value.ToString(round);
                        }
                    }
                    #endregion

                    // Formatting happens after the extra groups in this row. The two steps read
                    // separate fields, so their order does not change the result.
                    mPt.OutputParafins = mPt.Parafins.IsZeroOrNan() || mPt.Parafins.IsNull() ? 0.ToString(round) : mPt.Parafins.ToString(round);
                    mPt.OutputIsoparafins = mPt.Isoparafins.IsZeroOrNan() || mPt.Isoparafins.IsNull() ? 0.ToString(round) : mPt.Isoparafins.ToString(round);
                    mPt.OutputAromatic = mPt.Aromatic.IsZeroOrNan() || mPt.Aromatic.IsNull() ? 0.ToString(round) : mPt.Aromatic.ToString(round);
                    mPt.OutputNaftenes = mPt.Naftenes.IsZeroOrNan() || mPt.Naftenes.IsNull() ? 0.ToString(round) : mPt.Naftenes.ToString(round);
                    mPt.OutputOlefins = mPt.Olefins.IsZeroOrNan() || mPt.Olefins.IsNull() ? 0.ToString(round) : mPt.Olefins.ToString(round);
                    mPt.OutputOxygenates = mPt.Oxygenates.IsZeroOrNan() || mPt.Oxygenates.IsNull() ? 0.ToString(round) : mPt.Oxygenates.ToString(round);
                    mPt.OutputNotIden = mPt.NotIden.IsZeroOrNan() || mPt.NotIden.IsNull() ? 0.ToString(round) : mPt.NotIden.ToString(round);
                    mPt.OutputTotal = mPt.Total.IsZeroOrNan() || mPt.Total.IsNull() ? 0.ToString(round) : mPt.Total.ToString(round);
                }
            }
            #endregion

            //体积分数
            #region 体积分数
            foreach (var mPt in volumePercTable)
            {
                // The volume section repeats the mass section cell for cell but reads VolumePerc.
                // Any change to the filters or rounding has to be made in all three sections to
                // keep the tables consistent.
                mPt.Parafins = Math.Round(tempList.Where(g => g.ComponentCnStr == mPt.Group & g.ComponentGroupStr == Analytic31.Combine.Properties.Resources.DhaParaffins).Sum(g => g.VolumePerc), 3);
                mPt.Isoparafins = Math.Round(tempList.Where(g => g.ComponentCnStr == mPt.Group & g.ComponentGroupStr == Analytic31.Combine.Properties.Resources.DhaIsoparaffins).Sum(g => g.VolumePerc), 3);
                mPt.Aromatic = Math.Round(tempList.Where(g => g.ComponentCnStr == mPt.Group & g.ComponentGroupStr == Analytic31.Combine.Properties.Resources.DhaAromatics).Sum(g => g.VolumePerc), 3);
                mPt.Naftenes = Math.Round(tempList.Where(g => g.ComponentCnStr == mPt.Group & g.ComponentGroupStr == Analytic31.Combine.Properties.Resources.DhaNaphtenes).Sum(g => g.VolumePerc), 3);
                mPt.Olefins = Math.Round(tempList.Where(g => g.ComponentCnStr == mPt.Group & g.ComponentGroupStr == Analytic31.Combine.Properties.Resources.DhaOlefins).Sum(g => g.VolumePerc), 3);
                mPt.Oxygenates = Math.Round(tempList.Where(g => g.ComponentCnStr == mPt.Group & g.ComponentGroupStr == Analytic31.Combine.Properties.Resources.DhaOxygenates).Sum(g => g.VolumePerc), 3);
                mPt.NotIden = Math.Round(tempList.Where(g => g.ComponentCnStr == mPt.Group & g.ComponentGroupStr == Analytic31.Combine.Properties.Resources.DhaNotIdentified).Sum(g => g.VolumePerc), 3);
                // As in the mass table, the row total counts every group for this carbon number,
                // extra groups included.
                mPt.Total = Math.Round(tempList.Where(g => g.ComponentCnStr == mPt.Group).Sum(g => g.VolumePerc), 3);

                mPt.OutputParafins = mPt.Parafins.IsZeroOrNan() || mPt.Parafins.IsNull() ? 0.ToString(round) : mPt.Parafins.ToString(round);
                mPt.OutputIsoparafins = mPt.Isoparafins.IsZeroOrNan() || mPt.Isoparafins.IsNull() ? 0.ToString(round) : mPt.Isoparafins.ToString(round);
                mPt.OutputAromatic = mPt.Aromatic.IsZeroOrNan() || mPt.Aromatic.IsNull() ? 0.ToString(round) : mPt.Aromatic.ToString(round);
                mPt.OutputNaftenes = mPt.Naftenes.IsZeroOrNan() || mPt.Naftenes.IsNull() ? 0.ToString(round) : mPt.Naftenes.ToString(round);
                mPt.OutputOlefins = mPt.Olefins.IsZeroOrNan() || mPt.Olefins.IsNull() ? 0.ToString(round) : mPt.Olefins.ToString(round);
                mPt.OutputOxygenates = mPt.Oxygenates.IsZeroOrNan() || mPt.Oxygenates.IsNull() ? 0.ToString(round) : mPt.Oxygenates.ToString(round);
                mPt.OutputNotIden = mPt.NotIden.IsZeroOrNan() || mPt.NotIden.IsNull() ? 0.ToString(round) : mPt.NotIden.ToString(round);
                mPt.OutputTotal = mPt.Total.IsZeroOrNan() || mPt.Total.IsNull() ? 0.ToString(round) : mPt.Total.ToString(round);
                #region 特殊
                // Extra-group entries for the volume rows are new objects, not the ones from the
                // mass rows, so editing one table's entries never alters another's.
                if (exceptList.Count > 0)
                {
                    mPt.OtherGroups = new List<OtherGroupsPercTable>();
                    foreach (var sn in exceptList)
                    {
                        mPt.OtherGroups.Add(new OtherGroupsPercTable
                        {
                            GroupName = sn,
                            Value = 0,
                            OutputValue = ""
                        });
                    }
                    foreach (var mptOg in mPt.OtherGroups)
                    {

                        // Volume value of one extra group for this row's carbon number.
                        mptOg.Value = Math.Round(tempList.Where(g => g.ComponentCnStr == mPt.Group & g.ComponentGroupStr == mptOg.GroupName).Sum(g => g.VolumePerc), 3);
                        mptOg.OutputValue = mptOg.Value.IsZeroOrNan() || mptOg.Value.IsNull() ? 0.ToString(round) : mptOg.Value.ToString(round);
                    }
                }
                #endregion
            }
            // The volume total row is appended last, mirroring the mass table, so each table has
            // totalCarbon.Count + 1 rows.
            volumePercTable.Add(new PercTable { Group = Analytic31.Combine.Properties.Resources.DhaTotal_Result });
            foreach (var mPt in volumePercTable)
            {
                // Only the row carrying the total label is filled here.
                if (mPt.Group == Analytic31.Combine.Properties.Resources.DhaTotal_Result)
                {
                    mPt.Parafins = Math.Round(tempList.Where(g => g.ComponentGroupStr == Analytic31.Combine.Properties.Resources.DhaParaffins).Sum(g => g.VolumePerc), 3);
                    mPt.Isoparafins = Math.Round(tempList.Where(g => g.ComponentGroupStr == Analytic31.Combine.Properties.Resources.DhaIsoparaffins).Sum(g => g.VolumePerc), 3);
                    mPt.Aromatic = Math.Round(tempList.Where(g => g.ComponentGroupStr == Analytic31.Combine.Properties.Resources.DhaAromatics).Sum(g => g.VolumePerc), 3);
                    mPt.Naftenes = Math.Round(tempList.Where(g => g.ComponentGroupStr == Analytic31.Combine.Properties.Resources.DhaNaphtenes).Sum(g => g.VolumePerc), 3);
                    mPt.Olefins = Math.Round(tempList.Where(g => g.ComponentGroupStr == Analytic31.Combine.Properties.Resources.DhaOlefins).Sum(g => g.VolumePerc), 3);
                    mPt.Oxygenates = Math.Round(tempList.Where(g => g.ComponentGroupStr == Analytic31.Combine.Properties.Resources.DhaOxygenates).Sum(g => g.VolumePerc), 3);
                    mPt.NotIden = Math.Round(tempList.Where(g => g.ComponentGroupStr == Analytic31.Combine.Properties.Resources.DhaNotIdentified).Sum(g => g.VolumePerc), 3);
                    // Grand volume total over all peaks, rounded once from the raw sum.
                    mPt.Total = Math.Round(tempList.Sum(g => g.VolumePerc), 3);

                    #region 特殊
                    if (exceptList.Count > 0)
                    {
                        mPt.OtherGroups = new List<OtherGroupsPercTable>();
                        foreach (var sn in exceptList)
                        {
                            mPt.OtherGroups.Add(new OtherGroupsPercTable
                            {
                                GroupName = sn,
                                Value = 0,
                                OutputValue = ""
                            });
                        }
                        foreach (var mptOg in mPt.OtherGroups)
                        {
                            // Whole-sample volume sum for one extra group, with no carbon-number
                            // filter.
                            mptOg.Value = Math.Round(tempList.Where(g => g.ComponentGroupStr == mptOg.GroupName).Sum(g => g.VolumePerc), 3);
                            mptOg.OutputValue = mptOg.Value.IsZeroOrNan() || mptOg.Value.IsNull() ? 0.ToString(round) : mptOg.Value.ToString(round);
                        }
                    }
                    #endregion
                    mPt.OutputParafins = mPt.Parafins.IsZeroOrNan() || mPt.Parafins.IsNull() ? 0.ToString(round) : mPt.Parafins.ToString(round);
                    mPt.OutputIsoparafins = mPt.Isoparafins.IsZeroOrNan() || mPt.Isoparafins.IsNull() ? 0.ToString(round) : mPt.Isoparafins.ToString(round);
                    mPt.OutputAromatic = mPt.Aromatic.IsZeroOrNan() || mPt.Aromatic.IsNull() ? 0.ToString(round) : mPt.Aromatic.ToString(round);
                    mPt.OutputNaftenes = mPt.Naftenes.IsZeroOrNan() || mPt.Naftenes.IsNull() ? 0.ToString(round) : mPt.Naftenes.ToString(round);
                    mPt.OutputOlefins = mPt.Olefins.IsZeroOrNan() || mPt.Olefins.IsNull() ? 0.ToString(round) : mPt.Olefins.ToString(round);
                    mPt.OutputOxygenates = mPt.Oxygenates.IsZeroOrNan() || mPt.Oxygenates.IsNull() ? 0.ToString(round) : mPt.Oxygenates.ToString(round);
                    mPt.OutputNotIden = mPt.NotIden.IsZeroOrNan() || mPt.NotIden.IsNull() ? 0.ToString(round) : mPt.NotIden.ToString(round);
                    mPt.OutputTotal = mPt.Total.IsZeroOrNan() || mPt.Total.IsNull() ? 0.ToString(round) : mPt.Total.ToString(round);
                }
            }
            #endregion

            //摩尔分数
            #region 摩尔分数
            foreach (var mPt in molarPercTable)
            {
                // The molar section applies the same filters and rounding, summing MolarPerc.
                mPt.Parafins = Math.Round(tempList.Where(g => g.ComponentCnStr == mPt.Group & g.ComponentGroupStr == Analytic31.Combine.Properties.Resources.DhaParaffins).Sum(g => g.MolarPerc), 3);
                mPt.Isoparafins = Math.Round(tempList.Where(g => g.ComponentCnStr == mPt.Group & g.ComponentGroupStr == Analytic31.Combine.Properties.Resources.DhaIsoparaffins).Sum(g => g.MolarPerc), 3);
                mPt.Aromatic = Math.Round(tempList.Where(g => g.ComponentCnStr == mPt.Group & g.ComponentGroupStr == Analytic31.Combine.Properties.Resources.DhaAromatics).Sum(g => g.MolarPerc), 3);
                mPt.Naftenes = Math.Round(tempList.Where(g => g.ComponentCnStr == mPt.Group & g.ComponentGroupStr == Analytic31.Combine.Properties.Resources.DhaNaphtenes).Sum(g => g.MolarPerc), 3);
                mPt.Olefins = Math.Round(tempList.Where(g => g.ComponentCnStr == mPt.Group & g.ComponentGroupStr == Analytic31.Combine.Properties.Resources.DhaOlefins).Sum(g => g.MolarPerc), 3);
                mPt.Oxygenates = Math.Round(tempList.Where(g => g.ComponentCnStr == mPt.Group & g.ComponentGroupStr == Analytic31.Combine.Properties.Resources.DhaOxygenates).Sum(g => g.MolarPerc), 3);
                mPt.NotIden = Math.Round(tempList.Where(g => g.ComponentCnStr == mPt.Group & g.ComponentGroupStr == Analytic31.Combine.Properties.Resources.DhaNotIdentified).Sum(g => g.MolarPerc), 3);
                // Row total across every group for this carbon number, on a molar basis.
                mPt.Total = Math.Round(tempList.Where(g => g.ComponentCnStr == mPt.Group).Sum(g => g.MolarPerc), 3);

                mPt.OutputParafins = mPt.Parafins.IsZeroOrNan() || mPt.Parafins.IsNull() ? 0.ToString(round) : mPt.Parafins.ToString(round);
                mPt.OutputIsoparafins = mPt.Isoparafins.IsZeroOrNan() || mPt.Isoparafins.IsNull() ? 0.ToString(round) : mPt.Isoparafins.ToString(round);
                mPt.OutputAromatic = mPt.Aromatic.IsZeroOrNan() || mPt.Aromatic.IsNull() ? 0.ToString(round) : mPt.Aromatic.ToString(round);
                mPt.OutputNaftenes = mPt.Naftenes.IsZeroOrNan() || mPt.Naftenes.IsNull() ? 0.ToString(round) : mPt.Naftenes.ToString(round);
                mPt.OutputOlefins = mPt.Olefins.IsZeroOrNan() || mPt.Olefins.IsNull() ? 0.ToString(round) : mPt.Olefins.ToString(round);
                mPt.OutputOxygenates = mPt.Oxygenates.IsZeroOrNan() || mPt.Oxygenates.IsNull() ? 0.ToString(round) : mPt.Oxygenates.ToString(round);
                mPt.OutputNotIden = mPt.NotIden.IsZeroOrNan() || mPt.NotIden.IsNull() ? 0.ToString(round) : mPt.NotIden.ToString(round);
                mPt.OutputTotal = mPt.Total.IsZeroOrNan() || mPt.Total.IsNull() ? 0.ToString(round) : mPt.Total.ToString(round);
                #region 特殊
                // Molar extra-group entries are built fresh for each row, in exceptList order.
                if (exceptList.Count > 0)
                {
                    mPt.OtherGroups = new List<OtherGroupsPercTable>();
                    foreach (var sn in exceptList)
                    {
                        mPt.OtherGroups.Add(new OtherGroupsPercTable
                        {
                            GroupName = sn,
                            Value = 0,
                            OutputValue = ""
                        });
                    }
                    foreach (var mptOg in mPt.OtherGroups)
                    {
                        // Molar value of one extra group for this row's carbon number.
                        mptOg.Value = Math.Round(tempList.Where(g => g.ComponentCnStr == mPt.Group & g.ComponentGroupStr == mptOg.GroupName).Sum(g => g.MolarPerc), 3);
                        mptOg.OutputValue = mptOg.Value.IsZeroOrNan() || mptOg.Value.IsNull() ? 0.ToString(round) : mptOg.Value.ToString(round);
                    }
                }
                #endregion
            }
            // The molar total row is appended last, completing the third table.
            molarPercTable.Add(new PercTable { Group = Analytic31.Combine.Properties.Resources.DhaTotal_Result });
            foreach (var mPt in molarPercTable)
            {
                // As in the other tables, only the row carrying the total label is filled.
                if (mPt.Group == Analytic31.Combine.Properties.Resources.DhaTotal_Result)
                {
                    mPt.Parafins = Math.Round(tempList.Where(g => g.ComponentGroupStr == Analytic31.Combine.Properties.Resources.DhaParaffins).Sum(g => g.MolarPerc), 3);
                    mPt.Isoparafins = Math.Round(tempList.Where(g => g.ComponentGroupStr == Analytic31.Combine.Properties.Resources.DhaIsoparaffins).Sum(g => g.MolarPerc), 3);
                    mPt.Aromatic = Math.Round(tempList.Where(g => g.ComponentGroupStr == Analytic31.Combine.Properties.Resources.DhaAromatics).Sum(g => g.MolarPerc), 3);
                    mPt.Naftenes = Math.Round(tempList.Where(g => g.ComponentGroupStr == Analytic31.Combine.Properties.Resources.DhaNaphtenes).Sum(g => g.MolarPerc), 3);
                    mPt.Olefins = Math.Round(tempList.Where(g => g.ComponentGroupStr == Analytic31.Combine.Properties.Resources.DhaOlefins).Sum(g => g.MolarPerc), 3);
                    mPt.Oxygenates = Math.Round(tempList.Where(g => g.ComponentGroupStr == Analytic31.Combine.Properties.Resources.DhaOxygenates).Sum(g => g.MolarPerc), 3);
                    mPt.NotIden = Math.Round(tempList.Where(g => g.ComponentGroupStr == Analytic31.Combine.Properties.Resources.DhaNotIdentified).Sum(g => g.MolarPerc), 3);
                    // Grand molar total over all peaks.
                    mPt.Total = Math.Round(tempList.Sum(g => g.MolarPerc), 3);

                    #region 特殊
                    if (exceptList.Count > 0)
                    {
                        mPt.OtherGroups = new List<OtherGroupsPercTable>();
                        foreach (var sn in exceptList)
                        {
                            mPt.OtherGroups.Add(new OtherGroupsPercTable
                            {
                                GroupName = sn,
                                Value = 0,
                                OutputValue = ""
                            });
                        }
                        foreach (var mptOg in mPt.OtherGroups)
                        {
                            // Whole-sample molar sum for one extra group.
                            mptOg.Value = Math.Round(tempList.Where(g => g.ComponentGroupStr == mptOg.GroupName).Sum(g => g.MolarPerc), 3);
                            mptOg.OutputValue = mptOg.Value.IsZeroOrNan() || mptOg.Value.IsNull() ? 0.ToString(round) : mptOg.Value.ToString(round);
                        }
                    }
                    #endregion

                    mPt.OutputParafins = mPt.Parafins.IsZeroOrNan() || mPt.Parafins.IsNull() ? 0.ToString(round) : mPt.Parafins.ToString(round);
                    mPt.OutputIsoparafins = mPt.Isoparafins.IsZeroOrNan() || mPt.Isoparafins.IsNull() ? 0.ToString(round) : mPt.Isoparafins.ToString(round);
                    mPt.OutputAromatic = mPt.Aromatic.IsZeroOrNan() || mPt.Aromatic.IsNull() ? 0.ToString(round) : mPt.Aromatic.ToString(round);
                    mPt.OutputNaftenes = mPt.Naftenes.IsZeroOrNan() || mPt.Naftenes.IsNull() ? 0.ToString(round) : mPt.Naftenes.ToString(round);
                    mPt.OutputOlefins = mPt.Olefins.IsZeroOrNan() || mPt.Olefins.IsNull() ? 0.ToString(round) : mPt.Olefins.ToString(round);
                    mPt.OutputOxygenates = mPt.Oxygenates.IsZeroOrNan() || mPt.Oxygenates.IsNull() ? 0.ToString(round) : mPt.Oxygenates.ToString(round);
                    mPt.OutputNotIden = mPt.NotIden.IsZeroOrNan() || mPt.NotIden.IsNull() ? 0.ToString(round) : mPt.NotIden.ToString(round);
                    mPt.OutputTotal = mPt.Total.IsZeroOrNan() || mPt.Total.IsNull() ? 0.ToString(round) : mPt.Total.ToString(round);
                }
            }
            #endregion

            // The order is fixed: index 0 is mass, 1 is volume and 2 is molar. The tables carry no
            // label for their basis, so only their position tells them apart.
            return new List<List<PercTable>> { mPercTable, volumePercTable, molarPercTable };
        }
    }
}
