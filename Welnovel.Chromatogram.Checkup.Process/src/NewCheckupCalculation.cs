/*
 * Runs the checkup calculation for each configured detector and stores the resulting report under
 * "NewCheckup" in the plugin data's object tables. For each detector setting, two sets of runs are
 * loaded from '|'-separated file lists: one for the main calculation and one for the signal-change
 * calculation. Each run is paired with the baseline chromatogram, or with itself when there is no
 * baseline. Channel modifications are applied next, and the leading peaks are found by channel
 * name and component name and flagged. The shared checkup calculation then runs through
 * CheckupSettingsMapper, which presents the common and per-detector settings as ICheckupSettings.
 */
using System;
using System.Linq;
using Welnovel.Chromatogram.Checkup.Process.Helpers;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Chromatogram.Manager;
using System.Collections.Generic;
using System.IO;

namespace Welnovel.Chromatogram.Checkup.Process
{
    /// <summary>
    /// Keeps no state of its own; all inputs and outputs pass through the PluginData argument.
    /// </summary>
    static class NewCheckupCalculation
    {
        /// <summary>
        /// Processes each detector setting in turn; a detector with no runs or no reference peak is
        /// skipped and gets no report entry.
        /// </summary>
        public static void Calc(PluginData data, Extras extras, Action checkCancel, ILog log)
        {
            // Building the settings reads the stored common and detector settings from the extras,
            // so each call works from the values saved there.
            var settings = new NewCheckupSettings(extras, data.Package.Chromatogram);
            var reportData = new NewCheckupReportData();
            reportData.CommonSettings = settings.CommonSettings;
            foreach (var detectorsSetting in settings.DetectorsSettings)
            {
                // Both sets use the same baseline path, so the baseline file is deserialized
                // separately for each set, twice per detector.
                var chromatograms = GetChromatograms(detectorsSetting.ChromatogramsForCalc, detectorsSetting.BaseLineChromatogram);
                var chromatogramsForSignalChangeCalc = GetChromatograms(detectorsSetting.ChromatogramsForSignalChangeCalc, detectorsSetting.BaseLineChromatogram);

                // Modifications are applied before peaks are read, so every wrapped channel and
                // its noise channel carries the configured value.
                MergeDetectorModifications(chromatograms, settings);
                // Each call applies every detector's setting, not just the current one's, so this
                // repeats once per detector; it assigns the same values each time.
                MergeDetectorModifications(chromatogramsForSignalChangeCalc, settings);

                // The empty check comes after both loads and merges, so that work is still done
                // for a detector that is then skipped.
                if (chromatograms.Count == 0) continue;
                // A peak counts only when its channel name equals the detector Name and its peak
                // name equals LeadingComponent; with three runs that each hold one such peak, this
                // yields three entries. The noise channel is captured from the peak's channel as
                // it is now.
                var leadingPeaks = chromatograms.SelectMany(ch => ch.Peaks).Where(p => p.ChannelName == detectorsSetting.Name && p.Name == detectorsSetting.LeadingComponent)
                                            .Select(p => new LeadingPeakChannel { Peak = p, Channel = p.Channel, NoiseChannel = p.Channel.NoiseChannel }).ToArray();
                if (leadingPeaks.Length == 0) continue;

                // All is used only to run the assignment on each peak; the assignment yields true,
                // so it never stops early.
                leadingPeaks.All(lp => lp.Peak.IsLeading = true);

                // Uses the same filter on the signal-change runs; this set is not checked for
                // emptiness, so CalcAverages may get an empty array.
                var leadingPeaks48 = chromatogramsForSignalChangeCalc.SelectMany(ch => ch.Peaks).Where(p => p.ChannelName == detectorsSetting.Name && p.Name == detectorsSetting.LeadingComponent)
                                            .Select(p => new LeadingPeakChannel { Peak = p, Channel = p.Channel, NoiseChannel = p.Channel.NoiseChannel }).ToArray();

                // Averages for the drift runs are computed before the main calculation, which may
                // depend on them.
                CheckupCalculation.CalcAverages(leadingPeaks48.Select(pch => pch.Peak).OfType<PeakWrapper>().ToArray());

                // The mapper reads the settings objects on every property access rather than
                // copying values.
                CheckupCalculation.Calc(chromatograms, chromatogramsForSignalChangeCalc, new CheckupSettingsMapper(settings.CommonSettings, detectorsSetting), log);

                // ToArray snapshots the lists of wrappers into the report.
                reportData.Detectors.Add(new ReportDetector { DetectorSettings = detectorsSetting, CalculationChromatograms = chromatograms.ToArray(), Calc48HoursChromatograms = chromatogramsForSignalChangeCalc.ToArray(),
                LeadingPeaks = leadingPeaks, LeadingPeaks48 = leadingPeaks48});

            }
            // The collected error text becomes the report comments after all detectors finish.
            reportData.Comments = ErrorList.Current.Text;
            // The report is stored even when every detector was skipped and Detectors is empty.
            data.ObjectTables["NewCheckup"] = reportData;
        }

        /// <summary>
        /// Example: with settings A (modification "x") and B (null), channels named A get "x",
        /// channels named B get "", and channels with other names are unchanged. If two settings
        /// share a name, the later one in the list wins.
        /// </summary>
        private static void MergeDetectorModifications(IEnumerable<ChromatogramWrapper> chromatograms, NewCheckupSettings settings)
        {
            // The channels of all wrappers are flattened once into an array and reused for every
            // setting.
            var all = chromatograms.SelectMany(ch => ch.Channels).ToArray();
            foreach (var detectorSetting in settings.DetectorsSettings)
            {
                // Channels are matched to settings by exact name; channels with no matching
                // setting keep their modification. A null setting becomes an empty string.
                foreach (var channel in all.Where(ch => ch.Name == detectorSetting.Name).ToArray())
                {
                    channel.Modification = detectorSetting.Modification ?? string.Empty;
                    // A channel may have no noise channel; then only the channel itself is
                    // updated.
                    if (channel.NoiseChannel != null) channel.NoiseChannel.Modification = detectorSetting.Modification ?? string.Empty;
                }
            }
        }

        /// <summary>
        /// Paths are separated by '|'; missing files are silently dropped, and an empty list comes
        /// back when nothing remains.
        /// </summary>
        private static IList<ChromatogramWrapper> GetChromatograms(string source, string baseLine)
        {
            var res = new List<ChromatogramWrapper>();
            // A null or empty source yields an empty list without touching the file system.
            if (string.IsNullOrEmpty(source)) return res;
            // Example: "a.chr||missing.chr" keeps only a.chr when it exists; the empty segment is
            // dropped because File.Exists returns false for it.
            var chromatografiPaths = source.Split('|').Where(File.Exists).ToArray();
            if (chromatografiPaths.Length == 0) return res;
            // The baseline is loaded once and shared by all runs; without a usable baseline each
            // run serves as its own noise chromatogram.
            var baseLinePackage = !string.IsNullOrEmpty(baseLine) && File.Exists(baseLine)
                                      ? ChromatogramPackageSerializer.Deserialize(baseLine, ChromatogramPackageDepth.FullPackage)
                                      : null;

            foreach (var path in chromatografiPaths)
            {
                // Runs are read only to the depth the calculation needs (main chromatogram,
                // channel properties, peaks and samples), while the baseline is read as a full
                // package.
                var chromatogramOnlyPackage = ChromatogramPackageSerializer.Deserialize(path, ChromatogramPackageDepth.MainChromatogram | ChromatogramPackageDepth.ChanneslProperties | ChromatogramPackageDepth.Peaks | ChromatogramPackageDepth.Samples);
                // Runs marked as noise are not measured themselves.
                if (chromatogramOnlyPackage.Chromatogram.Purpose == ChromatogramPurpose.Baseline) continue;
                // The wrapper takes the measured chromatogram first and the noise source second.
                res.Add(new ChromatogramWrapper(chromatogramOnlyPackage.Chromatogram,
                    baseLinePackage == null ? chromatogramOnlyPackage.Chromatogram : baseLinePackage.Chromatogram));
            }

            // The order of the paths in the source string is kept in the list.
            return res;
        }
    }

    /// <summary>
    /// Adapts the common and per-detector settings to ICheckupSettings; values this step does not
    /// configure are fixed constants, such as module number 0 and DpcIndex -1.
    /// </summary>
    class CheckupSettingsMapper : ICheckupSettings
    {
        /// <summary>
        /// Both references are kept as given, so later edits to either settings object show through
        /// the adapter.
        /// </summary>
        private readonly CommonSettings _commonSettings;
        private readonly DetectorSettings _detectorSettings;

        public CheckupSettingsMapper(CommonSettings commonSettings, DetectorSettings detectorSettings)
        {
            _commonSettings = commonSettings;
            _detectorSettings = detectorSettings;
        }

        /// <summary>
        /// Members are implemented explicitly, so they are reachable only through ICheckupSettings;
        /// Document is the one public member.
        /// </summary>
        string ICheckupSettings.InstrumentType
        {
            get { return _commonSettings.InstrumentType; }
        }

        bool ICheckupSettings.LoadLastBaseline
        {
            get { return _detectorSettings.LoadLastBaseLine; }
        }

        string ICheckupSettings.ChromatogramsForCalc
        {
            get { return _detectorSettings.ChromatogramsForCalc; }
        }

        IEnumerable<string> ICheckupSettings.GetChromatogramsForCalc()
        {
            // Unlike GetChromatograms, this neither checks that files exist nor drops empty
            // segments: "a||b" gives "a", "" and "b", and null or empty gives an empty array.
            return !string.IsNullOrEmpty(_detectorSettings.ChromatogramsForCalc) ? _detectorSettings.ChromatogramsForCalc.Split('|') : new string[0];
        }

        string ICheckupSettings.ChromatogramsForSignalChangeCalc
        {
            get { return _detectorSettings.ChromatogramsForSignalChangeCalc; }
        }

        ModuleType ICheckupSettings.ModuleType
        {
            // Always reports ModuleType.Dtp, whatever the detector settings say.
            get { return ModuleType.Dtp; }
        }

        uint ICheckupSettings.ChromatographNumber
        {
            get { return _commonSettings.ChromatographNumber; }
        }

        string ICheckupSettings.ChromatographSerialNumber
        {
            get { return _commonSettings.ChromatographSerialNumber; }
        }

        uint ICheckupSettings.ModuleNumber
        {
            // This adapter never describes a module: the number is 0 and IsModule below is false.
            get { return 0; }
        }

        bool ICheckupSettings.IsModule
        {
            get { return false; }
        }

        bool ICheckupSettings.CalcAnalysisSensivity
        {
            get { return _detectorSettings.CalcAnalysisSensivity; }
        }

        bool ICheckupSettings.CalcSignalChange
        {
            get { return _detectorSettings.CalcSignalChange; }
        }

        ConcentrationUnits ICheckupSettings.ConcentrationUnit
        {
            get { return _detectorSettings.ConcentrationUnit; }
        }

        string ICheckupSettings.ReferenceName
        {
            get { return _detectorSettings.ReferenceName; }
        }

        bool ICheckupSettings.GasFlowFromDetector
        {
            // The three "FromDetector" flags are all false; ambient temperature and pressure are
            // taken from the common settings further down.
            get { return false; }
        }

        bool ICheckupSettings.AmbientPressureFromDetector
        {
            get { return false; }
        }

        bool ICheckupSettings.AmbientTemperatureFromDetector
        {
            get { return false; }
        }

        int ICheckupSettings.DpcIndex
        {
            // DpcIndex is fixed at -1 for every detector.
            get { return -1; }
        }

        CalcLimitsMode ICheckupSettings.CalcLimitsMode
        {
            get { return _detectorSettings.CalcLimitsMode; }
        }

        bool ICheckupSettings.CalcAnormals
        {
            get { return _detectorSettings.CalcAnormals; }
        }

        double ICheckupSettings.Division
        {
            get { return _detectorSettings.Division; }
        }

        string ICheckupSettings.BaseLineChromatogram
        {
            get { return _detectorSettings.BaseLineChromatogram; }
        }

        double ICheckupSettings.DivisionCoefficient
        {
            get { return _detectorSettings.DivisionCoefficient; }
        }

        double ICheckupSettings.GasFlow
        {
            get { return _detectorSettings.GasFlow; }
        }

        double ICheckupSettings.Temperature
        {
            get { return _detectorSettings.Temperature; }
        }

        double ICheckupSettings.Pressure
        {
            get { return _detectorSettings.Pressure; }
        }

        double ICheckupSettings.PressureView
        {
            get { return _detectorSettings.PressureView; }
        }

        bool ICheckupSettings.IsColumnCapillary
        {
            get { return _detectorSettings.IsColumnCapillary; }
        }

        bool ICheckupSettings.IsInjectedWithAutosampler
        {
            get { return _detectorSettings.IsInjectedWithAutosampler; }
        }

        double ICheckupSettings.Volume
        {
            get { return _detectorSettings.Volume; }
        }

        double ICheckupSettings.FlowSpeed
        {
            get { return _detectorSettings.FlowSpeed; }
        }

        bool ICheckupSettings.CalcLimits
        {
            get { return _detectorSettings.CalcLimits; }
        }

        /// <summary>
        /// This member and the ones after it, up to PressureUnits, read the common settings shared
        /// by all detectors, not the per-detector settings.
        /// </summary>
        int ICheckupSettings.YearOfIssue
        {
            get { return _commonSettings.YearOfIssue; }
        }

        string ICheckupSettings.InstrumentOwner
        {
            get { return _commonSettings.InstrumentOwner; }
        }

        double ICheckupSettings.AmbientTemperature
        {
            get { return _commonSettings.AmbientTemperature; }
        }

        double ICheckupSettings.RelativeHumidity
        {
            get { return _commonSettings.RelativeHumidity; }
        }

        double ICheckupSettings.SupplyVoltage
        {
            get { return _commonSettings.SupplyVoltage; }
        }

        double ICheckupSettings.AmbientPressure
        {
            get { return _commonSettings.AmbientPressure; }
        }

        double ICheckupSettings.AmbientPressureView
        {
            get { return _commonSettings.AmbientPressureView; }
        }

        PressureUnits ICheckupSettings.PressureUnits
        {
            get { return _commonSettings.PressureUnits; }
        }

        INoiseSettings ICheckupSettings.NoiseSettings
        {
            // The noise settings object comes straight from the detector settings as is.
            get { return _detectorSettings.NoiseSettings; }
        }

        /// <summary>
        /// Document is declared public rather than explicitly, so callers can read it from the
        /// class type itself.
        /// </summary>
        public string Document
        {
            get { return _commonSettings.Document; }
        }
    }
}
