/*
 * Provides the extension methods that report sections and Render share. They read typed parameter
 * values out of section lists, resolve resource text and format a result cell. They also compute
 * the printable PDF width, flatten, filter and sort peaks, and choose a numeric format string.
 * Values come from Parameter.Value by a direct cast, so the caller's T must match what was stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Chromatogram.Report2.Properties;
using Welnovel.ReportHelper;

namespace Welnovel.Chromatogram.Report2.Process {
    public static class ReportHelper {
        /// <summary>
        /// Goes from the section list to the section with the given Id, then to its parameter with
        /// the given Name, returning def if either is missing; the cast throws when the stored
        /// Value is not a T.
        /// </summary>
        public static T GetValue<T>(this System.Collections.Generic.IEnumerable<SettingsSection> sections, string id, string key, T def) {

            if (!sections.Any())
                return def;
            var section = sections.FirstOrDefault(c => c.Id == id);
            if (section == null)
                return def;
            var paramSett = section.Parameters.FirstOrDefault(p => p.Name == key);
            if (paramSett == null)
                return def;
            return (T)paramSett.Value;
        }

        public static T GetValue<T>(this SettingsSection settingsSection, string key, T def = default(T)) {
            var ch = settingsSection.Parameters.FirstOrDefault(p => p.Name == key);

            return ch != null ? (T)ch.Value : def;
        }

        public static bool CheckActive(this SettingsSection settingsSection, string key)
            => settingsSection.Parameters.FirstOrDefault(p => p.Name == key)?.IsActive ?? false;

        public static bool IsNewPage(this SettingsSection settingsSection)
            => settingsSection.GetValue(ReportSettings.NewPdfPage, false);

        /// <summary>
        /// Strips "Special" and splits on underscores. For "SpecialMVI1329_2" the resource named
        /// "MVI1329" is looked up and "2" appended. When no such resource exists, the whole
        /// original key is used before appending, and any pieces after the second are dropped.
        /// </summary>
        public static string GetResValue(this string key) {
            var keys = key.Replace("Special", "").Split('_');
            var value = Resources.ResourceManager.GetString(keys[0]) ?? key;
            if (keys.Length > 1)
                value += keys[1];
            return value;
        }


        public static string Break(this string text) => string.IsNullOrEmpty(text) ? "" : text?.Replace("\r", "").Replace("\n", "<br>");

        public static object GetCellValue(this object obj, string key, string round = "") {
            // For example "PeaksResultParam.Area_Percent" becomes "AreaPercent" before it is
            // looked up on obj.
            key = key.Replace("PeaksResultParam" + ".", "").Replace("_", "");
            var val = Common.GetValue(obj, key);
            // Delta values become strings such as "±0.12" with format "F2", so they fall through
            // the type switch to the default branch.
            if (key.Contains(".Delta") && val is double)
                val = "±" + ((double)val).ToString(round);
            if (val == null)
                return "";
            // Switching on the type's simple name lets booleans print as localized yes/no and the
            // four listed calibration function types print as a formula through FuncToString.
            switch (val.GetType().Name) {
                case nameof(Boolean):
                    return (bool)val ? Resources.CommonYes : Resources.CommonNo;
                case nameof(PolynomialCalibrationFunction):
                case nameof(TabularCalibrationFunction):
                case nameof(AverageCalibrationFunction):
                case nameof(PiecewiseCalibrationFunction):
                    return ReportExt.FuncToString((CalibrationFunction)val, round);
                default:
                    return val;
            }

        }

        public static double GetPdfWidth(this System.Collections.Generic.IEnumerable<SettingsSection> sections) {
            if (sections == null) {
                // With no sections, 19 cm gives about 718.1 px.
                return 19d.ConvertCm2Px(96);
            }
            // At 96 dpi, 21 cm is about 793.7 px and 29.7 cm about 1122.5 px; margins built from
            // the stored string (default "1") are then subtracted on both sides.
            var width = ((int)sections.GetValue("ReportEngine", "ReportEnginePageOrientation", PageOrientation.Portrait) == (int)PageOrientation.Portrait ? 21d : 29.7).ConvertCm2Px(96);

            var margins = new PageMargins(sections.GetValue("ReportEngine", "ReportEnginePfdMargins", "1"), 96);
            return width - margins.Left - margins.Right;
        }


        /// <summary>
        /// Pixels per centimetre is dpi / 2.54, so 1 cm is about 28.35 px at the default 72 dpi and
        /// about 37.8 px at 96 dpi.
        /// </summary>
        public static double ConvertCm2Px(this double cm, byte dpi = 72) {
            var pixelPerCm = dpi / 2.54d;
            return cm *= pixelPerCm;
        }

        #region Peaks

        public static System.Collections.Generic.IEnumerable<PeakTuple> GetAllPeaks(
            this System.Collections.Generic.IEnumerable<Welnovel.Chromatogram.Model.Chromatogram> chromatograms) {
            var parsedPeaks = new System.Collections.Generic.List<PeakTuple>();
            foreach (var ch in chromatograms) {
                foreach (var chan in ch.Channels.Where(c => c.IsIntegrable)) {
                    foreach (var peak in chan.Peaks) {
                        var wrap = new PeakTuple { Chromatogram = ch, Channel = chan, Peak = peak };
                        parsedPeaks.Add(wrap);
                    }
                }
            }
            // Materialised as an array so later filters and sorts do not re-walk the
            // chromatograms.
            return parsedPeaks.ToArray<PeakTuple>();
        }

        /// <summary>
        /// Components keeps permanent peaks and Peaks keeps those with points; the NotZero variants
        /// also require a positive concentration. Any other filter value returns the input
        /// unchanged.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<PeakTuple> SetFilter(this System.Collections.Generic.IEnumerable<PeakTuple> allPeaks, Sections.PeaksResultFilter filter)
            => filter switch {
                Sections.PeaksResultFilter.Components => allPeaks.Where(p => p.Peak.IsPermanent),
                Sections.PeaksResultFilter.ComponentsNotZero => allPeaks.Where(p => p.Peak.IsPermanent && p.Calculation.Concentration.Value > 0),
                Sections.PeaksResultFilter.Peaks => allPeaks.Where(p => p.Peak.Points != null),
                Sections.PeaksResultFilter.PeaksNotZero => allPeaks.Where(p => p.Peak.Points != null && p.Calculation.Concentration.Value > 0),
                _ => allPeaks
            };


        /// <summary>
        /// Every ordering ends with ordinal number, calculation index and time, with Detector or
        /// Group as the leading key when chosen.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<PeakTuple> Sort(this System.Collections.Generic.IEnumerable<PeakTuple> allPeaks, SortingPeak sorting)
            => sorting switch {
                SortingPeak.Basic => allPeaks.OrderBy(p => p.OrdinalNumber).ThenBy(p => p.Calculation.Index).ThenBy(p => p.Time),
                SortingPeak.Detector => allPeaks.OrderBy(p => p.Detector).ThenBy(p => p.OrdinalNumber).ThenBy(p => p.Calculation.Index).ThenBy(p => p.Time),
                SortingPeak.Name => allPeaks.OrderBy(p => p.Group).ThenBy(p => p.OrdinalNumber).ThenBy(p => p.Calculation.Index).ThenBy(p => p.Time),
                SortingPeak.None => allPeaks,
                _ => allPeaks
            };

        #endregion

        #region Rounding

        /// <summary>
        /// A missing parameter gives "G", and "0" or "R" gives "R". One letter from F, G or E in
        /// any case followed by one digit, such as "F2", is kept. Anything else, including "F10" or
        /// a null value, becomes "G4".
        /// </summary>
        public static string GetRoundFormat(this SettingsSection settingsSection, string name) {
            var ch = settingsSection.Parameters.FirstOrDefault(p => p.Name == name);
            if (ch == null)
                return "G";
            var value = (string)ch.Value ?? "";
            if (value == "0" || value == "R")
                return "R";
            return !System.Text.RegularExpressions.Regex.IsMatch(value, "^[fFgGeE]\\d$", System.Text.RegularExpressions.RegexOptions.IgnoreCase) ? "G4" : value;
        }

        #endregion

        /// <summary>
        /// Both bounds at zero means no range is set, so any value passes; otherwise bounds are
        /// inclusive, so with min 1 and max 5 the value 5 is in range.
        /// </summary>
        public static bool IsValueInRange(this double value, double min, double max) => min.IsZero() && max.IsZero() ? true : value >= min && value <= max;
    }
}
