/*
 * Builds the flat row lists a report needs from a DhaResults object: sorted peaks, octane numbers,
 * boiling and fraction points, group averages, repeatability pairs and the list of source
 * chromatograms. Each builder reads one collection of the result's chromatogram and copies it into
 * a report row type. Numeric fields keep double.NaN for missing values. The matching text fields
 * are formatted with the caller's format string, round, or get a placeholder. Peaks, octane
 * numbers and averages end with a total row labelled by a resource string;
 * EditHydrocarbonContentTable writes into res itself instead of returning rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.XPath;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.DataProcess;
using Welnovel.Chromatogram.Model;
using Welnovel.Controls.Common;
using Utils = Welnovel.Controls.Common.Utils;
using Welnovel.ReportHelper;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public static partial class Dha
    {
        #region Result Tables Factory

        /// <summary>
        /// Returns one row per peak in ascending Time order, numbered from 1, followed by a total
        /// row. Each numeric percent keeps NaN when missing, so the totals can show that a value
        /// was absent, while its text column shows "-".
        /// </summary>
        private static List<PeaksForReport> GetResultPeaksTable(DhaResults res, string round)
        {
            var result = new List<PeaksForReport>();
            // OrderBy is deferred, so every peaks.ToList() call below sorts again and builds a new
            // list. The index still points to the same peak because OrderBy is stable and the
            // source is not changed inside the loop.
            var peaks = res.Chromatogram.Peaks.OrderBy(g => g.Time);
            for (var index = 0; index < peaks.ToList().Count; index++)
            {
                // IsAttached is true when the peak's flag is true or when Utils.IsNull reports it
                // as null, so only an explicit false clears it.
                result.Add(new PeaksForReport
                {
                    Number = (index + 1).ToString(),
                    Group = string.IsNullOrEmpty(peaks.ToList()[index].ComponentGroupStr)
                        ? ""
                        : peaks.ToList()[index].ComponentGroupStr,
                    Name = string.IsNullOrEmpty(peaks.ToList()[index].Name) ? "" : peaks.ToList()[index].Name,
                    Time =
                        double.IsNaN(peaks.ToList()[index].Time) | Utils.IsNull(peaks.ToList()[index].Time)
                            ? ""
                            : peaks.ToList()[index].Time.Round(round),
                    Mass =
                        Utils.IsNull(peaks.ToList()[index].MassPerc) ? double.NaN : peaks.ToList()[index].MassPerc,
                    Volume =
                        Utils.IsNull(peaks.ToList()[index].VolumePerc)
                            ? double.NaN
                            : peaks.ToList()[index].VolumePerc,
                    Molar =
                        Utils.IsNull(peaks.ToList()[index].MolarPerc)
                            ? double.NaN
                            : peaks.ToList()[index].MolarPerc,
                    MassOutput = double.IsNaN(peaks.ToList()[index].MassPerc) |
                                 Utils.IsNull(peaks.ToList()[index].MassPerc)
                        ? "-"
                        : peaks.ToList()[index].MassPerc.ToString(round),
                    VolumeOutput = double.IsNaN(peaks.ToList()[index].VolumePerc) |
                                   Utils.IsNull(peaks.ToList()[index].VolumePerc)
                        ? "-"
                        : peaks.ToList()[index].VolumePerc.ToString(round),
                    MolarOutput = double.IsNaN(peaks.ToList()[index].MolarPerc) |
                                  Utils.IsNull(peaks.ToList()[index].MolarPerc)
                        ? "-"
                        : peaks.ToList()[index].MolarPerc.ToString(round),
                    IsAttached = Utils.IsNull(peaks.ToList()[index].IsComponentAttached) ||
                                 peaks.ToList()[index].IsComponentAttached
                });
            }

            // Plain sums with no NaN filtering: one missing percent turns its whole column total
            // into NaN, which is printed as "-". For example, 40 + NaN + 12 gives NaN. With no
            // peaks each total stays 0 and is formatted as zero.
            var resultPeaksMass = 0d;
            var resultPeaksVolume = 0d;
            var resultPeaksMolar = 0d;
            var isAttached = false;
            foreach (var peak in result)
            {
                resultPeaksMass += peak.Mass;
                resultPeaksVolume += peak.Volume;
                resultPeaksMolar += peak.Molar;
                // This assigns rather than combines, so after the loop isAttached holds the flag
                // of the last, latest-time peak; with no peaks it stays false.
                isAttached = peak.IsAttached;
            }

            // The total row carries its label in Number and fills only the output strings and
            // IsAttached; Group, Name and Time are not set.
            result.Add(new PeaksForReport
            {
                Number = Properties.Resources.DhaTotal_Result,
                MassOutput = double.IsNaN(resultPeaksMass) | Utils.IsNull(resultPeaksMass)
                    ? "-"
                    : resultPeaksMass.ToString(round),
                VolumeOutput = double.IsNaN(resultPeaksVolume) | Utils.IsNull(resultPeaksVolume)
                    ? "-"
                    : resultPeaksVolume.ToString(round),
                MolarOutput = double.IsNaN(resultPeaksMolar) | Utils.IsNull(resultPeaksMolar)
                    ? "-"
                    : resultPeaksMolar.ToString(round),
                IsAttached = isAttached
            });

            return result;
        }

        /// <summary>
        /// Builds one row per octane bundle item plus a total row. The output columns use "" rather
        /// than "-" when the value is NaN or when Utils.IsNull reports the item itself as null.
        /// </summary>
        private static List<OctaneNumberTable> GetResultOctaneNumberTable(DhaResults res, string round)
        {
            var result = new List<OctaneNumberTable>();
            foreach (var item in res.Chromatogram.OctanenumBundle.Items)
            {
                result.Add(new OctaneNumberTable
                {
                    Group = string.IsNullOrEmpty(item.Name) ? "" : item.Name,
                    ResearchMethod = Utils.IsNull(item.OctaneNum) ? double.NaN : item.OctaneNum,
                    MotorMethod = Utils.IsNull(item.OctaneMotNum) ? double.NaN : item.OctaneMotNum,
                    OutputResearchMethod = double.IsNaN(item.OctaneNum) | Utils.IsNull(item) ? "" : item.OctaneNum.ToString(round),
                    OutputMotorMethod = double.IsNaN(item.OctaneMotNum) | Utils.IsNull(item) ? "" : item.OctaneMotNum.ToString(round)
                });
            }
            // The total row sums the numeric columns of the rows built so far. A NaN in any row
            // makes that sum NaN, and the result is formatted without the NaN check used on the
            // item rows.
            result.Add(new OctaneNumberTable
            {
                Group = Properties.Resources.DhaTotal_Result,
                ResearchMethod = result.Sum(o => o.ResearchMethod),
                MotorMethod = result.Sum(o => o.MotorMethod),
                OutputResearchMethod = result.Sum(o => o.ResearchMethod).ToString(round),
                OutputMotorMethod = result.Sum(o => o.MotorMethod).ToString(round)
            });
            return result;
        }

        /// <summary>
        /// Copies each boiling item into a TemperatureTable row, using "-" for a missing name or
        /// value. No total row is added.
        /// </summary>
        private static List<TemperatureTable> GetResultBoilingsTable(DhaResults res, string round)
        {
            var result = new List<TemperatureTable>();
            foreach (var item in res.Chromatogram.Boilings.Items)
            {
                result.Add(new TemperatureTable
                {
                    Percents = string.IsNullOrEmpty(item.Name) ? "-" : item.Name,
                    ByMass = Utils.IsNull(item.Mass) ? double.NaN : item.Mass,
                    ByVolume = Utils.IsNull(item.Volume) ? double.NaN : item.Volume,
                    OutputByMass = double.IsNaN(item.Mass) | Utils.IsNull(item.Mass) ? "-" : item.Mass.ToString(round),
                    OutputByVolume =
                        double.IsNaN(item.Volume) | Utils.IsNull(item.Volume) ? "-" : item.Volume.ToString(round)
                });
            }
            return result;
        }
        
        /// <summary>
        /// Builds fraction rows from Chromatogram.Temperatures, one temperature per named percent
        /// point, with "-" shown when a temperature is missing. No total row is added.
        /// </summary>
        private static List<FractionCompositionTable> GetFractionsTable(DhaResults res, string round)
        {
            var result = new List<FractionCompositionTable>();
            foreach (var item in res.Chromatogram.Temperatures.Items)
            {
                result.Add(new FractionCompositionTable
                {
                    Percents = string.IsNullOrEmpty(item.Name) ? "-" : item.Name,
                    Temperature = Utils.IsNull(item.Temperature) ? double.NaN : item.Temperature,
                    OutputTemperature =
                        double.IsNaN(item.Temperature) | Utils.IsNull(item.Temperature) ? "-" : item.Temperature.ToString(round)
                });
            }
            return result;
        }

        /// <summary>
        /// Orders the average rows in three parts: ordinary groups first, then the "*" row and the
        /// not-identified row, then the total. For example, items [A, *, B, NotIdentified] become
        /// A, B, *, NotIdentified, Total. The numeric values are copied first, and all text columns
        /// are filled in one pass at the end.
        /// </summary>
        private static List<AveragesTable> GetResultAverageTable(DhaResults res, string round)
        {
            var result = new List<AveragesTable>();
            foreach (var item in res.Chromatogram.Averages.Items)
            {
                // Skipping these two names here, and taking only them in the second loop, is what
                // moves them after every ordinary group while keeping their original relative
                // order.
                if (item.Name == "*" || item.Name == Properties.Resources.DhaNotIdentified)
                    continue;
                result.Add(new AveragesTable
                {
                    Group = item.Name,
                    MolecularMass = item.Mass,
                    SaturatedVapourPressure = item.Pressure,
                    RelativeDensity420 = item.Density,
                    RelativeDensity1515 = item.Density15
                });
            }
            // A second full pass over the same items picks up only the two rows skipped above. If
            // both names are absent, nothing is added here.
            foreach (var item in res.Chromatogram.Averages.Items)
            {
                if (item.Name.Equals("*") | item.Name.Equals(Properties.Resources.DhaNotIdentified))
                {
                    result.Add(new AveragesTable
                    {
                        Group = item.Name,
                        MolecularMass = item.Mass,
                        SaturatedVapourPressure = item.Pressure,
                        RelativeDensity420 = item.Density,
                        RelativeDensity1515 = item.Density15
                    });
                }
            }
            // The total comes from Averages.Total as already calculated, not from summing the rows
            // above.
            result.Add(new AveragesTable
            {
                Group = Properties.Resources.DhaTotal_Result,
                MolecularMass = res.Chromatogram.Averages.Total.Mass,
                SaturatedVapourPressure = res.Chromatogram.Averages.Total.Pressure,
                RelativeDensity420 = res.Chromatogram.Averages.Total.Density,
                RelativeDensity1515 = res.Chromatogram.Averages.Total.Density15
            });
            // Runs after the total row is added, so the total is formatted too. Unlike the other
            // tables, a missing value is shown as a formatted zero; with a format string such as
            // F2, NaN is displayed as 0.00.
            foreach (var item in result)
            {
                item.OutputMolecularMass = double.IsNaN(item.MolecularMass) | Utils.IsNull(item.MolecularMass) ? 0.ToString(round) : item.MolecularMass.ToString(round);
                item.OutputSaturatedVapourPressure = double.IsNaN(item.SaturatedVapourPressure) | Utils.IsNull(item.SaturatedVapourPressure) ? 0.ToString(round) : item.SaturatedVapourPressure.ToString(round);
                item.OutputRelativeDensity420 = double.IsNaN(item.RelativeDensity420) | Utils.IsNull(item.RelativeDensity420) ? 0.ToString(round) : item.RelativeDensity420.ToString(round);
                item.OutputRelativeDensity1515 = double.IsNaN(item.RelativeDensity1515) | Utils.IsNull(item.RelativeDensity1515) ? 0.ToString(round) : item.RelativeDensity1515.ToString(round);
            }
            return result;
        }

        /// <summary>
        /// Fills ValueOutput on every boiling group item of every hydrocarbon content group in
        /// place and returns nothing. A NaN value is shown as a formatted zero. Only NaN is checked
        /// here; Utils.IsNull is not used.
        /// </summary>
        private static void EditHydrocarbonContentTable(DhaResults res, string round)
        {
            foreach (var item in res.HydrocarbonContentInGasolineFraction.Groups)
            {
                foreach (var boilGroup in item.Items)
                {
                    boilGroup.ValueOutput = double.IsNaN(boilGroup.Value) ? 0.ToString(round) : boilGroup.Value.ToString(round);
                }
            }
        }

        /// <summary>
        /// Returns an empty list when res.Repeatability is null. Otherwise it builds one row per
        /// repeatability item, with every numeric column already formatted as text.
        /// </summary>
        private static List<RepTable> GetResultRepeatabilityTables(DhaResults res, string round)
        {
            var result = new List<RepTable>();
            if (res.Repeatability != null)
            {
                foreach (var rep in res.Repeatability.Items)
                {
                    // Missing chromatogram labels fall back to "#1" and "#2" so that each pair
                    // stays distinguishable. A missing group name or numeric value shows "-".
                    result.Add(new RepTable
                    {
                        Chromatogram1 = string.IsNullOrEmpty(rep.Chromatogram1) ? "#1" : rep.Chromatogram1,
                        Chromatogram2 = string.IsNullOrEmpty(rep.Chromatogram2) ? "#2" : rep.Chromatogram2,
                        GroupName = string.IsNullOrEmpty(rep.GroupName) ? "-" : rep.GroupName,
                        VolumePercents1 = double.IsNaN(rep.VolumePercents1) | Utils.IsNull(rep.VolumePercents1) ? "-" : rep.VolumePercents1.ToString(round),
                        VolumePercents2 = double.IsNaN(rep.VolumePercents2) | Utils.IsNull(rep.VolumePercents2) ? "-" : rep.VolumePercents2.ToString(round),
                        MassPercents1 = double.IsNaN(rep.MassPercents1) | Utils.IsNull(rep.MassPercents1) ? "-" : rep.MassPercents1.ToString(round),
                        MassPercents2 = double.IsNaN(rep.MassPercents2) | Utils.IsNull(rep.MassPercents2) ? "-" : rep.MassPercents2.ToString(round),
                        Difference = double.IsNaN(rep.Difference) | Utils.IsNull(rep.Difference) ? "-" : rep.Difference.ToString(round),
                        rMass = double.IsNaN(rep.rMass) | Utils.IsNull(rep.rMass) ? "-" : rep.rMass.ToString(round),
                        RMass = double.IsNaN(rep.RMass) | Utils.IsNull(rep.RMass) ? "-" : rep.RMass.ToString(round),
                    });
                }
            }
            return result;
        }

        /// <summary>
        /// Lists the source chromatograms oldest first by AnalyseDate. Missing fields become empty
        /// strings, and the number is formatted without the round format string.
        /// </summary>
        private static List<ChromatogramsForReport> GetResultChroms(List<Chromatogram.Model.Chromatogram> chromatograms)
        {
            var chroms = chromatograms.OrderBy(c => c.AnalyseDate);
            var result = new List<ChromatogramsForReport>();
            foreach (var chrom in chroms)
            {
                // AnalyseDate is formatted with the invariant culture, so the report text does not
                // depend on the machine's regional settings.
                result.Add(new ChromatogramsForReport
                {
                    ChromatogramNumber = double.IsNaN(chrom.Number) | Utils.IsNull(chrom.Number) ? "" : chrom.Number.ToString(),
                    Operator = Utils.IsNull(chrom.User) ? "" : chrom.User,
                    AnalyseDate = Utils.IsNull(chrom.AnalyseDate) ? "" : chrom.AnalyseDate.ToString(CultureInfo.InvariantCulture),
                    File = string.IsNullOrEmpty(chrom.Provider) ? "" : chrom.Provider,
                    Sample = string.IsNullOrEmpty(chrom.Sample.Name) ? "" : chrom.Sample.Name,
                    Comments = string.IsNullOrEmpty(chrom.Comment) ? "" : chrom.Comment
                });
            }
            return result;
        }

        #endregion
    }
}
