/*
 * Flattens one chromatogram model into key/value lists that an exporter can read. The constructor
 * fills four lists: Xparams with chromatogram-wide values, Xpeaks with one entry per peak of every
 * integrable channel, Xlevels with one entry per calibration run that has a matching peak, and
 * Xgroups with sums per peak group. Each entry holds Xparam pairs with a fixed string Key and an
 * untyped object Value, so a consumer finds values by key. Averages across related chromatograms
 * come from GetParallelPeaks, which collects the matching peaks in the owning package, and
 * GetAverage, which uses the key to choose the field it averages.
 */
namespace Export2Excel
{
    using Welnovel.Chromatogram.Model;
    using Welnovel.Chromatogram.Model.Properties;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// export data container
    /// </summary>
    public class ExportData
    {
        /// <summary>
        /// Gets or sets XparamElemetn
        /// </summary>
        public List<Xparam> Xparams { get; set; }

        /// <summary>
        /// Gets or sets XpeakElemetn
        /// </summary>
        public List<Xpeak> Xpeaks { get; set; }

        /// <summary>
        /// Gets or sets XlevelElemetn
        /// </summary>
        public List<Xpeak> Xlevels { get; set; }

        /// <summary>
        /// Gets or sets XgroupElemetn
        /// </summary>
        public List<Xpeak> Xgroups { get; set; }

        #region Propertys for ExportByScript

        /// <summary>
        /// Gets or sets File Name
        /// </summary>
        public string File { get; set; }

        /// <summary>
        /// Gets or sets Chromatogram Purpose
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// Gets or sets Chromatogram Number
        /// </summary>
        public string Number { get; set; }

        /// <summary>
        /// Gets or sets Chromatogram AnalyseDate
        /// </summary>
        public string AnalysisDate { get; set; }

        /// <summary>
        /// Gets or sets Chromatogram User
        /// </summary>
        public string User { get; set; }

        /// <summary>
        /// Gets or sets Chromatogram Sample Name
        /// </summary>
        public string SampleName { get; set; }

        /// <summary>
        /// Gets or sets Chromatogram Sample Volume
        /// </summary>
        public string Volume { get; set; }

        /// <summary>
        /// Gets or sets Chromatogram Sample Dilution
        /// </summary>
        public string Dilution { get; set; }

        /// <summary>
        /// Gets or sets Chromatogram Column
        /// </summary>
        public string Column { get; set; }

        /// <summary>
        /// Gets or sets Chromatogram Sample SamplingDate
        /// </summary>
        public string SamplingDate { get; set; }

        /// <summary>
        /// Gets or sets Chromatogram Sample Place
        /// </summary>
        public string SamplingPlace { get; set; }

        /// <summary>
        /// Gets or sets Chromatogram Comment
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// Gets or sets Chromatogram Method #1
        /// </summary>
        public string InstrMethod { get; set; }

        /// <summary>
        /// Gets or sets Chromatogram Method #2
        /// </summary>
        public string InstrMethodAs { get; set; }

        /// <summary>
        /// Gets or sets Chromatogram Method #3
        /// </summary>
        public string Config { get; set; }

        /// <summary>
        /// Gets or sets a value used as value #0
        /// </summary>
        public double ChromatogramValue0 { get; set; }

        /// <summary>
        /// Gets or sets a value used as value #1
        /// </summary>
        public double ChromatogramValue1 { get; set; }

        /// <summary>
        /// Gets or sets a value used as value #2
        /// </summary>
        public double ChromatogramValue2 { get; set; }

        /// <summary>
        /// Gets or sets a value used as value #3
        /// </summary>
        public double ChromatogramValue3 { get; set; }

        /// <summary>
        /// Gets or sets a value used as value #4
        /// </summary>
        public double ChromatogramValue4 { get; set; }

        /// <summary>
        /// Gets or sets a value used as value #5
        /// </summary>
        public double ChromatogramValue5 { get; set; }

        /// <summary>
        /// Gets or sets a value used as value #6
        /// </summary>
        public double ChromatogramValue6 { get; set; }

        /// <summary>
        /// Gets or sets a value used as value #7
        /// </summary>
        public double ChromatogramValue7 { get; set; }

        /// <summary>
        /// Gets or sets a value used as value #8
        /// </summary>
        public double ChromatogramValue8 { get; set; }

        /// <summary>
        /// Gets or sets a value used as value #9
        /// </summary>
        public double ChromatogramValue9 { get; set; }
        #endregion
        /// <summary>
        /// Initializes a new instance of the ExportData class
        /// </summary>
        /// <param name="chromatogram">Chromatogram model</param>
        public ExportData(Chromatogram chromatogram)
        {
            // Each builder reads only the chromatogram and assigns its own list, so their order
            // does not change the results. All four must still run before any list is read,
            // because none of the lists has an initializer.
            GetXparams(chromatogram);
            // Passing the chromatogram's own purpose means peak averages are taken across parallel
            // chromatograms of that same purpose, whereas GetLevels always asks for calibration
            // runs.
            GetXpeaks(chromatogram.Channels, chromatogram.Purpose);
            // Level and group lists are rebuilt from the same channels, independently of Xpeaks;
            // they share no intermediate state with it.
            GetLevels(chromatogram.Channels);
            GetGroups(chromatogram.Channels);
        }
        /// <summary>
        /// Get params of each chromatogram
        /// </summary>
        /// <param name="chromatogram">Chromatogram model</param>
        private void GetXparams(Chromatogram chromatogram)
        {
            // Splits the instrument text before every line that starts with '['. Tabs become three
            // spaces, a NUL is inserted after each newline that precedes '[', and splitting on NUL
            // gives one part per bracketed section, with the newline kept at the end of the
            // previous part. Example: "a\n[b]\n[c]" becomes "a\n\0[b]\n\0[c]" and splits into
            // "a\n", "[b]\n" and "[c]".
            string[] strInstr = chromatogram.Instrument.Replace("\t", "   ").Replace("\n[", "\n\0[").Split('\0');
            // Split always returns at least one element, so index 0 exists even when no bracket
            // line is found; the whole text then becomes the method.
            string methodText = strInstr[0];
            // The second part is used as the AS method only when there are at least three parts;
            // with exactly two, that part is taken as config instead, as handled below.
            string asMethodText = strInstr.Length > 2 ? strInstr[1] : string.Empty;
            // With three or more parts the third is the config and any further parts are dropped;
            // with two parts the second is the config; with one part both asMethodText and configText are empty.
            string configText = (strInstr.Length > 2) ? strInstr[2] : (strInstr.Length > 1) ? strInstr[1] : string.Empty;
            // The trailing numbers record each entry's position in the list, so inserting an entry
            // here shifts the index of every later one. Both dates are formatted with two spaces
            // between the date and the time, and each Value is stored as object whatever its
            // source type.
            this.Xparams = new List<Xparam>() {
                new Xparam() { Key = "File", Value = chromatogram.Provider.Replace("file:","") }, //0
                new Xparam() { Key = "Type", Value = GetLocalizedPuprose(chromatogram.Purpose) }, //1
                new Xparam() { Key = "Number", Value = chromatogram.Number }, //2
                new Xparam() { Key = "AnalysisDate", Value = chromatogram.AnalyseDate.ToString("yyyy-MM-dd  HH:mm:ss") },//3
                new Xparam() { Key = "User", Value = chromatogram.User }, //4
                new Xparam() { Key = "SampleName", Value = chromatogram.Sample.Name }, //5
                new Xparam() { Key = "Volume", Value = chromatogram.Sample.Volume.Value }, //6
                new Xparam() { Key = "Dilution", Value = chromatogram.Sample.Dilution }, //7
                new Xparam() { Key = "Column", Value = chromatogram.UserInfo.Column }, //8
                new Xparam() { Key = "SamplingDate", Value = chromatogram.Sample.SamplingDate.ToString("yyyy-MM-dd  HH:mm:ss") }, //9
                new Xparam() { Key = "SamplingPlace", Value = chromatogram.Sample.SamplingPlace }, //10
                new Xparam() { Key = "Comment", Value = chromatogram.Comment }, //11
                new Xparam() { Key = "iMethod", Value = methodText }, //12
                new Xparam() { Key = "iMethodAS", Value = asMethodText }, //13
                new Xparam() { Key = "iConfig", Value = configText }, //14
                new Xparam() { Key = "ChromatogramValue0", Value = chromatogram.Doubles.Value0 }, //15
                new Xparam() { Key = "ChromatogramValue1", Value = chromatogram.Doubles.Value1 }, //16
                new Xparam() { Key = "ChromatogramValue2", Value = chromatogram.Doubles.Value2 }, //17
                new Xparam() { Key = "ChromatogramValue3", Value = chromatogram.Doubles.Value3 }, //18
                new Xparam() { Key = "ChromatogramValue4", Value = chromatogram.Doubles.Value4 }, //19
                new Xparam() { Key = "ChromatogramValue5", Value = chromatogram.Doubles.Value5 }, //20
                new Xparam() { Key = "ChromatogramValue6", Value = chromatogram.Doubles.Value6 }, //21
                new Xparam() { Key = "ChromatogramValue7", Value = chromatogram.Doubles.Value7 }, //22
                new Xparam() { Key = "ChromatogramValue8", Value = chromatogram.Doubles.Value8 }, //23
                new Xparam() { Key = "ChromatogramValue9", Value = chromatogram.Doubles.Value9 }, //24

                new Xparam() { Key = "ChromatogramString0", Value = chromatogram.Strings.Value0 }, //25
                new Xparam() { Key = "ChromatogramString1", Value = chromatogram.Strings.Value1 }, //26
                new Xparam() { Key = "ChromatogramString2", Value = chromatogram.Strings.Value2 }, //27
                new Xparam() { Key = "ChromatogramString3", Value = chromatogram.Strings.Value3 }, //28
                new Xparam() { Key = "ChromatogramString4", Value = chromatogram.Strings.Value4 }, //29
                new Xparam() { Key = "ChromatogramString5", Value = chromatogram.Strings.Value5 }, //30
                new Xparam() { Key = "ChromatogramString6", Value = chromatogram.Strings.Value6 }, //31
                new Xparam() { Key = "ChromatogramString7", Value = chromatogram.Strings.Value7 }, //32
                new Xparam() { Key = "ChromatogramString8", Value = chromatogram.Strings.Value8 }, //33
                new Xparam() { Key = "ChromatogramString9", Value = chromatogram.Strings.Value9 }, //34
            };
        }


        /// <summary>
        /// Builds one Xpeak per peak of each integrable channel, in channel order and then peak
        /// order. Each entry pairs the peak's own values with averages over its parallel peaks of
        /// the given purpose; channels that are not integrable add nothing.
        /// </summary>
        private void GetXpeaks(Channels channels, ChromatogramPurpose purpose)
        {
            // Replaced on every call, so entries never pile up across calls.
            this.Xpeaks = new List<Xpeak>();
            foreach (Channel ch in channels.Where(c => c.IsIntegrable))
            {
                foreach (Peak peak in ch.Peaks)
                {
                    // Fetched once per peak and reused by every GetAverage call below. For a
                    // non-permanent peak, or one without an owning channel or package, the array
                    // is empty and every average comes back as 0, because GetAverage returns the
                    // undivided sum of 0.
                    PeakTuple[] tuple = GetParallelPeaks(peak, purpose);
                    // A null retention time is exported as 0; after the null check,
                    // GetValueOrDefault simply reads the value.
                    double trt = peak.Retention.Time.Value == null ? 0 : peak.Retention.Time.Value.GetValueOrDefault();
                    // Without points, the calculated time is 0 rather than the apex time; the
                    // IsPointsExists flag set below lets a consumer tell this 0 apart from a real
                    // time.
                    double time = (peak.Points == null) ? 0 : peak.Points.Top.Time;
                    // Only calibration functions that expose statistics supply RSD and R2; any
                    // other function, or none at all, gives 0 for both.
                    ICalibrationStatistics stat = peak.CalibrationFunc as ICalibrationStatistics;
                    double rsd = (stat == null) ? 0 : stat.Statistics.RelativeStandardDeviation;
                    // Each of these three extras becomes NaN when the indexer yields null, unlike
                    // rsd and r2, which fall back to 0. Unboxing with the (double) cast throws if
                    // the stored value is not a boxed double.
                    double skotime = peak.Extras["SKOTime"] == null ? double.NaN : (double)peak.Extras["SKOTime"].Value;
                    double skoarea = peak.Extras["SKOArea"] == null ? double.NaN : (double)peak.Extras["SKOArea"].Value;
                    double skoheight = peak.Extras["SKOHeight"] == null ? double.NaN : (double)peak.Extras["SKOHeight"].Value;
                    // A NaN determination is exported as 0, so the cell holds a number.
                    double r2 = (stat != null && !double.IsNaN(stat.Statistics.Determination)) ? stat.Statistics.Determination : 0;
                    // Each *Average key is passed verbatim to GetAverage, where it selects the
                    // field through a string switch. If a key is renamed here without renaming its
                    // case there, that average falls through every case and comes back as 0.
                    List<Xparam> elem = new List<Xparam>() {
                        new Xparam() { Key = "PeakNumber", Value = peak.OrdinalNumber },
                        new Xparam() { Key = "PeakName", Value = peak.Name },
                        new Xparam() { Key = "PeakGroup", Value = peak.Group },
                        new Xparam() { Key = "PeakDetector", Value = ch.Name },
                        new Xparam() { Key = "PeakTime", Value = time },
                        new Xparam() { Key = "PeakTimeAverage", Value = GetAverage("PeakTimeAverage", tuple) },
                        new Xparam() { Key = "PeakIndex", Value = peak.Calculation.Index },
                        new Xparam() { Key = "PeakIndexAverage", Value = GetAverage("PeakIndexAverage", tuple) },
                        new Xparam() { Key = "PeakArea", Value = peak.Calculation.Area },
                        new Xparam() { Key = "PeakAreaAverage", Value = GetAverage("PeakAreaAverage", tuple) },
                        new Xparam() { Key = "PeakAreaPercent", Value = peak.Calculation.AreaPercent },
                        new Xparam() { Key = "PeakAreaPercentAverage", Value = GetAverage("PeakAreaPercentAverage", tuple) },
                        new Xparam() { Key = "PeakHeight", Value = peak.Calculation.Height },
                        new Xparam() { Key = "PeakHeightAverage", Value = GetAverage("PeakHeightAverage", tuple) },
                        new Xparam() { Key = "PeakHeightPercent", Value = peak.Calculation.HeightPercent },
                        new Xparam() { Key = "PeakHeightPercentAverage", Value = GetAverage("PeakHeightPercentAverage", tuple) },
                        new Xparam() { Key = "PeakMultiplier", Value = peak.Concentration.Multiplier },
                        new Xparam() { Key = "PeakFunction", Value = PluginHelper.Convert(peak.CalibrationFunc)},
                        new Xparam() { Key = "PeakK1", Value = GetK1(peak.CalibrationFunc)},
                        new Xparam() { Key = "PeakStandard", Value = peak.Standard },
                        new Xparam() { Key = "PeakConcStandard", Value = peak.Concentration.Value },
                        new Xparam() { Key = "PeakConc", Value = peak.Calculation.Concentration.Value },
                        new Xparam() { Key = "PeakConcAverage", Value = GetAverage("PeakConcAverage", tuple) },
                        new Xparam() { Key = "PeakUnit", Value = peak.Concentration.Unit },
                        new Xparam() { Key = "PeakPlates", Value = peak.Calculation.Plates },
                        new Xparam() { Key = "PeakPlatesAverage", Value = GetAverage("PeakPlatesAverage", tuple) },
                        new Xparam() { Key = "PeakPlatesPerMeter", Value = peak.Calculation.PlatesPerMeter },
                        new Xparam() { Key = "PeakPlatesPerMeterAverage", Value = GetAverage("PeakPlatesPerMeterAverage", tuple) },
                        new Xparam() { Key = "PeakResolution", Value = peak.Calculation.Resolution },
                        new Xparam() { Key = "PeakResolutionAverage", Value = GetAverage("PeakResolutionAverage", tuple) },
                        new Xparam() { Key = "PeakAsymmetry", Value = peak.Calculation.Asymmetry },
                        new Xparam() { Key = "PeakAsymmetryAverage", Value = GetAverage("PeakAsymmetryAverage", tuple) },
                        new Xparam() { Key = "PeakWidth", Value = peak.Calculation.Width },
                        new Xparam() { Key = "PeakWidthAverage", Value = GetAverage("PeakWidthAverage", tuple) },
                        new Xparam() { Key = "PeakSignalNoise", Value = peak.Calculation.SignalNoise },
                        new Xparam() { Key = "PeakRSDTime", Value = skotime},
                        new Xparam() { Key = "PeakRSDArea", Value = skoarea},
                        new Xparam() { Key = "PeakRSDHeight", Value = skoheight},
                        new Xparam() { Key = "PeakRSD", Value = rsd },
                        new Xparam() { Key = "PeakR2", Value = r2 },
                        new Xparam() { Key = "PeakAccuracy", Value = double.IsNaN(peak.Calculation.Accuracy) ? 0 : peak.Calculation.Accuracy },
                        new Xparam() { Key = "PeakAccuracyPercent", Value = double.IsNaN(peak.Calculation.AccuracyPercent) ? 0 : peak.Calculation.AccuracyPercent },
                        new Xparam() { Key = "PeakRange", Value = double.IsNaN(peak.Calculation2.Amplitude) ? 0 : peak.Calculation2.Amplitude },
                        new Xparam() { Key = "PeakRangePercent", Value = double.IsNaN(peak.Calculation2.AmplitudePercent) ? 0 : peak.Calculation2.AmplitudePercent },
                        new Xparam() { Key = "PeakRangePercent", Value = double.IsNaN(peak.Calculation2.AmplitudePercent) ? 0 : peak.Calculation2.AmplitudePercent },
                        new Xparam() { Key = "PeakValue0", Value = peak.Doubles.Value0 },
                        new Xparam() { Key = "PeakValue1", Value = peak.Doubles.Value1 },
                        new Xparam() { Key = "PeakValue2", Value = peak.Doubles.Value2 },
                        new Xparam() { Key = "PeakValue3", Value = peak.Doubles.Value3 },
                        new Xparam() { Key = "PeakValue4", Value = peak.Doubles.Value4 },
                        new Xparam() { Key = "PeakValue5", Value = peak.Doubles.Value5 },
                        new Xparam() { Key = "PeakValue6", Value = peak.Doubles.Value6 },
                        new Xparam() { Key = "PeakValue7", Value = peak.Doubles.Value7 },
                        new Xparam() { Key = "PeakValue8", Value = peak.Doubles.Value8 },
                        new Xparam() { Key = "PeakValue9", Value = peak.Doubles.Value9 },

                        new Xparam() { Key = "PeakString0", Value = peak.Strings.Value0 },
                        new Xparam() { Key = "PeakString1", Value = peak.Strings.Value1 },
                        new Xparam() { Key = "PeakString2", Value = peak.Strings.Value2 },
                        new Xparam() { Key = "PeakString3", Value = peak.Strings.Value3 },
                        new Xparam() { Key = "PeakString4", Value = peak.Strings.Value4 },
                        new Xparam() { Key = "PeakString5", Value = peak.Strings.Value5 },
                        new Xparam() { Key = "PeakString6", Value = peak.Strings.Value6 },
                        new Xparam() { Key = "PeakString7", Value = peak.Strings.Value7 },
                        new Xparam() { Key = "PeakString8", Value = peak.Strings.Value8 },
                        new Xparam() { Key = "PeakString9", Value = peak.Strings.Value9 }

                    };
                    // Name, detector, both times, ordinal and concentration are copied into typed
                    // fields as well as into Xparams, so they can be read without scanning the key
                    // list.
                    this.Xpeaks.Add(new Xpeak()
                    {
                        Xparams = elem,
                        Name = peak.Name,
                        Detector = ch.Name,
                        TimeSet = trt,
                        TimeCalc = time,
                        OrdinalNumber = peak.OrdinalNumber,
                        Concentration = peak.Calculation.Concentration.Value,
                        IsPermanent = peak.IsPermanent,
                        IsPointsExists = peak.Points != null
                    });
                }
            }
        }

        /// <summary>
        /// Builds the calibration level rows. For every peak of every integrable channel, it emits
        /// one row per calibration chromatogram in the package that has a matching peak, ordered
        /// from the oldest analysis to the newest.
        /// </summary>
        private void GetLevels(Channels channels)
        {
            // Replaced on each call, like the other lists.
            this.Xlevels = new List<Xpeak>();
            foreach (Channel ch in channels.Where(c => c.IsIntegrable))
            {
                foreach (Peak peak in ch.Peaks)
                {
                    // Both times come from the peak being exported, not from the calibration
                    // peaks, and are copied onto every level row of that peak.
                    double trt = peak.Retention.Time.Value == null ? 0 : peak.Retention.Time.Value.GetValueOrDefault();
                    double time = (peak.Points == null) ? 0 : peak.Points.Top.Time;
                    // Always asks for calibration runs, whatever the purpose of the current
                    // chromatogram.
                    PeakTuple[] tuple = GetParallelPeaks(peak, ChromatogramPurpose.Calibration);
                    // Holds the previous row's peak name, so a repeated name and its statistics
                    // are written only once.
                    string lastName = string.Empty;
                    // Reordered by ascending analysis date, unlike the newest-first order that
                    // GetParallelPeaks returns, so levels run from oldest to newest.
                    foreach (PeakTuple tup in tuple.OrderBy(l => l.Chromatogram.AnalyseDate))
                    {
                        // Tuples with no matching peak in that chromatogram give no row, and they
                        // are left out of the averages below.
                        if (tup.Peak == null)
                            continue;
                        // The name is written only on the first row of a run of rows with the same
                        // peak name; later rows get an empty string. Example: names A, A, B are
                        // written as "A", "", "B".
                        string peakName = (lastName == tup.Peak.Name) ? string.Empty : tup.Peak.Name;
                        ICalibrationStatistics stat = tup.Peak.CalibrationFunc as ICalibrationStatistics;
                        // RSD and R2 follow the same rule: they are filled only on the first row
                        // of a run and are NaN on the rows that repeat the name. R2 is also NaN
                        // when the determination itself is NaN.
                        double rsd = (stat != null && lastName != tup.Peak.Name) ? stat.Statistics.RelativeStandardDeviation : double.NaN;
                        double r2 = (stat != null && lastName != tup.Peak.Name && !double.IsNaN(stat.Statistics.Determination)) ? stat.Statistics.Determination : double.NaN;
                        // Each average is computed over the whole tuple array, not over the
                        // current tuple, so every row of one peak repeats the same averages.
                        List<Xparam> elem = new List<Xparam>() {
                            new Xparam() { Key = "LevelPeak", Value = peakName },
                            new Xparam() { Key = "LevelDetector", Value = tup.Channel.Name },
                            new Xparam() { Key = "LevelDate", Value = tup.Chromatogram.AnalyseDate.ToString("yyyy-MM-dd  HH:mm:ss") },
                            new Xparam() { Key = "LevelNumber", Value = tup.Chromatogram.Number },
                            new Xparam() { Key = "LevelVolume", Value = tup.Chromatogram.Sample.Volume.Value },
                            new Xparam() { Key = "LevelConcentration", Value = tup.Peak.Calculation.Concentration.Value },
                            new Xparam() { Key = "LevelArea", Value = tup.Peak.Calculation.Area },
                            new Xparam() { Key = "LevelAreaAverage", Value = GetAverage("LevelAreaAverage", tuple) },
                            new Xparam() { Key = "LevelAreaPercentAverage", Value = GetAverage("LevelAreaPercentAverage", tuple) },
                            new Xparam() { Key = "LevelHeightAverage", Value = GetAverage("LevelHeightAverage", tuple) },
                            new Xparam() { Key = "LevelHeightPercentAverage", Value = GetAverage("LevelHeightPercentAverage", tuple) },
                            new Xparam() { Key = "LevelPlatesAverage", Value = GetAverage("LevelPlatesAverage", tuple) },
                            new Xparam() { Key = "LevelPlatesPerMeterAverage", Value = GetAverage("LevelPlatesPerMeterAverage", tuple) },
                            new Xparam() { Key = "LevelResolutionAverage", Value = GetAverage("LevelResolutionAverage", tuple) },
                            new Xparam() { Key = "LevelWidthAverage", Value = GetAverage("LevelWidthAverage", tuple) },
                            new Xparam() { Key = "LevelAsymmetryAverage", Value = GetAverage("LevelAsymmetryAverage", tuple) },
                            new Xparam() { Key = "LevelAccuracy", Value = tup.Peak.Calculation.CalibrationAccuracyPercent },
                            new Xparam() { Key = "LevelFunction", Value = PluginHelper.Convert(tup.Peak.CalibrationFunc) },
                            new Xparam() { Key = "LevelK1", Value = GetK1(tup.Peak.CalibrationFunc) },
                            new Xparam() { Key = "LevelRSD", Value = rsd },
                            new Xparam() { Key = "LevelR2", Value = r2 },
                        };
                        // Name and Detector come from the calibration peak of this tuple, while
                        // the times, ordinal, concentration and flags come from the exported peak
                        // and are the same on all of its rows.
                        this.Xlevels.Add(new Xpeak()
                        {
                            Xparams = elem,
                            Name = tup.Peak.Name,
                            Detector = tup.Channel.Name,
                            TimeSet = trt,
                            TimeCalc = time,
                            OrdinalNumber = peak.OrdinalNumber,
                            Concentration = peak.Calculation.Concentration.Value,
                            IsPermanent = peak.IsPermanent,
                            IsPointsExists = peak.Points != null
                        });
                        // Updated only after a row has been added, so skipped tuples do not break
                        // a run of repeated names.
                        lastName = tup.Peak.Name;
                    }
                }
            }
        }

        /// <summary>
        /// Builds one row per distinct Group value in each integrable channel, holding a
        /// comma-joined list of member names and the sums of their concentrations and areas.
        /// </summary>
        private void GetGroups(Channels channels)
        {
            // Replaced on each call, like the other lists.
            this.Xgroups = new List<Xpeak>();
            foreach (Channel ch in channels.Where(c => c.IsIntegrable))
            {
                // GroupBy keeps keys in the order of their first appearance. Only each grouping's
                // Key is used; its members are collected again by the scan below.
                foreach (var g in ch.Peaks.GroupBy(g => g.Group).ToList())
                {
                    // These accumulators start fresh for each group.
                    string pname = string.Empty;
                    double sconc = 0;
                    double sarea = 0;
                    // Rescans every peak in the channel for each group, so the work grows with the
                    // number of groups times the number of peaks.
                    foreach (Peak p in ch.Peaks)
                    {
                        // Peaks whose Group differs from the current key are skipped. Peaks with a
                        // null group match a null key, so they form one group of their own.
                        if (p.Group != g.Key)
                            continue;
                        // Every name is followed by a comma; names A and B give "A,B," before
                        // trimming.
                        pname += p.Name + ",";
                        sconc += p.Calculation.Concentration.Value;
                        sarea += p.Calculation.Area;
                    }
                    // Drops the trailing comma, so "A,B," becomes "A,B". Every key comes from at
                    // least one peak, so the string always ends with a comma at this point.
                    pname = pname.Remove(pname.Length - 1);
                    List<Xparam> elem = new List<Xparam>() {
                        new Xparam() { Key = "GroupName", Value = g.Key },
                        new Xparam() { Key = "GroupComponents", Value = pname },
                        new Xparam() { Key = "GroupConcSum", Value = sconc },
                        new Xparam() { Key = "GroupAreaSum", Value = sarea }
                    };
                    // Only Xparams and Name are set; the other Xpeak fields keep their default
                    // values.
                    this.Xgroups.Add(new Xpeak() { Xparams = elem, Name = g.Key });
                }
            }
        }

        /// <summary>
        /// Collects the peaks that match this one across the package's chromatograms of the given
        /// purpose, through PeakTuple.ParallelPeaks. The optional chan and pack replace the owner
        /// lookups; the callers in this class pass neither.
        /// </summary>
        private static PeakTuple[] GetParallelPeaks(Peak peak, ChromatogramPurpose purpose, Channel chan = null, ChromatogramPackage pack = null)
        {
            // A null or non-permanent peak has no parallels. The resulting empty array makes its
            // averages 0 and gives it no level rows.
            if (peak == null || !peak.IsPermanent)
                return new PeakTuple[0];
            // When no channel or package is passed, each is looked up as an owner of the peak; if
            // either lookup comes back null, the result is empty.
            Channel channel = chan ?? peak.FindOwner<Channel>();
            ChromatogramPackage package = pack ?? peak.FindOwner<ChromatogramPackage>();
            if (package == null || channel == null)
                return new PeakTuple[0];
            // Puts entries from the package's own chromatogram first, because false sorts before
            // true. Tuples with a peak come before tuples without one, and within each of those
            // groups the newest analysis comes first. Example: the current run, then matched other
            // runs from newest to oldest, then unmatched runs.
            return PeakTuple.ParallelPeaks(peak, channel, package, purpose).OrderBy(a => a.Chromatogram != package.Chromatogram).ThenBy(a => a.Peak == null).ThenByDescending(a => a.Chromatogram.AnalyseDate).ToArray();
        }

        /// <summary>
        /// Averages one field, chosen by key, over the tuples that have a peak. The Peak* and
        /// Level* keys share this switch, and several pairs read the same field; for example,
        /// PeakAreaAverage and LevelAreaAverage both sum Calculation.Area.
        /// </summary>
        private static double GetAverage(string key, IEnumerable<PeakTuple> peaks)
        {
            // A null sequence gives NaN, while an empty one gives 0, because the final division is
            // skipped when the count is 0.
            if (peaks == null) return double.NaN;
            int i = 0;
            double sum = 0;
            foreach (PeakTuple peak in peaks)
            {
                // A tuple with a null Peak is skipped and does not count in the divisor.
                if (peak == null || peak.Peak == null)
                    continue;
                // An exception while reading a field adds nothing to the sum, but the tuple still
                // counts in the divisor. Example: areas 10 and 20 plus one failing read give 30 /
                // 3 = 10.
                try
                {
                    // A null key matches no case, so the sum stays unchanged while every tuple is
                    // counted, which gives an average of 0.
                    if (key != null)
                    {
                        switch (key)
                        {
                            // A peak without points adds 0 to the time sum but still counts as one
                            // of the averaged peaks.
                            case "PeakTimeAverage":
                                {
                                    sum = sum + (peak.Peak.Points == null
                                        ? 0
                                        : peak.Peak.Points.Top.Time);
                                    break;
                                }
                            case "PeakIndexAverage":
                                {
                                    sum += peak.Peak.Calculation.Index;
                                    break;
                                }
                            case "PeakAreaAverage":
                                {
                                    sum += peak.Peak.Calculation.Area;
                                    break;
                                }
                            case "PeakAreaPercentAverage":
                                {
                                    sum += peak.Peak.Calculation.AreaPercent;
                                    break;
                                }
                            case "PeakHeightAverage":
                                {
                                    sum += peak.Peak.Calculation.Height;
                                    break;
                                }
                            case "PeakHeightPercentAverage":
                                {
                                    sum += peak.Peak.Calculation.HeightPercent;
                                    break;
                                }
                            case "PeakConcAverage":
                                {
                                    sum += peak.Peak.Calculation.Concentration.Value;
                                    break;
                                }
                            case "PeakPlatesAverage":
                                {
                                    sum += peak.Peak.Calculation.Plates;
                                    break;
                                }
                            case "PeakPlatesPerMeterAverage":
                                {
                                    sum += peak.Peak.Calculation.PlatesPerMeter;
                                    break;
                                }
                            case "PeakResolutionAverage":
                                {
                                    sum += peak.Peak.Calculation.Resolution;
                                    break;
                                }
                            case "PeakAsymmetryAverage":
                                {
                                    sum += peak.Peak.Calculation.Asymmetry;
                                    break;
                                }
                            case "PeakWidthAverage":
                                {
                                    sum += peak.Peak.Calculation.Width;
                                    break;
                                }
                            case "PeakSignalNoiseAverage":
                                {
                                    sum += peak.Peak.Calculation.SignalNoise;
                                    break;
                                }
                            case "LevelAreaAverage":
                                {
                                    sum += peak.Peak.Calculation.Area;
                                    break;
                                }
                            case "LevelAreaPercentAverage":
                                {
                                    sum += peak.Peak.Calculation.AreaPercent;
                                    break;
                                }
                            case "LevelHeightAverage":
                                {
                                    sum += peak.Peak.Calculation.Height;
                                    break;
                                }
                            case "LevelHeightPercentAverage":
                                {
                                    sum += peak.Peak.Calculation.HeightPercent;
                                    break;
                                }
                            case "LevelPlatesAverage":
                                {
                                    sum += peak.Peak.Calculation.Plates;
                                    break;
                                }
                            case "LevelPlatesPerMeterAverage":
                                {
                                    sum += peak.Peak.Calculation.PlatesPerMeter;
                                    break;
                                }
                            case "LevelAsymmetryAverage":
                                {
                                    sum += peak.Peak.Calculation.Asymmetry;
                                    break;
                                }
                            case "LevelResolutionAverage":
                                {
                                    sum += peak.Peak.Calculation.Resolution;
                                    break;
                                }
                            case "LevelWidthAverage":
                                {
                                    sum += peak.Peak.Calculation.Width;
                                    break;
                                }
                        }
                    }
                }
                catch
                {
                    // Leaves the sum unchanged; the catch only keeps one failed read from ending
                    // the whole average.
                    sum += 0;
                }
                // The count rises for unknown keys too, so a key that matches no case averages to
                // 0 instead of NaN.
                i++;
            }
            // The divisor counts only tuples with a peak: areas 10 and 20 plus one missing peak
            // average to 15.
            return (i != 0) ? sum / i : sum;
        }

        /// <summary>
        /// Maps a purpose to its localized resource text; any purpose outside the four listed cases
        /// gives an empty string, so the Type value is blank.
        /// </summary>
        private static string GetLocalizedPuprose(Welnovel.Chromatogram.Model.ChromatogramPurpose puprose)
        {

            switch (puprose)
            {
                case ChromatogramPurpose.Analysis: return Resources.ChromatogramPurpose_Analysis;
                case ChromatogramPurpose.Calibration: return Resources.ChromatogramPurpose_Calibration;
                case ChromatogramPurpose.ReferenceMixture: return Resources.ChromatogramPurpose_ReferenceMixture;
                case ChromatogramPurpose.Baseline: return Resources.ChromatogramPurpose_Baseline;
                default: return string.Empty;
            }
        }
        private static double GetK1(CalibrationFunction function)
        {
            // A null function fails both casts, so it gives NaN, as does any other function type.
            PolynomialCalibrationFunction fun = function as PolynomialCalibrationFunction;
            if (fun != null)
            {
                // For a polynomial function, returns the coefficient at index 1; with fewer than
                // two coefficients, the result is NaN.
                return (fun.K.Count >= 2) ? fun.K[1] : double.NaN;
            }
            TabularCalibrationFunction fun2 = function as TabularCalibrationFunction;
            // For a tabular function, returns its single K value.
            return (fun2 != null) ? fun2.K : double.NaN;
        }
    }

    /// <summary>
    /// export data Xparam element container
    /// </summary>
    public class Xparam
    {
        /// <summary>
        /// Gets or sets Key
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// Gets or sets Value
        /// </summary>
        public object Value { get; set; }
    }

    /// <summary>
    /// export data Xpeak element container
    /// </summary>
    public class Xpeak
    {
        /// <summary>
        /// Gets or sets Xparam element
        /// </summary>
        public List<Xparam> Xparams { get; set; }

        /// <summary>
        /// Gets or sets Peak Name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets Detector Name
        /// </summary>
        public string Detector { get; set; }

        /// <summary>
        /// Gets or sets Retention time set
        /// </summary>
        public double TimeSet { get; set; }

        /// <summary>
        /// Gets or sets RT calc
        /// </summary>
        public double TimeCalc { get; set; }

        /// <summary>
        /// Gets or sets Peak Ordinal Number
        /// </summary>
        public double OrdinalNumber { get; set; }

        /// <summary>
        /// Gets or sets Concentration
        /// </summary>
        public double Concentration { get; set; }

        /// <summary>
        /// Gets or sets IsPermanent
        /// </summary>
        public bool IsPermanent { get; set; }

        /// <summary>
        /// Gets or sets IsPointsExists
        /// </summary>
        public bool IsPointsExists { get; set; }
    }
}
