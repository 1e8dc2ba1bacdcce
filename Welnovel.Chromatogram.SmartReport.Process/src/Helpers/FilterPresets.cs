/*
 * Supplies named row filters for particular report tables. Each preset pairs a display name from
 * the resources with a filter expression over bracketed data paths, and each preset class lists
 * the same five choices for one data shape: peaks read through Main Peaks, through
 * Extension.ReportLine.Peak, or through Extension.ReportLine.PeaksTuple. FilterPresetsManager
 * picks the set from the table's name, and callers enumerate it in declared order.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Chromatogram.SmartReport.Process.Properties;

namespace Welnovel.Chromatogram.SmartReport.Process.Helpers
{
    /// <summary>
    /// Name and filter pair whose values are fixed by the constructor.
    /// </summary>
    public class FilterPreset
    {
        public FilterPreset(string name, string filter)
        {
            Name = name;
            Filter = filter;
        }

        public string Name { get; private set; }
        public string Filter { get; private set; }
    }

    /// <summary>
    /// Base for preset lists; subclasses supply only the typed enumerator, and the non-generic one
    /// forwards to it.
    /// </summary>
    public abstract class FilterPresets : IEnumerable<FilterPreset>
    {
        public abstract IEnumerator<FilterPreset> GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class TablePeakPresets : FilterPresets
    {
        /// <summary>
        /// Five presets in this order: no filter, IsPermanent peaks, IsPermanent with
        /// Concentration.Value above zero, peaks whose Points is not null, and those with Points
        /// and Concentration.Value above zero.
        /// </summary>
        private readonly FilterPreset[] _presets =
        {
            new FilterPreset(Resources.TablePeakPresets_AllPeaksAndComponents, string.Empty),
            new FilterPreset(Resources.TablePeakPresets_OnlyComponents,
                "[Main Peaks.Peak.IsPermanent]"),
            new FilterPreset(Resources.TablePeakPresets_OnlyComponentsWithConcentrationAboveZero,
                 "[Main Peaks.Peak.IsPermanent] && [Main Peaks.Peak.Calculation.Concentration.Value] > 0"),
            new FilterPreset(Resources.TablePeakPresets_AllPeaksOnChromatogram,
                "[Main Peaks.Peak.Points] != null"),
            new FilterPreset(Resources.TablePeakPresets_PeaksWithConcentrationAboveZero,
                "[Main Peaks.Peak.Points] != null && [Main Peaks.Peak.Calculation.Concentration.Value] > 0")
        };

        public override IEnumerator<FilterPreset> GetEnumerator()
        {
            return _presets.OfType<FilterPreset>().GetEnumerator();
        }
    }

    public class TableAveragesPresets : FilterPresets
    {
        /// <summary>
        /// Same five presets and display names as TablePeakPresets, with each path rooted at
        /// Extension.ReportLine.Peak instead of Main Peaks.
        /// </summary>
        private readonly FilterPreset[] _presets =
        {
            new FilterPreset(Resources.TablePeakPresets_AllPeaksAndComponents, string.Empty),
            new FilterPreset(Resources.TablePeakPresets_OnlyComponents,
                "[Extension.ReportLine.Peak.Peak.IsPermanent]"),
            new FilterPreset(Resources.TablePeakPresets_OnlyComponentsWithConcentrationAboveZero,
                "[Extension.ReportLine.Peak.Peak.IsPermanent] && [Extension.ReportLine.Peak.Peak.Calculation.Concentration.Value] > 0"),
            new FilterPreset(Resources.TablePeakPresets_AllPeaksOnChromatogram,
                "[Extension.ReportLine.Peak.Peak.Points] != null"),
            new FilterPreset(Resources.TablePeakPresets_PeaksWithConcentrationAboveZero,
                "[Extension.ReportLine.Peak.Peak.Points] != null && [Extension.ReportLine.Peak.Peak.Calculation.Concentration.Value] > 0")
        };

        public override IEnumerator<FilterPreset> GetEnumerator()
        {
            return _presets.OfType<FilterPreset>().GetEnumerator();
        }
    }

    public class TableAveragesDetailPresets : FilterPresets
    {
        /// <summary>
        /// Same five presets again, rooted at Extension.ReportLine.PeaksTuple.
        /// </summary>
        private readonly FilterPreset[] _presets =
        {
            new FilterPreset(Resources.TablePeakPresets_AllPeaksAndComponents, string.Empty),
            new FilterPreset(Resources.TablePeakPresets_OnlyComponents,
                "[Extension.ReportLine.PeaksTuple.Peak.IsPermanent]"),
            new FilterPreset(Resources.TablePeakPresets_OnlyComponentsWithConcentrationAboveZero,
                "[Extension.ReportLine.PeaksTuple.Peak.IsPermanent] && [Extension.ReportLine.PeaksTuple.Peak.Calculation.Concentration.Value] > 0"),
            new FilterPreset(Resources.TablePeakPresets_AllPeaksOnChromatogram,
                "[Extension.ReportLine.PeaksTuple.Peak.Points] != null"),
            new FilterPreset(Resources.TablePeakPresets_PeaksWithConcentrationAboveZero,
                "[Extension.ReportLine.PeaksTuple.Peak.Points] != null && [Extension.ReportLine.PeaksTuple.Peak.Calculation.Concentration.Value] > 0")
        };

        public override IEnumerator<FilterPreset> GetEnumerator()
        {
            return _presets.OfType<FilterPreset>().GetEnumerator();
        }
    }

    public static class FilterPresetsManager
    {
        /// <summary>
        /// Keys are base table names; each preset object is created once and shared by every
        /// lookup.
        /// </summary>
        private static readonly Dictionary<string, FilterPresets> Presets =
            new Dictionary<string, FilterPresets>
                {
                    {"pSlaveTablePeak", new TablePeakPresets()},
                    {"pSlaveTablePeakAverage", new TableAveragesPresets()},
                    {"pSlaveTableAveragesDetail", new TableAveragesDetailPresets()}
                };

        public static FilterPresets GetPresets(string tableName)
        {
            // Only the part before the first underscore is matched, so a cloned table such as
            // pSlaveTablePeak_CLONED_2 resolves to the pSlaveTablePeak entry; a name without an
            // underscore is used whole.
            string table = new string(tableName.TakeWhile(t => t != '_').ToArray());

            FilterPresets result;
            // Unknown tables return null rather than an empty set.
            return !Presets.TryGetValue(table, out result) ? null : result;
        }
    }
}
