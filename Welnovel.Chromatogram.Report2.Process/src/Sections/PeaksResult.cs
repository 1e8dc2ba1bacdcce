/*
 * Builds the peak-results section of a chromatogram report: a settings description with one column
 * parameter per peak property, and a table built from those settings. Default creates the column
 * list and sets the shared static Version; GetReportSection takes the active parameters in their
 * stored order, writes one header per column, then one row per named peak, then an optional totals
 * row. Peaks come from the current chromatogram, or from every chromatogram in the package when
 * ReportExt.IsCallFromAverages is set. Each peak set is filtered and sorted first. The private
 * helpers compute averages, RSD values and calibration coefficients over that same peak array.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using System.Collections.ObjectModel;
using Welnovel.ReportHelper;
using Welnovel.Chromatogram.Report2.Process;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Chromatogram.Report2.Properties;

namespace Welnovel.Chromatogram.Report2.Sections
{
    using ReportHelper = Welnovel.Chromatogram.Report2.Process.ReportHelper;

    /// <summary>
    /// Class of sections productions of the all chromatogram peaks details
    /// </summary>
    public class PeaksResult
    {
        #region Const

        /// <summary>
        /// Section id
        /// </summary>
        public const string Id = "PeaksResult";

        /// <summary>
        /// Chromatogram number param id
        /// </summary>
        private const string ChromNumber = "ChromNumber";

        /// <summary>
        /// Peaks filter param id
        /// </summary>
        private const string PeaksFilter = "PeaksResultFilter";

        /// <summary>
        /// Peaks sorting param id
        /// </summary>
        private const string PeaksSort = "PeaksResultSort";

        /// <summary>
        /// Peaks limits param id
        /// </summary>
        private const string PeaksLimits = "PeaksResultLimits";

        /// <summary>
        /// Order peak param id
        /// </summary>
        private const string PeakOrder = "PeaksResultParam.OrdinalNumber";

        /// <summary>
        /// Peak name id
        /// </summary>
        private const string PeakName = "PeaksResultParam.Name";

        /// <summary>
        /// Peak group id
        /// </summary>
        private const string PeakGroup = "PeaksResultParam.Group";

        /// <summary>
        /// Peak group area id
        /// </summary>
        private const string PeakGroupArea = "PeaksResultParam.GroupArea";

        /// <summary>
        /// Peak group area percent id
        /// </summary>
        private const string PeakGroupAreaPercent = "PeaksResultParam.GroupAreaPercent";

        /// <summary>
        /// Peak group conc id
        /// </summary>
        private const string PeakGroupConc = "PeaksResultParam.GroupConc";

        /// <summary>
        /// Peak set time id
        /// </summary>
        private const string PeakTime = "PeaksResultParam.Time";

        /// <summary>
        /// Peak time from Retention id
        /// </summary>
        private const string PeakTimeSet = "PeaksResultParam.Retention.Time.Value";

        /// <summary>
        /// Average peak time id
        /// </summary>
        private const string PeakTimeAvg = "AvgTime";

        /// <summary>
        /// Peak set index id
        /// </summary>
        private const string PeakIndexSet = "PeaksResultParam.Retention.Index.Value";

        /// <summary>
        /// Peak index id
        /// </summary>
        private const string PeakIndex = "PeaksResultParam.Calculation.Index";

        /// <summary>
        /// Peak area id
        /// </summary>
        private const string PeakArea = "PeaksResultParam.Calculation.Area";

        /// <summary>
        /// Peak area percent id
        /// </summary>
        private const string PeakAreaPercent = "PeaksResultParam.Calculation.AreaPercent";

        /// <summary>
        /// Average peak area id
        /// </summary>
        private const string PeakAreaAvg = "AvgArea";

        /// <summary>
        /// Peak height id
        /// </summary>
        private const string PeakHeight = "PeaksResultParam.Calculation.Height";

        /// <summary>
        /// Peak height percent id
        /// </summary>
        private const string PeakHeightPercent = "PeaksResultParam.Calculation.HeightPercent";

        /// <summary>
        /// Average peak height id
        /// </summary>
        private const string PeakHeightAvg = "AvgHeight";

        /// <summary>
        /// Peak standard id
        /// </summary>
        private const string PeakStandard = "PeaksResultParam.Standard";

        /// <summary>
        /// Peak function id
        /// </summary>
        private const string PeakFunction = "PeaksResultParam.CalibrationFunc";

        /// <summary>
        /// Function coefficients id
        /// </summary>
        private const string PeakFunctionK = "PeaksResultParam.CalibrationFuncK";

        /// <summary>
        /// Peak multiplier id
        /// </summary>
        private const string PeakMultiplier = "PeaksResultParam.Concentration.Multiplier";

        /// <summary>
        /// Peak concentration standard id
        /// </summary>
        private const string PeakConcStandard = "PeaksResultParam.Concentration.Value";

        /// <summary>
        /// Peak uncertainty standard id
        /// </summary>
        private const string PeakUncertStandard = "PeaksResultParam.Concentration.Delta";

        /// <summary>
        /// Peak max concentration id
        /// </summary>
        private const string PeakConcMax = "PeaksResultParam.Concentration.MaxLimit";

        /// <summary>
        /// Peak min concentration id
        /// </summary>
        private const string PeakConcMin = "PeaksResultParam.Concentration.MinLimit";

        /// <summary>
        /// Peak concentration id
        /// </summary>
        private const string PeakConc = "PeaksResultParam.Calculation.Concentration.Value";

        /// <summary>
        /// Peak uncertainty id
        /// </summary>
        private const string PeakUncert = "PeaksResultParam.Calculation.Concentration.Delta";

        /// <summary>
        /// Average peak concentration id
        /// </summary>
        private const string PeakConcAvg = "AvgConc";

        /// <summary>
        /// Peak concentration unit id
        /// </summary>
        private const string PeakUnit = "PeaksResultParam.Concentration.Unit";

        /// <summary>
        /// Peak theoretical plates id
        /// </summary>
        private const string PeakTheorPlates = "PeaksResultParam.Calculation.Plates";

        /// <summary>
        /// Peak Theor. plates per id
        /// </summary>
        private const string PeakTheorPlatesPerMeter = "PeaksResultParam.Calculation.PlatesPerMeter";

        /// <summary>
        /// Peak width id
        /// </summary>
        private const string PeakWidth = "PeaksResultParam.Calculation.Width";

        /// <summary>
        /// Peak resolution id
        /// </summary>
        private const string PeakResolution = "PeaksResultParam.Calculation.Resolution";

        /// <summary>
        /// Peak asymmetry id
        /// </summary>
        private const string PeakAsymmetry = "PeaksResultParam.Calculation.Asymmetry";

        /// <summary>
        /// Peak Accuracy id
        /// </summary>
        private const string PeakAccuracy = "PeaksResultParam.Calculation.Accuracy";

        /// <summary>
        /// Peak accuracy percent id
        /// </summary>
        private const string PeakAccuracyPercent = "PeaksResultParam.Calculation.AccuracyPercent";

        /// <summary>
        /// Peak signal noise id
        /// </summary>
        private const string PeakSignalNoise = "PeaksResultParam.Calculation.SignalNoise";


        /// <summary>
        /// Peak value id
        /// </summary>
        private const string PeakValue = "PeaksResultParam.Doubles.Value";

        /// <summary>
        /// Peak formula result id
        /// </summary>
        private const string PeakFormulaResult = "PeaksResultParam.FormulaResult.Value";

        /// <summary>
        /// Peak string id
        /// </summary>
        private const string PeakString = "PeaksResultParam.Strings.Value";

        /// <summary>
        /// Peak Detector id
        /// </summary>
        private const string PeakDetector = "PeaksResultParam.Detector";

        /// <summary>
        /// Average Count id
        /// </summary>
        private const string AverageCount = "AverageCount";

        /// <summary>
        /// Peak Rsd Area id
        /// </summary>
        private const string PeakRsdArea = "RsdArea";

        /// <summary>
        /// Peak Rsd Height id
        /// </summary>
        private const string PeakRsdHeight = "RsdHeight";

        /// <summary>
        /// Peak Rsd Time id
        /// </summary>
        private const string PeakRsdTime = "RsdTime";

        /// <summary>
        /// Peak Rsd Concentration id
        /// </summary>
        private const string PeakRsdConc = "RsdConc";

        #endregion Const

        #region Public Properties

        /// <summary>
        /// Gets or sets Version.
        /// Version changes to set defaults if call old settings.
        /// </summary>
        public static int Version { get; set; }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// The default settings of the section peaks result table
        /// </summary>
        /// <returns>
        /// The default settings
        /// </returns>
        public static SettingsSection Default()
        {
            // The static property is written here and then copied into the section, so any later
            // read of PeaksResult.Version returns 6 once Default has run.
            Version = 6;

            // The list order is the default column order, because GetReportSection keeps the
            // active parameters in list order. "F3" and "G3" are .NET numeric format strings:
            // fixed-point with three decimals and general format with three significant digits.
            // GetReportSection only builds a totals row when some parameter has DisplayTotals
            // equal to 1. Both -1 and 0 are below 1, so those columns get an empty gray totals
            // cell. Only peak name, time, concentration, unit and detector start active.
            SettingsSection section = new SettingsSection
            {
                Version = Version,
                Id = Id,
                Name = Id,
                IsActive = true,
                Parameters = new ObservableCollection<Parameter>
                {
                    new Parameter { Name = "CommonNewPdfPage", IsMovable = false, Value = false },
                    new Parameter { Name = "CommonHideHeader", IsMovable = false, Value = false },
                    new Parameter { Name = PeaksLimits, IsMovable = false, DisplayTotals = -1, Value = false },
                    new Parameter { Name = PeaksFilter, IsMovable = false, DisplayTotals = -1, Value = PeaksResultFilter.All },
                    new Parameter { Name = PeaksSort, IsMovable = false, DisplayTotals = -1, Value = SortingPeak.Basic },
                    new Parameter { Name = PeakName, IsMovable = true, IsLock = true, IsActive = true, DisplayTotals = -1, Value = string.Empty },
                    new Parameter { Name = ChromNumber, IsMovable = true, IsLock = true, IsActive = false, DisplayTotals = -1, Value = string.Empty },
                    new Parameter { Name = PeakOrder, IsMovable = true, IsLock = true, IsActive = false, DisplayTotals = -1, Value = "F0", Action = ActionId.RoundAndTotals },
                    new Parameter { Name = PeakGroup, IsMovable = true, IsLock = true, IsActive = false, DisplayTotals = -1, Value = string.Empty },
                    new Parameter { Name = PeakTimeSet, IsMovable = true, IsLock = true, IsActive = false, DisplayTotals = -1, Value = "F3", Action = ActionId.RoundAndTotals },
                    new Parameter { Name = PeakTime, IsMovable = true, IsLock = true, IsActive = true, DisplayTotals = -1, Value = "F3", Action = ActionId.RoundAndTotals },
                    new Parameter { Name = PeakTimeAvg, IsMovable = true, IsLock = true, IsActive = false, DisplayTotals = -1, Value = "F3", Action = ActionId.RoundAndTotals },

                    new Parameter { Name = PeakIndexSet, IsMovable = true, IsLock = true, IsActive = false, DisplayTotals = -1, Value = "F3", Action = ActionId.RoundAndTotals },
                    new Parameter { Name = PeakIndex, IsMovable = true, IsLock = true, IsActive = false, DisplayTotals = -1, Value = "F3", Action = ActionId.RoundAndTotals },
                    new Parameter { Name = PeakGroupArea, IsMovable = true, IsLock = true, IsActive = false, DisplayTotals = 0, Value = "F3", Action = ActionId.RoundAndTotals },
                    new Parameter { Name = PeakGroupAreaPercent, IsMovable = true, IsLock = true, IsActive = false, DisplayTotals = 0, Value = "F3", Action = ActionId.RoundAndTotals },
                    new Parameter { Name = PeakArea, IsMovable = true, IsLock = true, IsActive = false, DisplayTotals = 0, Value = "F3", Action = ActionId.RoundAndTotals },
                    new Parameter { Name = PeakAreaPercent, IsMovable = true, IsLock = true, IsActive = false, DisplayTotals = 0, Value = "F3", Action = ActionId.RoundAndTotals },
                    new Parameter { Name = PeakAreaAvg, IsMovable = true, IsLock = true, IsActive = false, DisplayTotals = -1, Value = "F3", Action = ActionId.RoundAndTotals },
                    new Parameter { Name = PeakHeight, IsMovable = true, IsLock = true, IsActive = false, DisplayTotals = 0, Value = "F3", Action = ActionId.RoundAndTotals },
                    new Parameter { Name = PeakHeightPercent, IsMovable = true, IsLock = true, IsActive = false, DisplayTotals = 0, Value = "F3", Action = ActionId.RoundAndTotals },
                    new Parameter { Name = PeakHeightAvg, IsMovable = true, IsLock = true, IsActive = false, DisplayTotals = -1, Value = "F3", Action = ActionId.RoundAndTotals },

                    new Parameter { Name = PeakStandard, IsMovable = true, IsLock = true, IsActive = false, DisplayTotals = -1 },
                    new Parameter { Name = PeakFunction, IsMovable = true, IsLock = true, IsActive = false, DisplayTotals = -1, Value = "F3", Action = ActionId.RoundAndTotals },
                    new Parameter { Name = PeakFunctionK, IsMovable = true, IsLock = true, IsActive = false, DisplayTotals = -1, Value = "F3", Action = ActionId.RoundAndTotals },
                    new Parameter { Name = PeakMultiplier, IsMovable = true, IsLock = true, IsActive = false, DisplayTotals = -1, Value = "F3", Action = ActionId.RoundAndTotals },
                    new Parameter { Name = PeakConcStandard, IsMovable = true, IsLock = true, IsActive = false, DisplayTotals = -1, Value = "G3", Action = ActionId.RoundAndTotals },
                    new Parameter { Name = PeakUncertStandard, IsMovable = true, IsLock = true, IsActive = false, DisplayTotals = -1, Value = "G3", Action = ActionId.RoundAndTotals },
                    new Parameter { Name = PeakConcMin, IsMovable = true, IsLock = true, IsActive = false, DisplayTotals = -1, Value = "G3", Action = ActionId.RoundAndTotals },
                    new Parameter { Name = PeakConcMax, IsMovable = true, IsLock = true, IsActive = false, DisplayTotals = -1, Value = "G3", Action = ActionId.RoundAndTotals },
                    new Parameter { Name = PeakGroupConc, IsMovable = true, IsLock = true, IsActive = false, DisplayTotals = 0, Value = "G3", Action = ActionId.RoundAndTotals },
                    new Parameter { Name = PeakConc, IsMovable = true, IsLock = true, IsActive = true, DisplayTotals = 0, Value = "G3", Action = ActionId.RoundAndTotals },
                    new Parameter { Name = PeakUncert, IsMovable = true, IsLock = true, IsActive = false, DisplayTotals = -1, Value = "G3", Action = ActionId.RoundAndTotals },
                    new Parameter { Name = PeakConcAvg, IsMovable = true, IsLock = true, IsActive = false, DisplayTotals = 0, Value = "G3", Action = ActionId.RoundAndTotals },
                    new Parameter { Name = PeakUnit, IsMovable = true, IsLock = true, IsActive = true, Value = string.Empty },

                    new Parameter { Name = PeakTheorPlates, IsMovable = true, IsLock = true, IsActive = false, DisplayTotals = -1, Value = "F3", Action = ActionId.RoundAndTotals },
                    new Parameter { Name = PeakTheorPlatesPerMeter, IsMovable = true, IsLock = true, IsActive = false, DisplayTotals = -1, Value = "F3", Action = ActionId.RoundAndTotals },
                    new Parameter { Name = PeakWidth, IsMovable = true, IsLock = true, IsActive = false, DisplayTotals = -1, Value = "F3", Action = ActionId.RoundAndTotals },
                    new Parameter { Name = PeakResolution, IsMovable = true, IsLock = true, IsActive = false, DisplayTotals = -1, Value = "F3", Action = ActionId.RoundAndTotals },
                    new Parameter { Name = PeakAsymmetry, IsMovable = true, IsLock = true, IsActive = false, DisplayTotals = -1, Value = "F3", Action = ActionId.RoundAndTotals },
                    new Parameter { Name = PeakAccuracy, IsMovable = true, IsLock = true, IsActive = false, DisplayTotals = -1, Value = "F3", Action = ActionId.RoundAndTotals },
                    new Parameter { Name = PeakAccuracyPercent, IsMovable = true, IsLock = true, IsActive = false, DisplayTotals = -1, Value = "F3", Action = ActionId.RoundAndTotals },
                    new Parameter { Name = PeakSignalNoise, IsMovable = true, IsLock = true, IsActive = false, DisplayTotals = -1, Value = "F3", Action = ActionId.RoundAndTotals },
                    new Parameter { Name = PeakRsdTime, IsMovable = true, IsLock = true, IsActive = false, DisplayTotals = -1, Value = "F3", Action = ActionId.RoundAndTotals },
                    new Parameter { Name = PeakRsdArea, IsMovable = true, IsLock = true, IsActive = false, DisplayTotals = -1, Value = "F3", Action = ActionId.RoundAndTotals },
                    new Parameter { Name = PeakRsdHeight, IsMovable = true, IsLock = true, IsActive = false, DisplayTotals = -1, Value = "F3", Action = ActionId.RoundAndTotals },
                    new Parameter { Name = PeakRsdConc, IsMovable = true, IsLock = true, IsActive = false, DisplayTotals = -1, Value = "F3", Action = ActionId.RoundAndTotals }
                }
            };

            // 10 times for formula results
            for (int i = 0; i < 10; i++)
            {
                // Each pass adds one indexed column, named from the base id, an underscore and the
                // index (0 to 9). The totals code removes the underscore to get the property path,
                // so "PeaksResultParam.FormulaResult.Value_3" becomes "FormulaResult.Value3".
                Parameter param = new Parameter
                {
                    Name = string.Format("{0}_{1}", PeakFormulaResult, i),
                    IsMovable = true,
                    IsLock = true,
                    IsActive = false,
                    Value = "F3",
                    Action = ActionId.RoundAndTotals
                };
                // These are appended after the fixed list, so the formula columns follow the RSD
                // columns in the default order.
                section.Parameters.Add(param);
            }

            // 10 times for values in peak table
            for (int i = 0; i < 10; i++)
            {
                // The same indexed naming is used for the ten numeric peak-table values, which are
                // also inactive and rounded to three decimals by default.
                Parameter param = new Parameter
                {
                    Name = string.Format("{0}_{1}", PeakValue, i),
                    IsMovable = true,
                    IsLock = true,
                    IsActive = false,
                    Value = "F3",
                    Action = ActionId.RoundAndTotals
                };
                section.Parameters.Add(param);
            }

            // 10 times for strings in peak table
            for (int i = 0; i < 10; i++)
            {
                // String columns get an empty format and no RoundAndTotals action, because their
                // values are text and are never rounded.
                Parameter param = new Parameter
                {
                    Name = string.Format("{0}_{1}", PeakString, i),
                    IsMovable = true,
                    IsLock = true,
                    IsActive = false,
                    Value = string.Empty
                };
                section.Parameters.Add(param);
            }

            // The detector column is added last, so it comes after the thirty indexed columns. It
            // is active by default.
            section.Parameters.Add(new Parameter { Name = PeakDetector, IsMovable = true, IsLock = true, IsActive = true, DisplayTotals = -1, Value = string.Empty });

            // GetReportSection compares param.Id against the constants, so every parameter needs
            // Id equal to its Name. Without this loop no column would match a special case.
            foreach (Parameter par in section.Parameters)
            {
                par.Id = par.Name;
            }

            // The caller receives a new section with a new parameter collection on every call, so
            // changes made to one result do not affect later defaults.
            return section;
        }

        /// <summary>
        /// Gets report section
        /// </summary>
        /// <param name="data">
        /// The data
        /// </param>
        /// <param name="settingsSection">
        /// The settings section
        /// </param>
        /// <returns>
        /// Report section
        /// </returns>
        public static ReportSection GetReportSection(PluginData data, SettingsSection settingsSection)
        {
            // Autocalibration, including the isotope variant, changes three things below: the
            // section gets a totals note, the totals label gets a "*" prefix, and totals only
            // include peaks that have a Standard.
            var isAutocaliration = data.Package.Chromatogram.ProcessCalibration.Type == CalibrationType.AutoCalibration || 
                data.Package.Chromatogram.ProcessCalibration.Type == CalibrationType.AutoIsotopeCalibration;

            // Messages always holds a Cells instance: either the note text or an empty one.
            ReportSection result = new ReportSection
            {
                Id = Id,
                Name = settingsSection.GetName(),
                IsNewPdfPage = ReportHelper.IsNewPage(settingsSection),
                SubSections = new List<ReportSubSection>(),
                Messages = isAutocaliration ? new Cells(Properties.Resources.PeaksResultTotalsNote) : new Cells()
            };

            // All peak columns and rows go into this single text-table subsection.
            ReportSubSection subSection = new ReportSubSection { Id = Id, Style = TableStyle.TextTable };

            // Only active parameters become columns, and their order here is the column order used
            // for headers, row cells and GroupForColumns.
            var peakParams = settingsSection.Parameters.Where(p => p.IsActive).ToList();

            // The fallbacks passed here (false, All, Basic) are the same values Default stores, so
            // a section without these parameters behaves like a default one.
            bool limitsForConc = ReportHelper.GetValue(settingsSection, PeaksLimits, false);

            var peaksFilter = ReportHelper.GetValue(settingsSection, PeaksFilter, PeaksResultFilter.All);

            var peaksSort = ReportHelper.GetValue(settingsSection, PeaksSort, SortingPeak.Basic);

            // In averages mode every chromatogram of the package contributes peaks, so the same
            // peak name can appear in several rows. Otherwise only the current chromatogram is
            // used.
            var chroms = ReportExt.IsCallFromAverages
                ? (IEnumerable<Model.Chromatogram>)data.Package.AllChromatograms
                : new[] { data.Package.Chromatogram };

            // List of all chromatogram peaks
            var allPeaks = chroms.GetAllPeaks().SetFilter(peaksFilter).Sort(peaksSort).ToArray();

            // The widest coefficient list among the filtered peaks sets how many K columns appear.
            // It is computed before the headers because the header count depends on it. The array
            // is enumerated many more times below.
            int calibrationFactorCount = GetCalibrationFactorCount(allPeaks);

            // Header keys are added in the same order as the row cells so that keys and cells line
            // up.
            foreach (Parameter param in peakParams)
            {
                if (param.Id == PeakFunctionK)
                {
                    // Headers are written from the highest index down: a count of 3 gives K2, K1,
                    // K0. A count of 0 adds no K column at all.
                    for (int i = calibrationFactorCount - 1; i >= 0; i--)
                    {
                        subSection.AddKeyAndSimpleHeader(string.Format("K{0}", i), string.Format("K{0}", i));
                    }
                }
                else
                {
                    // The header key drops the "PeaksResultParam." prefix, while the row code
                    // below keeps the full Id when it reads cell values.
                    var key = SimplifyKey(param.Id);
                    string header = ReportHelper.GetResValue(param.Name);

                    subSection.AddKeyAndSimpleHeader(key, header.Break());
                }
            }

            // GroupForColumns holds positions in peakParams. In averages mode every column except
            // the chromatogram number is grouped. Otherwise only ids containing "Group" are
            // grouped.
            ReportTable table = new ReportTable();
            // IndexOf finds the position of the parameter within the active list, not within the
            // full settings list.
            subSection.GroupForColumns = ReportExt.IsCallFromAverages
                ? peakParams.Where(p => p.Id != ChromNumber).Select(p => peakParams.IndexOf(p)).ToList()
                : peakParams.Where(p => p.Id.Contains("Group")).Select(p => peakParams.IndexOf(p)).ToList();

            // List of unique peak names
            var peakNameList = allPeaks.Select(p => p.Name).Distinct().ToArray();

            // The counter grows once per added cell across all rows, except the K cells, so it
            // alternates between even and odd from one cell to the next.
            int count = 0;
            foreach (var peak in allPeaks)
            {
                Cells cells = new Cells();
                // peakNameList is built from allPeaks, so any non-null name is always found. A
                // peak whose Name is null returns null either way, so no row is written for it.
                if (peakNameList.FirstOrDefault(p => p == peak.Name) != null)
                {
                    foreach (Parameter param in peakParams)
                    {
                        // The format is read per parameter by name. It is used both for rounding
                        // and as the format passed with each cell.
                        string roundFormat = ReportHelper.GetRoundFormat(settingsSection, param.Name);

                        // Row values use the full parameter Id as the path, unlike the simplified
                        // header key.
                        string key = param.Id;
                        object value = null;
                        CellStyle style = new CellStyle();
                        // RSD and average columns need a peak name to collect the matching peaks.
                        // Without a name they fall through to the plain cell lookup in the last
                        // branch.
                        if (param.Id.Contains("Rsd") && !string.IsNullOrEmpty(peak.Name))
                        {
                            value = CalcRsd(allPeaks, peak.Name, param.Id);
                        }
                        else if (param.Id.Contains("Avg") && !string.IsNullOrEmpty(peak.Name))
                        {
                            // The average is taken over every peak in allPeaks with this name, so
                            // in averages mode it spans all chromatograms. "AverageCount" does not
                            // contain "Avg" and is handled in the last branch.
                            value = CalcAvg(allPeaks, peak.Name, param.Id);
                            // When CalcAvg returns NaN, both comparisons are false and the NaN
                            // value is kept unchanged, but the warning style is still set.
                            if (limitsForConc && param.Id == PeakConcAvg)
                            {
                                object val = value;
                                // The maximum is checked first, then the minimum, so a value below
                                // the minimum ends up as the "&lt;" text. The warning style is
                                // added whether or not the value is out of range.
                                if ((double)value > peak.Concentration.MaxLimit)
                                {
                                    val = "&gt;" + ReportExt.Round(peak.Concentration.MaxLimit, roundFormat);
                                }
                                if ((double)value < peak.Concentration.MinLimit)
                                {
                                    val = "&lt;" + ReportExt.Round(peak.Concentration.MinLimit, roundFormat);
                                }
                                value = val;
                                style |= CellStyle.WarningNumeric;
                            }
                        }
                        else if (param.Id == ChromNumber)
                        {
                            // This takes the number of the chromatogram the peak came from. It is
                            // the only way to tell same-named rows apart in averages mode.
                            value = peak.Chromatogram.Number;
                        }
                        else
                        {
                            if (param.Id == PeakFunctionK)
                            {
                                // GetCalibrationFactors fills index i with K[i], so reversing it
                                // matches the descending headers. K = [a, b, c] becomes [c, b, a]
                                // under K2, K1, K0.
                                var calibrationFactors = Enumerable.Reverse(GetCalibrationFactors(peak, calibrationFactorCount)).ToArray();
                                for (int iK = 0; iK < calibrationFactorCount; iK++)
                                {
                                    // One cell is added per K column. The padding NaN values keep
                                    // the row width equal to the header count.
                                    cells.AddCell(calibrationFactors[iK], style, roundFormat);
                                }
                                // The K cells are complete at this point, so the spacing step, the
                                // shared AddCell call and the counter increment are skipped.
                                continue;
                            }

                            // A column with the id "AverageCount" counts matching peaks across the
                            // package. Every other id is read from the peak by path with the
                            // column format.
                            value = key == AverageCount 
                                ? GetAverageCount(data, peak.Name) 
                                : ReportHelper.GetCellValue(peak, key, roundFormat);

                            // For an in-range value, val stays the original double. That double is
                            // later rounded by the non-Group step below.
                            if (limitsForConc && param.Id == PeakConc)
                            {
                                object val = value;
                                // This follows the same rule as the average column: above MaxLimit
                                // shows "&gt;" plus the rounded limit, below MinLimit shows "&lt;"
                                // plus the rounded limit, and the minimum check wins if both
                                // apply. The cast assumes the cell value is a double.
                                if ((double)value > peak.Concentration.MaxLimit)
                                {
                                    val = "&gt;" + ReportExt.Round(peak.Concentration.MaxLimit, roundFormat);
                                }
                                if ((double)value < peak.Concentration.MinLimit)
                                {
                                    val = "&lt;" + ReportExt.Round(peak.Concentration.MinLimit, roundFormat);
                                }
                                value = val;
                                style |= CellStyle.WarningNumeric;
                            }
                        }

                        // Group columns skip both the alternating space and the explicit rounding,
                        // so their value is passed as read.
                        if (!param.Id.Contains("Group"))
                        {
                            // Even counts add nothing and odd counts add one space, so
                            // neighbouring cells differ by a single space.
                            var space = count % 2 == 0 ? "" : " ";
                            // Strings, including the limit texts such as "&gt;" plus a rounded
                            // limit, get the space appended at the end.
                            if (value.GetType().Name == "String")
                            {
                                value = value + space;
                            }

                            // Doubles are rounded to text here with the space in front, so after
                            // this step the cell holds a string. The warning style is added to
                            // every such numeric cell.
                            if (value.GetType().Name == "Double")
                            {
                                value = space + ReportExt.Round((double)value, roundFormat);
                                style |= CellStyle.WarningNumeric;
                            }
                        }

                        // Each cell is added with its format string, in the same order as the
                        // header keys.
                        cells.AddCell(value, style, roundFormat);
                        // The counter is shared across rows, so the first cell of a row depends on
                        // how many cells came before it.
                        ++count;
                    }

                    table.Add(cells);
                }
            }

            // The "*" matches the note added to Messages in autocalibration mode.
            string prefix = isAutocaliration ? "*" : string.Empty;
            // The default settings have no column with DisplayTotals equal to 1, so this row only
            // appears after the settings have been changed.
            if (peakParams.Any(p => p.DisplayTotals == 1))
            {
                Cells cells = new Cells();
                foreach (Parameter param in peakParams)
                {
                    // The name column holds the totals label instead of a sum.
                    if (param.Id == PeakName)
                    {
                        cells.AddCell(prefix + Resources.CommonTotals, CellStyle.TxtReport | CellStyle.BoldText, "R");
                        continue;
                    }
                    
                    // Columns with DisplayTotals of 0 or -1 get an empty gray placeholder, so the
                    // totals row keeps the table width.
                    if (param.DisplayTotals < 1)
                    {
                        cells.AddCell(string.Empty, CellStyle.Gray | CellStyle.TxtReport, "R");
                        continue;
                    }

                    string roundFormat = ReportHelper.GetRoundFormat(settingsSection, param.Name);

                    // The prefix and underscores are removed to get a property path. For example,
                    // "PeaksResultParam.Doubles.Value_2" becomes "Doubles.Value2".
                    var key = param.Id.Replace("PeaksResultParam.", "").Replace("_", "");
                    // In averages mode, values under "Calculation." are read from "Calculation2."
                    // instead, so "Calculation.Area" becomes "Calculation2.Area".
                    if (ReportExt.IsCallFromAverages && key.Contains("Calculation."))
                    {
                        key = key.Replace("Calculation.", "Calculation2.");
                    }

                    // The type of the first peak's value decides whether the column is summed.
                    // With no peaks the type is empty and no total is written.
                    var firstPeak = allPeaks.FirstOrDefault();
                    // A null value also gives an empty type name through the null-conditional and
                    // the coalescing operator.
                    var type = (firstPeak == null ? null : Common.GetValue(firstPeak, key)?.GetType().Name) ?? "";

                    // Only Double and integer-typed values are summed. Other types add no total
                    // cell for that column.
                    if ((type == "Double") || (type.Contains("Int")))
                    {
                        // Under autocalibration, peaks without a Standard are left out of the
                        // total.
                        var seq = isAutocaliration
                            ? allPeaks.Where(p => !string.IsNullOrEmpty(p.Standard))
                            : allPeaks;

                        var arr = seq.Select(p => Convert.ToDouble(Common.GetValue(p, key))).ToArray();

                        // Several peaks share one group value. Collapsing repeats makes each group
                        // count once: [5, 5, 3] becomes [5, 3], for a total of 8.
                        if (key.Contains("Group"))
                        {
                            // Grouping by value gives one entry per distinct number. The IsEqual
                            // lookup then picks one representative from the array for each entry.
                            var groups = arr.GroupBy(a => a);
                            arr = groups.Select(g => arr.FirstOrDefault(a => a.IsEqual(g.Key, 1e-15))).ToArray();
                        }

                        // NaN values are dropped, so one missing value does not turn the whole
                        // total into NaN. If all values are NaN, the sum is 0.
                        var total = arr.Where(a => !double.IsNaN(a)).Sum(a => a);
                        cells.AddCell(total, CellStyle.TxtReport | CellStyle.BoldText, roundFormat);
                    }
                }

                table.Add(cells);
            }

            // The table holds the data rows and, when enabled, the totals row as its last row.
            subSection.Table = table;
            result.AddSubSection(subSection);
          
            return result;
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Parameter name
        /// </summary>
        /// <param name="key">
        /// The key.
        /// </param>
        /// <returns>
        /// Parameter name
        /// </returns>
        private static string SimplifyKey(string key)
        {
            // Only the first occurrence of the prefix text is removed, if any, e.g.
            // "PeaksResultParam.Calculation.Area" gives "Calculation.Area".
            return key.Replace("PeaksResultParam.", "");
        }

        /// <summary>
        /// Gets the average count.
        /// </summary>
        /// <param name="data">
        /// The data.
        /// </param>
        /// <param name="name">
        /// The name.
        /// </param>
        /// <returns>
        /// The average count.
        /// </returns>
        private static object GetAverageCount(Model.PluginData data, string name)
        {
            // This always looks at every chromatogram in the package, even outside averages mode.
            // Each integrable channel counts at most once: only its first peak with this name and
            // a positive area is taken. Three chromatograms with two integrable channels each,
            // where four channels hold such a peak, give 4.
            return data.Package.AllChromatograms.Sum(chromatogram =>
                chromatogram.Channels.Where(c => c.IsIntegrable).
                    Select(channel => channel.Peaks.FirstOrDefault(p => p.Name == name && p.Calculation.Area > 0)).
                    Where(peak => peak != null).Count());
        }

        /// <summary>
        /// rsd calculation
        /// </summary>
        /// <param name="allPeaks">
        /// The all peaks.
        /// </param>
        /// <param name="name">
        /// The name.
        /// </param>
        /// <param name="id">
        /// The id.
        /// </param>
        /// <returns>
        /// Rsd for calculation
        /// </returns>
        private static double CalcRsd(IEnumerable<PeakTuple> allPeaks, string name, string id)
        {
            // The RSD column id is mapped to the peak property path used by Common.GetValue.
            string path = "";
            switch (id)
            {
                case PeakRsdTime: path = "Time"; break;
                case PeakRsdArea: path = "Calculation.Area"; break;
                case PeakRsdHeight: path = "Calculation.Height"; break;
                case PeakRsdConc: path = "Calculation.Concentration.Value"; break;
            }

            // The RSD is computed over every peak in the array with this name. The cast unboxes
            // each value, so the property at the path must hold a double.
            return allPeaks.Where(p => p.Name == name)
                .Select(p => (double)Common.GetValue(p, path))
                .CalcRsd();
        }

        /// <summary>
        /// average calculation
        /// </summary>
        /// <param name="allPeaks">
        /// The all peaks.
        /// </param>
        /// <param name="name">
        /// The name.
        /// </param>
        /// <param name="id">
        /// The id.
        /// </param>
        /// <returns>
        /// Average for calculation
        /// </returns>
        private static double CalcAvg(IEnumerable<PeakTuple> allPeaks, string name, string id)
        {
            // This uses the same id-to-path mapping as CalcRsd, for the four average columns.
            string path = "";
            switch (id)
            {
                case PeakTimeAvg: path = "Time"; break;
                case PeakAreaAvg: path = "Calculation.Area"; break;
                case PeakHeightAvg: path = "Calculation.Height"; break;
                case PeakConcAvg: path = "Calculation.Concentration.Value"; break;
            }

            // NaN values are dropped before averaging. The result is NaN when no value is left.
            return allPeaks.Where(p => p.Name == name)
                .Select(p => (double)Common.GetValue(p, path))
                .Where(d => !double.IsNaN(d))
                .DefaultIfEmpty(double.NaN)
                .Average();
        }

        /// <summary>
        /// count of max calibration factors
        /// </summary>
        /// <param name="allPeaks">
        /// The all peaks.
        /// </param>
        /// <returns>
        /// Number of calibration coefficients
        /// </returns>
        private static int GetCalibrationFactorCount(IEnumerable<PeakTuple> allPeaks)
        {
            // Starting at 0 means an empty array, or peaks without calibration functions, produce
            // no K columns.
            int result = 0;
            foreach (PeakTuple peak in allPeaks)
            {
                // Peaks without a calibration function are skipped and do not affect the maximum.
                CalibrationFunction function = peak.CalibrationFunc;
                if (function == null)
                {
                    continue;
                }

                // The switch matches exact runtime type names. Any other type name leaves count at
                // 0.
                string peakType = function.GetType().Name;
                int count = 0;
                switch (peakType)
                {
                    // A polynomial function contributes one column per coefficient in K.
                    case "PolynomialCalibrationFunction":
                        count = (function as PolynomialCalibrationFunction).K.Count;
                        break;
                    case "TabularCalibrationFunction":
                    case "AverageCalibrationFunction":
                        count = 1;
                        break;
                    // Piecewise functions add no columns of their own.
                    case "PiecewiseCalibrationFunction":
                        count = 0;
                        break;
                }

                // The largest count wins. Polynomial peaks with 3 coefficients and a tabular peak
                // give 3.
                if (count > result)
                {
                    result = count;
                }
            }

            // This value is passed back as calibrationFactorsCount, so each peak's array has one
            // slot per K header.
            return result;
        }

        /// <summary>
        /// calibration factors
        /// </summary>
        /// <param name="peak">
        /// Peak
        /// </param>
        /// <param name="calibrationFactorsCount">
        /// Number of calibration coefficients
        /// </param>
        /// <returns>
        /// Calibration coefficients
        /// </returns>
        private static double[] GetCalibrationFactors(PeakTuple peak, int calibrationFactorsCount)
        {
            // Every slot starts as NaN, so a slot with no coefficient still produces a cell and
            // the row width stays the same.
            double[] result = Enumerable.Repeat<double>(double.NaN, calibrationFactorsCount).ToArray();
            CalibrationFunction function = peak.CalibrationFunc;
            // Without a function, the row gets calibrationFactorsCount NaN cells.
            if (function == null)
            {
                return result;
            }

            // The type-name switch matches the one in GetCalibrationFactorCount, so the same
            // function types give coefficients here.
            var peakType = function.GetType().Name;
            switch (peakType)
            {
                case "PolynomialCalibrationFunction":
                    // Coefficients are copied by index until either the slots or K run out. K =
                    // [a, b] with 3 slots gives [a, b, NaN], shown as NaN, b, a under K2, K1, K0.
                    var k = (function as PolynomialCalibrationFunction).K.ToArray();
                    for (int i = 0; i < calibrationFactorsCount; i++)
                    {
                        // This stops before reading past the end of K when this peak has fewer
                        // coefficients than the widest one.
                        if (i > k.Length - 1)
                        {
                            break;
                        }
                        result[i] = k[i];
                    }
                   
                    break;
                case "TabularCalibrationFunction":
                    // With more than one slot, the single K goes to index 1, which is shown under
                    // the K1 header after the reversal. With one slot it goes to index 0, shown
                    // under K0. Any tabular peak makes the count at least 1, so index 0 always
                    // exists here.
                    if (calibrationFactorsCount > 1)
                    {
                        result[1] = (function as TabularCalibrationFunction).K;
                    }
                    else
                    {
                        result[0] = (function as TabularCalibrationFunction).K;
                    }

                    break;
                // Average functions place their single K the same way as tabular ones.
                case "AverageCalibrationFunction":
                    if (calibrationFactorsCount > 1)
                    {
                        result[1] = (function as AverageCalibrationFunction).K;
                    }
                    else
                    {
                        result[0] = (function as AverageCalibrationFunction).K;
                    }
                    break;
                // Piecewise functions leave every slot as NaN.
                case "PiecewiseCalibrationFunction":
                    break;
            }

            // The array is in ascending K order. The caller reverses it to match the headers.
            return result;
        }

        #endregion Private Methods
    }
}
