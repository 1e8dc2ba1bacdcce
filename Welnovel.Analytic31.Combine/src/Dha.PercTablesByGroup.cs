/*
 * Turns three sets of grouped percentages, on mass, volume and molar basis, into three lists of
 * PercTable rows. Each list has one row per group string found in the mass input, followed by one
 * total row. Each group row takes its fixed category values (paraffins, isoparaffins, aromatics,
 * naphthenes, olefins, oxygenates, not identified) and its total from the GasPercent with the same
 * GroupStr, then formats them as text with the caller's format string. Component group names from
 * the peak wrappers that are not fixed categories become extra OtherGroups columns. The total row
 * is filled only after all group rows of its list are done, by summing them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Controls.Common;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public static partial class Dha
    {
        /// <summary>
        /// Callers read the result by position: index 0 is mass, 1 is volume and 2 is molar. The
        /// row set for all three lists comes from the mass input alone. A group present only in the
        /// volume or molar input therefore gets no row, and a group missing from them keeps a row
        /// whose values are never assigned. round is used as a .NET numeric format string for every
        /// displayed value.
        /// </summary>
        private static List<List<PercTable>> GetResultPercTables(IEnumerable<DhaPeakWrapper> groupedPeakss,
            IEnumerable<GasPercent> massGroupedPeaks1, IEnumerable<GasPercent> volumeGroupedPeaks1,
            IEnumerable<GasPercent> molarGroupedPeaks1, string round)
        {
            // Each input is ordered by GroupStr with the default string comparer. OrderBy is lazy,
            // so each loop below that enumerates these sequences sorts them again. The sort is
            // stable, so input order is kept among equal GroupStr values.
            var massGroupedPeaks = massGroupedPeaks1.OrderBy(g => g.GroupStr);
            var volumeGroupedPeaks = volumeGroupedPeaks1.OrderBy(g => g.GroupStr);
            var molarGroupedPeaks = molarGroupedPeaks1.OrderBy(g => g.GroupStr);
            var groupResult = new List<string>();
            foreach (var mgp in massGroupedPeaks)
            {
                groupResult.Add(mgp.GroupStr);
            }
            // grs is the sorted, duplicate-free list of group strings from the mass input, and it
            // fixes which rows exist and in what order. For example, mass groups C7, C5, C5 give
            // rows C5 and C7, followed by the total row.
            var grs = groupResult.Distinct().ToList();
            grs.Sort();
            //----------Output Group-----------
            var outputGroup = new List<string>();
            foreach (var gp in massGroupedPeaks)
            {
                if (gp.GroupStr != Resources.DhaNotIdentified)
                {
                    outputGroup.Add(gp.GroupStr);
                }
            }
            outputGroup.Add(Resources.DhaTotal_Result);
            var distinct = outputGroup.Distinct().ToList();
            distinct.Sort();
            //---------Other-Group-------------
            var compGroup = new List<string>();
            // Collects the component group name of every peak wrapper; after Distinct each name
            // appears once.
            foreach (var grp in groupedPeakss)
            {
                compGroup.Add(grp.ComponentGroupStr);
            }
            compGroup = compGroup.Distinct().ToList();
            // These names already have fixed PercTable columns or rows of their own (total and not
            // identified included), so they must not be repeated as extra columns.
            var defGroup = new List<string>()
            {
                Resources.DhaParaffins,
                Resources.DhaIsoparaffins,
                Resources.DhaAromatics,
                Resources.DhaNaphtenes,
                Resources.DhaOlefins,
                Resources.DhaOxygenates,
                Resources.DhaTotal_Result,
                Resources.DhaNotIdentified
            };

            // Except keeps only the names outside defGroup and, being a set operation, also drops
            // duplicates. For components Paraffins, X, X, Y it yields X and Y. When the result is
            // empty, no row ever gets an OtherGroups list.
            var otherGroups = compGroup.Except(defGroup).ToList();
            //===========Init PercTable==================
            var massPerTables = new List<PercTable>();
            var volumePerTables = new List<PercTable>();
            var molarPerTables = new List<PercTable>();
            // Rows are created in the same order in all three lists, so row i describes the same
            // group in the mass, volume and molar tables.
            foreach (var gkey in grs)
            {
                massPerTables.Add(new PercTable
                {
                    Group = gkey
                });
                volumePerTables.Add(new PercTable
                {
                    Group = gkey
                });
                molarPerTables.Add(new PercTable()
                {
                    Group = gkey
                });
            }
            // The total row is appended after every group row, and the second pass of each section
            // finds it by its group name.
            massPerTables.Add(new PercTable() { Group = Resources.DhaTotal_Result });
            volumePerTables.Add(new PercTable() { Group = Resources.DhaTotal_Result });
            molarPerTables.Add(new PercTable() { Group = Resources.DhaTotal_Result });
            //----------Set PercTable Data-------------
            //----------mass--------------
            foreach (var mass in massPerTables)
            {
                foreach (var gp in massGroupedPeaks)
                {
                    if (gp.GroupStr == mass.Group)
                    {
                        // Each category value is the sum of the Groups entries whose Key equals
                        // that category's resource string, and with no such entry the sum is 0.
                        // For example, entries Paraffins 3.1, Paraffins 0.4 and Aromatics 5 give
                        // Parafins 3.5, Aromatic 5 and 0 everywhere else.
                        mass.Parafins = gp.Groups.Where(k => k.Key == Resources.DhaParaffins).Sum(v => v.Value);
                        mass.Isoparafins = gp.Groups.Where(k => k.Key == Resources.DhaIsoparaffins).Sum(v => v.Value);
                        mass.Aromatic = gp.Groups.Where(k => k.Key == Resources.DhaAromatics).Sum(v => v.Value);
                        mass.Naftenes = gp.Groups.Where(k => k.Key == Resources.DhaNaphtenes).Sum(v => v.Value);
                        mass.Olefins = gp.Groups.Where(k => k.Key == Resources.DhaOlefins).Sum(v => v.Value);
                        mass.Oxygenates = gp.Groups.Where(k => k.Key == Resources.DhaOxygenates).Sum(v => v.Value);
                        mass.NotIden = gp.Groups.Where(k => k.Key == Resources.DhaNotIdentified).Sum(v => v.Value);
                        // Total is copied from the GasPercent itself, not rebuilt from the
                        // category sums above, so it can differ from their sum, for example when
                        // entries sit under other group names.
                        mass.Total = gp.Total;
                        // The R format is replaced by an empty format, which ToString handles like
                        // general formatting. Because the parameter itself is reassigned, the
                        // empty format also applies to every later volume and molar value. The
                        // swap happens only once a mass row has matched.
                        if (round == "R")
                        {
                            round = "";
                        }
                        // A value for which IsZeroOrNan with tolerance 1e-15 or IsNull reports
                        // true is shown as the integer 0 in the same format. With round "F2", such
                        // a value shows as "0.00", while 12.3456 shows as "12.35". Values are
                        // stored unrounded here; only the text is formatted.
                        mass.OutputParafins = (mass.Parafins.IsZeroOrNan(1e-15) || mass.Parafins.IsNull()) ? 0.ToString(round) : mass.Parafins.ToString(round);
                        mass.OutputIsoparafins = (mass.Isoparafins.IsZeroOrNan(1e-15) || mass.Isoparafins.IsNull()) ? 0.ToString(round) : mass.Isoparafins.ToString(round);
                        mass.OutputAromatic = (mass.Aromatic.IsZeroOrNan(1e-15) || mass.Aromatic.IsNull()) ? 0.ToString(round) : mass.Aromatic.ToString(round);
                        mass.OutputNaftenes = (mass.Naftenes.IsZeroOrNan(1e-15) || mass.Naftenes.IsZeroOrNan(1e-15)) ? 0.ToString(round) : mass.Naftenes.ToString(round);
                        mass.OutputOlefins = (mass.Olefins.IsZeroOrNan(1e-15) || mass.Olefins.IsNull()) ? 0.ToString(round) : mass.Olefins.ToString(round);
                        mass.OutputOxygenates = (mass.Oxygenates.IsZeroOrNan(1e-15) || mass.Oxygenates.IsNull()) ? 0.ToString(round) : mass.Oxygenates.ToString(round);
                        mass.OutputNotIden = (mass.NotIden.IsZeroOrNan(1e-15) || mass.NotIden.IsNull()) ? 0.ToString(round) : mass.NotIden.ToString(round);
                        mass.OutputTotal = (mass.Total.IsZeroOrNan(1e-15) || mass.Total.IsNull()) ? 0.ToString(round) : mass.Total.ToString(round);
                        // Extra columns are rebuilt from scratch for each matched row, one per
                        // name in otherGroups order, so all matched rows share the same column
                        // layout.
                        if (otherGroups.Count > 0)
                        {
                            mass.OtherGroups = new List<OtherGroupsPercTable>();
                            foreach (var gstr in otherGroups)
                            {
                                mass.OtherGroups.Add(new OtherGroupsPercTable
                                {
                                    GroupName = gstr,
                                    Value = 0,
                                    OutputValue = ""
                                });
                            }
                            foreach (var mptOg in mass.OtherGroups)
                            {
                                // Each extra value is the sum of the Groups entries under that
                                // name, rounded to 3 decimals before formatting; a name with no
                                // entries gives 0.
                                mptOg.Value = Math.Round(gp.Groups.Where(g => g.Key == mptOg.GroupName).Select(g => g.Value).Sum(), 3);
                                mptOg.OutputValue = (mptOg.Value.IsZeroOrNan(1e-15) || mptOg.Value.IsNull()) ? 0.ToString(round) : mptOg.Value.ToString(round);
                            }
                        }
                    }
                }
            }
            // Second mass pass: only the total row is changed. It must run after the first pass
            // because it reads the finished group rows.
            foreach (var mass in massPerTables)
            {
                if (mass.Group == Resources.DhaTotal_Result)
                {
                    // Sum runs over every row of the list, the total row itself included, and the
                    // result is rounded to 3 decimals. For example, group values 1.2345 and 2.0004
                    // sum to 3.2349, which is stored as 3.235.
                    mass.Parafins = Math.Round(massPerTables.Sum(g => g.Parafins), 3);
                    mass.Isoparafins = Math.Round(massPerTables.Sum(g => g.Isoparafins), 3);
                    mass.Aromatic = Math.Round(massPerTables.Sum(g => g.Aromatic), 3);
                    mass.Naftenes = Math.Round(massPerTables.Sum(g => g.Naftenes), 3);
                    mass.Olefins = Math.Round(massPerTables.Sum(g => g.Olefins), 3);
                    mass.Oxygenates = Math.Round(massPerTables.Sum(g => g.Oxygenates), 3);
                    mass.NotIden = Math.Round(massPerTables.Sum(g => g.NotIden), 3);
                    // The total of the total row sums the copied per-group totals, not the
                    // category totals just computed above.
                    mass.Total = Math.Round(massPerTables.Sum(g => g.Total), 3);
                    mass.OutputParafins = (mass.Parafins.IsZeroOrNan(1e-15) || mass.Parafins.IsNull()) ? 0.ToString(round) : mass.Parafins.ToString(round);
                    mass.OutputIsoparafins = (mass.Isoparafins.IsZeroOrNan(1e-15) || mass.Isoparafins.IsNull()) ? 0.ToString(round) : mass.Isoparafins.ToString(round);
                    mass.OutputAromatic = (mass.Aromatic.IsZeroOrNan(1e-15) || mass.Aromatic.IsNull()) ? 0.ToString(round) : mass.Aromatic.ToString(round);
                    mass.OutputNaftenes = (mass.Naftenes.IsZeroOrNan(1e-15) || mass.Naftenes.IsNull()) ? 0.ToString(round) : mass.Naftenes.ToString(round);
                    mass.OutputOlefins = (mass.Olefins.IsZeroOrNan(1e-15) || mass.Olefins.IsNull()) ? 0.ToString(round) : mass.Olefins.ToString(round);
                    mass.OutputOxygenates = (mass.Oxygenates.IsZeroOrNan(1e-15) || mass.Oxygenates.IsNull()) ? 0.ToString(round) : mass.Oxygenates.ToString(round);
                    mass.OutputNotIden = (mass.NotIden.IsZeroOrNan(1e-15) || mass.NotIden.IsNull()) ? 0.ToString(round) : mass.NotIden.ToString(round);
                    mass.OutputTotal = (mass.Total.IsZeroOrNan(1e-15) || mass.Total.IsNull()) ? 0.ToString(round) : mass.Total.ToString(round);
                    if (otherGroups.Count > 0)
                    {
                        // The total row gets its own fresh column list with the same names and
                        // order as the group rows, each starting at 0.
                        mass.OtherGroups = new List<OtherGroupsPercTable>();
                        foreach (var gstr in otherGroups)
                        {
                            mass.OtherGroups.Add(new OtherGroupsPercTable
                            {
                                GroupName = gstr,
                                Value = 0,
                                OutputValue = ""
                            });
                        }
                        // Each extra column of the total row adds the same-named column of every
                        // non-total row and skips NaN values. Unlike the group rows, the result is
                        // not rounded again, and its text is formatted directly without the zero
                        // check.
                        foreach (var omass in mass.OtherGroups)
                        {
                            foreach (var mptT in massPerTables)
                            {
                                if (mptT.Group != Resources.DhaTotal_Result)
                                {
                                    foreach (var ogt in mptT.OtherGroups)
                                    {
                                        if (ogt.GroupName == omass.GroupName)
                                        {
                                            // For X values 1.25, NaN and 0.5 across three group
                                            // rows, the total becomes 1.75.
                                            omass.Value += double.IsNaN(ogt.Value) ? 0 : ogt.Value;
                                        }
                                    }
                                }
                            }
                            omass.OutputValue = omass.Value.ToString(round);
                        }
                    }
                }
            }
            //-------------volume-------------
            foreach (var volume in volumePerTables)
            {
                foreach (var gp in volumeGroupedPeaks)
                {
                    if (gp.GroupStr == volume.Group)
                    {
                        // Category sums work as in the mass pass: entries are matched by key
                        // against the same resource strings, and missing keys give 0.
                        volume.Parafins = gp.Groups.Where(k => k.Key == Resources.DhaParaffins).Sum(v => v.Value);
                        volume.Isoparafins = gp.Groups.Where(k => k.Key == Resources.DhaIsoparaffins).Sum(v => v.Value);
                        volume.Aromatic = gp.Groups.Where(k => k.Key == Resources.DhaAromatics).Sum(v => v.Value);
                        volume.Naftenes = gp.Groups.Where(k => k.Key == Resources.DhaNaphtenes).Sum(v => v.Value);
                        volume.Olefins = gp.Groups.Where(k => k.Key == Resources.DhaOlefins).Sum(v => v.Value);
                        volume.Oxygenates = gp.Groups.Where(k => k.Key == Resources.DhaOxygenates).Sum(v => v.Value);
                        volume.NotIden = gp.Groups.Where(k => k.Key == Resources.DhaNotIdentified).Sum(v => v.Value);
                        volume.Total = gp.Total;
                        // There is no R check here; round already holds whatever the mass section
                        // left in it.
                        volume.OutputParafins = (volume.Parafins.IsZeroOrNan(1e-15) || volume.Parafins.IsNull()) ? 0.ToString(round) : volume.Parafins.ToString(round);
                        volume.OutputIsoparafins = (volume.Isoparafins.IsZeroOrNan(1e-15) || volume.Isoparafins.IsNull()) ? 0.ToString(round) : volume.Isoparafins.ToString(round);
                        volume.OutputAromatic = (volume.Aromatic.IsZeroOrNan(1e-15) || volume.Aromatic.IsNull()) ? 0.ToString(round) : volume.Aromatic.ToString(round);
                        volume.OutputNaftenes = (volume.Naftenes.IsZeroOrNan(1e-15) || volume.Naftenes.IsNull()) ? 0.ToString(round) : volume.Naftenes.ToString(round);
                        volume.OutputOlefins = (volume.Olefins.IsZeroOrNan(1e-15) || volume.Olefins.IsNull()) ? 0.ToString(round) : volume.Olefins.ToString(round);
                        volume.OutputOxygenates = (volume.Oxygenates.IsZeroOrNan(1e-15) || volume.Oxygenates.IsNull()) ? 0.ToString(round) : volume.Oxygenates.ToString(round);
                        volume.OutputNotIden = (volume.NotIden.IsZeroOrNan(1e-15) || volume.NotIden.IsNull()) ? 0.ToString(round) : volume.NotIden.ToString(round);
                        volume.OutputTotal = (volume.Total.IsZeroOrNan(1e-15) || volume.Total.IsNull()) ? 0.ToString(round) : volume.Total.ToString(round);
                        // Extra volume columns are built per matched row exactly as for mass, each
                        // value rounded to 3 decimals.
                        if (otherGroups.Count > 0)
                        {
                            volume.OtherGroups = new List<OtherGroupsPercTable>();
                            foreach (var gstr in otherGroups)
                            {
                                volume.OtherGroups.Add(new OtherGroupsPercTable
                                {
                                    GroupName = gstr,
                                    Value = 0,
                                    OutputValue = ""
                                });
                            }
                            foreach (var mptOg in volume.OtherGroups)
                            {
                                mptOg.Value = Math.Round(gp.Groups.Where(g => g.Key == mptOg.GroupName).Select(g => g.Value).Sum(), 3);
                                mptOg.OutputValue = (mptOg.Value.IsZeroOrNan(1e-15) || mptOg.Value.IsNull()) ? 0.ToString(round) : mptOg.Value.ToString(round);
                            }
                        }
                    }
                }
            }
            // The volume total row is built from the finished volume group rows in the same way as
            // the mass total.
            foreach (var volume in volumePerTables)
            {
                if (volume.Group == Resources.DhaTotal_Result)
                {
                    // The sum covers every volume row including the total row, and is rounded to 3
                    // decimals.
                    volume.Parafins = Math.Round(volumePerTables.Sum(g => g.Parafins), 3);
                    volume.Isoparafins = Math.Round(volumePerTables.Sum(g => g.Isoparafins), 3);
                    volume.Aromatic = Math.Round(volumePerTables.Sum(g => g.Aromatic), 3);
                    volume.Naftenes = Math.Round(volumePerTables.Sum(g => g.Naftenes), 3);
                    volume.Olefins = Math.Round(volumePerTables.Sum(g => g.Olefins), 3);
                    volume.Oxygenates = Math.Round(volumePerTables.Sum(g => g.Oxygenates), 3);
                    volume.NotIden = Math.Round(volumePerTables.Sum(g => g.NotIden), 3);
                    volume.Total = Math.Round(volumePerTables.Sum(g => g.Total), 3);
                    volume.OutputParafins = (volume.Parafins.IsZeroOrNan(1e-15) || volume.Parafins.IsNull()) ? 0.ToString(round) : volume.Parafins.ToString(round);
                    volume.OutputIsoparafins = (volume.Isoparafins.IsZeroOrNan(1e-15) || volume.Isoparafins.IsNull()) ? 0.ToString(round) : volume.Isoparafins.ToString(round);
                    volume.OutputAromatic = (volume.Aromatic.IsZeroOrNan(1e-15) || volume.Aromatic.IsNull()) ? 0.ToString(round) : volume.Aromatic.ToString(round);
                    volume.OutputNaftenes = (volume.Naftenes.IsZeroOrNan(1e-15) || volume.Naftenes.IsNull()) ? 0.ToString(round) : volume.Naftenes.ToString(round);
                    volume.OutputOlefins = (volume.Olefins.IsZeroOrNan(1e-15) || volume.Olefins.IsNull()) ? 0.ToString(round) : volume.Olefins.ToString(round);
                    volume.OutputOxygenates = (volume.Oxygenates.IsZeroOrNan(1e-15) || volume.Oxygenates.IsNull()) ? 0.ToString(round) : volume.Oxygenates.ToString(round);
                    volume.OutputNotIden = (volume.NotIden.IsZeroOrNan(1e-15) || volume.NotIden.IsNull()) ? 0.ToString(round) : volume.NotIden.ToString(round);
                    volume.OutputTotal = (volume.Total.IsZeroOrNan(1e-15) || volume.Total.IsNull()) ? 0.ToString(round) : volume.Total.ToString(round);
                    if (otherGroups.Count > 0)
                    {
                        volume.OtherGroups = new List<OtherGroupsPercTable>();
                        foreach (var gstr in otherGroups)
                        {
                            volume.OtherGroups.Add(new OtherGroupsPercTable
                            {
                                GroupName = gstr,
                                Value = 0,
                                OutputValue = ""
                            });
                        }
                        // Each extra column of the total row adds the matching column of every
                        // non-total volume row, with NaN counted as 0.
                        foreach (var ovolume in volume.OtherGroups)
                        {
                            foreach (var mptT in volumePerTables)
                            {
                                if (mptT.Group != Resources.DhaTotal_Result)
                                {
                                    foreach (var ogt in mptT.OtherGroups)
                                    {
                                        if (ogt.GroupName == ovolume.GroupName)
                                        {
                                            ovolume.Value += double.IsNaN(ogt.Value) ? 0 : ogt.Value;
                                        }
                                    }
                                }
                            }
                            ovolume.OutputValue = ovolume.Value.ToString(round);
                        }
                    }
                }
            }
            //-----------------molar---------------
            foreach (var molar in molarPerTables)
            {
                foreach (var gp in molarGroupedPeaks)
                {
                    if (gp.GroupStr == molar.Group)
                    {
                        // Category sums use the same resource-string keys as the mass and volume
                        // passes.
                        molar.Parafins = gp.Groups.Where(k => k.Key == Resources.DhaParaffins).Sum(v => v.Value);
                        molar.Isoparafins = gp.Groups.Where(k => k.Key == Resources.DhaIsoparaffins).Sum(v => v.Value);
                        molar.Aromatic = gp.Groups.Where(k => k.Key == Resources.DhaAromatics).Sum(v => v.Value);
                        molar.Naftenes = gp.Groups.Where(k => k.Key == Resources.DhaNaphtenes).Sum(v => v.Value);
                        molar.Olefins = gp.Groups.Where(k => k.Key == Resources.DhaOlefins).Sum(v => v.Value);
                        molar.Oxygenates = gp.Groups.Where(k => k.Key == Resources.DhaOxygenates).Sum(v => v.Value);
                        molar.NotIden = gp.Groups.Where(k => k.Key == Resources.DhaNotIdentified).Sum(v => v.Value);
                        molar.Total = gp.Total;
                        molar.OutputParafins = (molar.Parafins.IsZeroOrNan(1e-15) || molar.Parafins.IsNull()) ? 0.ToString(round) : molar.Parafins.ToString(round);
                        molar.OutputIsoparafins = (molar.Isoparafins.IsZeroOrNan(1e-15) || molar.Isoparafins.IsNull()) ? 0.ToString(round) : molar.Isoparafins.ToString(round);
                        molar.OutputAromatic = (molar.Aromatic.IsZeroOrNan(1e-15) || molar.Aromatic.IsNull()) ? 0.ToString(round) : molar.Aromatic.ToString(round);
                        molar.OutputNaftenes = (molar.Naftenes.IsZeroOrNan(1e-15) || molar.Naftenes.IsNull()) ? 0.ToString(round) : molar.Naftenes.ToString(round);
                        molar.OutputOlefins = (molar.Olefins.IsZeroOrNan(1e-15) || molar.Olefins.IsNull()) ? 0.ToString(round) : molar.Olefins.ToString(round);
                        molar.OutputOxygenates = (molar.Oxygenates.IsZeroOrNan(1e-15) || molar.Oxygenates.IsNull()) ? 0.ToString(round) : molar.Oxygenates.ToString(round);
                        molar.OutputNotIden = (molar.NotIden.IsZeroOrNan(1e-15) || molar.NotIden.IsNull()) ? 0.ToString(round) : molar.NotIden.ToString(round);
                        molar.OutputTotal = (molar.Total.IsZeroOrNan(1e-15) || molar.Total.IsNull()) ? 0.ToString(round) : molar.Total.ToString(round);
                        // Extra molar columns are created only on matched rows, one per name in
                        // otherGroups, with values rounded to 3 decimals.
                        if (otherGroups.Count > 0)
                        {
                            molar.OtherGroups = new List<OtherGroupsPercTable>();
                            foreach (var gstr in otherGroups)
                            {
                                molar.OtherGroups.Add(new OtherGroupsPercTable
                                {
                                    GroupName = gstr,
                                    Value = 0,
                                    OutputValue = ""
                                });
                            }
                            foreach (var mptOg in molar.OtherGroups)
                            {
                                mptOg.Value = Math.Round(gp.Groups.Where(g => g.Key == mptOg.GroupName).Select(g => g.Value).Sum(), 3);
                                mptOg.OutputValue = (mptOg.Value.IsZeroOrNan(1e-15) || mptOg.Value.IsNull()) ? 0.ToString(round) : mptOg.Value.ToString(round);
                            }
                        }
                    }
                }
            }
            // The molar total row is computed last, from the finished molar group rows.
            foreach (var molar in molarPerTables)
            {
                if (molar.Group == Resources.DhaTotal_Result)
                {
                    // The sum covers every molar row including the total row, and is rounded to 3
                    // decimals.
                    molar.Parafins = Math.Round(molarPerTables.Sum(g => g.Parafins), 3);
                    molar.Isoparafins = Math.Round(molarPerTables.Sum(g => g.Isoparafins), 3);
                    molar.Aromatic = Math.Round(molarPerTables.Sum(g => g.Aromatic), 3);
                    molar.Naftenes = Math.Round(molarPerTables.Sum(g => g.Naftenes), 3);
                    molar.Olefins = Math.Round(molarPerTables.Sum(g => g.Olefins), 3);
                    molar.Oxygenates = Math.Round(molarPerTables.Sum(g => g.Oxygenates), 3);
                    molar.NotIden = Math.Round(molarPerTables.Sum(g => g.NotIden), 3);
                    molar.Total = Math.Round(molarPerTables.Sum(g => g.Total), 3);
                    molar.OutputParafins = (molar.Parafins.IsZeroOrNan(1e-15) || molar.Parafins.IsNull()) ? 0.ToString(round) : molar.Parafins.ToString(round);
                    molar.OutputIsoparafins = (molar.Isoparafins.IsZeroOrNan(1e-15) || molar.Isoparafins.IsNull()) ? 0.ToString(round) : molar.Isoparafins.ToString(round);
                    molar.OutputAromatic = (molar.Aromatic.IsZeroOrNan(1e-15) || molar.Aromatic.IsNull()) ? 0.ToString(round) : molar.Aromatic.ToString(round);
                    molar.OutputNaftenes = (molar.Naftenes.IsZeroOrNan(1e-15) || molar.Naftenes.IsNull()) ? 0.ToString(round) : molar.Naftenes.ToString(round);
                    molar.OutputOlefins = (molar.Olefins.IsZeroOrNan(1e-15) || molar.Olefins.IsNull()) ? 0.ToString(round) : molar.Olefins.ToString(round);
                    molar.OutputOxygenates = (molar.Oxygenates.IsZeroOrNan(1e-15) || molar.Oxygenates.IsNull()) ? 0.ToString(round) : molar.Oxygenates.ToString(round);
                    molar.OutputNotIden = (molar.NotIden.IsZeroOrNan(1e-15) || molar.NotIden.IsNull()) ? 0.ToString(round) : molar.NotIden.ToString(round);
                    molar.OutputTotal = (molar.Total.IsZeroOrNan(1e-15) || molar.Total.IsNull()) ? 0.ToString(round) : molar.Total.ToString(round);
                    if (otherGroups.Count > 0)
                    {
                        molar.OtherGroups = new List<OtherGroupsPercTable>();
                        foreach (var gstr in otherGroups)
                        {
                            molar.OtherGroups.Add(new OtherGroupsPercTable
                            {
                                GroupName = gstr,
                                Value = 0,
                                OutputValue = ""
                            });
                        }
                        // The total for each extra molar column accumulates across the non-total
                        // rows, skipping NaN, and is formatted without rounding again.
                        foreach (var omolar in molar.OtherGroups)
                        {
                            foreach (var mptT in molarPerTables)
                            {
                                if (mptT.Group != Resources.DhaTotal_Result)
                                {
                                    foreach (var ogt in mptT.OtherGroups)
                                    {
                                        if (ogt.GroupName == omolar.GroupName)
                                        {
                                            omolar.Value += double.IsNaN(ogt.Value) ? 0 : ogt.Value;
                                        }
                                    }
                                }
                            }
                            omolar.OutputValue = omolar.Value.ToString(round);
                        }
                    }
                }
            }
            // The outer list order is fixed as mass, volume, molar, and each inner list ends with
            // its total row.
            return new List<List<PercTable>>()
            {
                massPerTables,
                volumePerTables,
                molarPerTables
            };
        }
    }
}
