/*
 * Builds a serializable snapshot of one chromatogram for spreadsheet export. The constructor
 * copies header fields, splits the instrument text into sections and copies ten numeric and ten
 * text slots. It then fills lists of user parameters, filtered peaks, group sums, channel images
 * and raw signal points, each built only from channels marked integrable. Per-peak averages,
 * calibration levels and run lists all come from GetParallelPeaks, which gathers matching peaks
 * from the owning package. Optional mass-spectral search results supply CAS numbers by matching
 * names, and export options are read by key from an Extras collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Welnovel.Chromatogram.Model;
using Welnovel.UI.Chart;

namespace Export2Excel
{
    /// <summary>
    /// Класс данных для экспорта.
    /// </summary>
    [Serializable]
    public class ExportData2
    {
        #region Публичные свойства.
        /// <summary>
        /// Возвращает или задает путь к каталогу, где хранится файл хроматограммы.
        /// </summary>
        public string File { get; set; }
        /// <summary>
        /// Возвращает или задает тип хроматограммы.
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// Возвращает или задает номер хроматограммы.
        /// </summary>
        public int Number { get; set; }
        /// <summary>
        /// Возвращает дату выполнения анализа.
        /// </summary>
        public string AnalysisDate { get; set; }
        /// <summary>
        /// Возвращает или задает имя пользователя.
        /// </summary>
        public string User { get; set; }
        /// <summary>
        /// Возвращает или задает имя образца.
        /// </summary>
        public string SampleName { get; set; }
        /// <summary>
        /// Возвращает или задает объем пробы.
        /// </summary>
        public double Volume { get; set; }
        /// <summary>
        /// Разбавление образца.
        /// </summary>
        public double Dilution { get; set; }
        /// <summary>
        /// Возвращает или задает серийный номер колонки.
        /// </summary>
        public string Column { get; set; }
        /// <summary>
        /// Возвращает или задает место отбора пробы.
        /// </summary>
        public string SamplingPlace { get; set; }
        /// <summary>
        /// Возвращает или задает дату отбора пробы.
        /// </summary>
        public string SamplingDate { get; set; }
        /// <summary>
        /// Возвращает или задает комментарии.
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// Задает или возвращает хроматографический метод.
        /// </summary>
        public string InstrMethod { get; set; }
        /// <summary>
        /// Возвращает или задает информацию об аutosampler.
        /// </summary>
        public string InstrMethodAs { get; set; }
        /// <summary>
        /// Задает или возвращает хроматографическую конфигурацию.
        /// </summary>
        public string Config { get; set; }

        /// <summary>
        /// Ten numeric slots copied one-to-one from chromatogram.Doubles.Value0 to Value9 in
        /// SetChromatogramParams.
        /// </summary>
        public double ChromatogramValue0 { get; set; }
        public double ChromatogramValue1 { get; set; }
        public double ChromatogramValue2 { get; set; }
        public double ChromatogramValue3 { get; set; }
        public double ChromatogramValue4 { get; set; }
        public double ChromatogramValue5 { get; set; }
        public double ChromatogramValue6 { get; set; }
        public double ChromatogramValue7 { get; set; }
        public double ChromatogramValue8 { get; set; }
        public double ChromatogramValue9 { get; set; }
        /// <summary>
        /// Ten text slots copied one-to-one from chromatogram.Strings.Value0 to Value9 in
        /// SetChromatogramParams.
        /// </summary>
        public string ChromatogramString0 { get; set; }
        public string ChromatogramString1 { get; set; }
        public string ChromatogramString2 { get; set; }
        public string ChromatogramString3 { get; set; }
        public string ChromatogramString4 { get; set; }
        public string ChromatogramString5 { get; set; }
        public string ChromatogramString6 { get; set; }
        public string ChromatogramString7 { get; set; }
        public string ChromatogramString8 { get; set; }
        public string ChromatogramString9 { get; set; }

        /// <summary>
        /// Задает или возвращает пользовательские параметры.
        /// </summary>
        public Items<UserParam> UserParams { get; set; }
        /// <summary>
        /// Возвращает или задает список пиков хроматограммы.
        /// </summary>
        public Items<PeakX> Peaks { get; set; }
        /// <summary>
        /// Возвращает или задает список групп.
        /// </summary>
        public Items<Group> Groups { get; set; }
        /// <summary>
        /// Возвращает или задает список изображений каналов хроматограммы.
        /// </summary>
        public Items<ChannelImage> Images { get; set; }
        /// <summary>
        /// Точки
        /// </summary>
        public List<Point> Points { get; set; }
        #endregion
        #region Конструкторы.
        /// <summary>
        /// Инициализирует экземпляр класса Export2Excel.ExportData2 с учетом опций экспорта.
        /// </summary>
        public ExportData2(Extras settings, Chromatogram chromatogram, Welnovel.Analytic31.ViewModel.Classes.ReportMSDSearchResult msdResult)
        {
            // All fields are filled here, once. The settings must hold PeakFilterXlsx,
            // ImageWidthXlsx and ImageHeightXlsx with values castable to PeakFilter and int, or
            // the casts throw. msdResult may be null, because SetPeaks reaches it only through
            // null-conditional access.
            SetChromatogramParams(settings, chromatogram,msdResult);
        }

        /// <summary>
        /// Fills every property from the chromatogram. Apart from Instrument, no member of the
        /// chromatogram is null-checked: a missing Sample, UserInfo, Doubles or Strings throws
        /// here.
        /// </summary>
        private void SetChromatogramParams(Extras settings, Chromatogram chromatogram, Welnovel.Analytic31.ViewModel.Classes.ReportMSDSearchResult msdResult)
        {
            // Tabs become three spaces, and a null separator is inserted before each "[" that
            // opens a line, so splitting on it cuts the text at each bracketed section. For
            // example, "A\n[B]\n[C]" gives "A\n", "[B]\n" and "[C]", and the line break stays at
            // the end of the previous part. With no Instrument, a three-element array of nulls
            // makes all three sections null.
            var inst = chromatogram.Instrument != null ? chromatogram.Instrument.Replace("\t", "   ").Replace("\n[","\n\0[").Split('\0') : new string[3];
            var instrMethod = inst[0];
            // The second section counts as the autosampler part only when there are at least three
            // sections.
            var instrMethodAs = inst.Length > 2 ? inst[1] : string.Empty;
            // With three or more sections the third is the configuration, with two the second is,
            // and with one the configuration is empty. "A\n[C]" therefore gives method "A\n",
            // empty autosampler and configuration "[C]".
            var config = inst.Length > 2 ? inst[2] : inst.Length > 1 ? inst[1] : string.Empty;

            // Every "file:" occurrence is removed, not only a leading one.
            File = chromatogram.Provider.Replace("file:", "");
            Type = GetLocalizedPuprose(chromatogram.Purpose);
            Number = chromatogram.Number;
            // The format puts two spaces between date and time, and SamplingDate and the
            // calibration level dates use the same format.
            AnalysisDate = chromatogram.AnalyseDate.ToString("yyyy-MM-dd  HH:mm:ss");
            User = chromatogram.User;
            SampleName = chromatogram.Sample.Name;
            Volume = chromatogram.Sample.Volume.Value;
            Dilution = chromatogram.Sample.Dilution;
            Column = chromatogram.UserInfo.Column;
            SamplingDate = chromatogram.Sample.SamplingDate.ToString("yyyy-MM-dd  HH:mm:ss");
            SamplingPlace = chromatogram.Sample.SamplingPlace;
            Comment = chromatogram.Comment;
            InstrMethod = instrMethod;
            InstrMethodAs = instrMethodAs;
            Config = config;
            ChromatogramValue0 = chromatogram.Doubles.Value0;
            ChromatogramValue1 = chromatogram.Doubles.Value1;
            ChromatogramValue2 = chromatogram.Doubles.Value2;
            ChromatogramValue3 = chromatogram.Doubles.Value3;
            ChromatogramValue4 = chromatogram.Doubles.Value4;
            ChromatogramValue5 = chromatogram.Doubles.Value5;
            ChromatogramValue6 = chromatogram.Doubles.Value6;
            ChromatogramValue7 = chromatogram.Doubles.Value7;
            ChromatogramValue8 = chromatogram.Doubles.Value8;
            ChromatogramValue9 = chromatogram.Doubles.Value9;
            ChromatogramString0 = chromatogram.Strings.Value0;
            ChromatogramString1 = chromatogram.Strings.Value1;
            ChromatogramString2 = chromatogram.Strings.Value2;
            ChromatogramString3 = chromatogram.Strings.Value3;
            ChromatogramString4 = chromatogram.Strings.Value4;
            ChromatogramString5 = chromatogram.Strings.Value5;
            ChromatogramString6 = chromatogram.Strings.Value6;
            ChromatogramString7 = chromatogram.Strings.Value7;
            ChromatogramString8 = chromatogram.Strings.Value8;
            ChromatogramString9 = chromatogram.Strings.Value9;

            // The user parameters come from the chromatogram's own Extras, not from the export
            // settings.
            UserParams = SetUserParams(chromatogram.Extras);
            var peakFilter = (PeakFilter)settings["PeakFilterXlsx"].Value;
            Peaks = SetPeaks(chromatogram.Channels, peakFilter, chromatogram.Purpose, msdResult);
            // SetGroups can overwrite peak.Group on the source peaks when IsGroupNameAsPeak is on,
            // so it must stay after SetPeaks, or the exported peaks would show the changed group
            // names.
            Groups = SetGroups(chromatogram.Channels, settings);
            var width = (int)settings["ImageWidthXlsx"].Value;
            var height = (int)settings["ImageHeightXlsx"].Value;
            Images = SetChannelImages(chromatogram.Channels, width, height);
            // Points are built last and hold one row per sample of every integrable channel, so
            // for long runs this is the largest list.
            Points = SetPoints(chromatogram.Channels);
        }

        /// <summary>
        /// Keeps only extras whose Group contains the substring "Input", compared case-sensitively.
        /// Extras with a null Group are skipped.
        /// </summary>
        private static Items<UserParam> SetUserParams(Extras extras)
        {
            // The predicate given to the collection matches a key against each item's Key.
            var userParams = new Items<UserParam>((key, item) => item.Key == key);
            userParams.AddRange(extras.Where(e => e.Group != null && e.Group.Contains("Input")).Select(item => new UserParam { Key = item.Key, Name = item.Name, Value = item.Value }));
            return userParams;
        }

        /// <summary>
        /// Turns every peak of every integrable channel into a PeakX row, applies the peak filter
        /// and adds averages, calibration levels and CAS numbers, then sorts the rows.
        /// </summary>
        private static Items<PeakX> SetPeaks(Channels channels, PeakFilter peakFilter, ChromatogramPurpose purpose, Welnovel.Analytic31.ViewModel.Classes.ReportMSDSearchResult msdResult)
        {
            var items = new List<PeakX>();

            foreach (var c in channels.Where(c => c.IsIntegrable))
                foreach (var peak in c.Peaks)
                {
                    // Each filter value drops a different set of peaks. A value not tested here
                    // lets every peak through.
                    if (peakFilter == PeakFilter.Permanent && !peak.IsPermanent) continue;
                    if (peakFilter == PeakFilter.PermanentConcNotZero && (!peak.IsPermanent || peak.Calculation.Concentration.Value <= 0)) continue;
                    if (peakFilter == PeakFilter.AllPeaks && peak.Points == null) continue;
                    // This rule skips a peak that has no points or has zero or negative
                    // concentration.
                    if (peakFilter == PeakFilter.PeaksConcNotZero && (peak.Points == null || peak.Calculation.Concentration.Value <= 0)) continue;

                    // The time comes from the peak's top point when it has points, then from the
                    // retention time, and is 0 when both are missing.
                    var time = peak.Points?.Top.Time ?? peak.Retention.Time.Value ?? 0;
                    var calibration = peak.CalibrationFunc as Welnovel.Chromatogram.Model.ICalibrationStatistics;
                    var rsd = calibration != null ? calibration.Statistics.RelativeStandardDeviation : 0;
                    // The SKOTime, SKOArea and SKOHeight entries become NaN when they are missing
                    // or when their value is not a double.
                    var timeSKO = peak.Extras["SKOTime"]?.Value as double? ?? double.NaN;
                    var StrAreaSKO = peak.Extras["SKOArea"]?.Value as double? ?? double.NaN;
                    var heightSKO = peak.Extras["SKOHeight"]?.Value as double? ?? double.NaN;

                    // R2 falls back to 0 when the calibration function has no statistics or its
                    // determination is NaN, while Rsd falls back to 0 only in the first case.
                    var r2 = calibration != null && !double.IsNaN(calibration.Statistics.Determination) ? calibration.Statistics.Determination : 0;
                    var ind = !double.IsNaN(peak.Calculation.Index) ? peak.Calculation.Index : 0;
                    var levels = SetLevels(peak);
                    string cas = "";

                    // A CAS number is found only when a triangle's candidate and one of its
                    // components both carry exactly the peak's name. Otherwise cas stays empty.
                    var reportTriangle = msdResult?.Triangles?.FirstOrDefault(t => t.Candidate.Name.Name == peak.Name);
                    var reportNistComponent = reportTriangle?.Components?.FirstOrDefault(c => c.Name.Name == peak.Name);
                    if (reportNistComponent != null)
                    {
                        var casInt = reportNistComponent?.AdvancedInfo?.CasNo ?? 0;
                        // The custom format inserts dashes counting from the right: 123 becomes
                        // "12-3" and 1234567 becomes "1234-56-7".
                        cas = casInt < 1000 ? casInt.ToString("##-#") : casInt.ToString("#######-##-#");
                    }

                    
                    var px = new PeakX
                    {
                        Number = peak.OrdinalNumber,
                        Name = peak.Name,
                        Detector = c.Name,
                        Group = peak.Group,
                        Standard = peak.Standard,
                        Time = time,
                        Index = ind,
                        Function = (string)PluginHelper.Convert(peak.CalibrationFunc),
                        Multiplier = peak.Concentration.Multiplier,

                        Area = peak.Calculation.Area,
                        AreaPercent = peak.Calculation.AreaPercent,
                        AreaAverage = GetAverage(peak, "Calculation.Area", purpose),
                        AreaAveragePercent = GetAverage(peak, "Calculation.AreaPercent", purpose),

                        Height = peak.Calculation.Height,
                        HeightPercent = peak.Calculation.HeightPercent,
                        HeightAverage = GetAverage(peak, "Calculation.Height", purpose),
                        HeightAveragePercent = GetAverage(peak, "Calculation.HeightPercent", purpose),

                        Concentration = peak.Calculation.Concentration.Value,
                        ConcentrationAverage = GetAverage(peak, "Calculation.Concentration.Value", purpose),
                        ConcentrationStandard = peak.Concentration.Value,
                        Unit = peak.Concentration.Unit,

                        Plates = peak.Calculation.Plates,
                        PlatesPerMeter = peak.Calculation.PlatesPerMeter,
                        PlatesAverage = GetAverage(peak, "Calculation.Plates", purpose),
                        PlatesPerMeterAverage = GetAverage(peak, "Calculation.PlatesPerMeter", purpose),

                        Width = peak.Calculation.Width,
                        Resolution = peak.Calculation.Resolution,
                        Asymmetry = peak.Calculation.Asymmetry,
                        SignalNoise = peak.Calculation.SignalNoise,
                        R2 = r2,
                        Rsd = rsd,
                        RsdArea = StrAreaSKO,
                        RsdHeight = heightSKO,
                        RsdTime = timeSKO,

                        Accuracy = double.IsNaN(peak.Calculation.Accuracy) ? 0 : peak.Calculation.Accuracy,
                        AccuracyPercent = double.IsNaN(peak.Calculation.AccuracyPercent) ? 0 : peak.Calculation.AccuracyPercent,

                        Range = double.IsNaN(peak.Calculation2.Amplitude) ? 0 : peak.Calculation2.Amplitude,
                        RangePercent = double.IsNaN(peak.Calculation2.AmplitudePercent) ? 0 : peak.Calculation2.AmplitudePercent,

                        Value0 = peak.Doubles.Value0,
                        Value1 = peak.Doubles.Value1,
                        Value2 = peak.Doubles.Value2,
                        Value3 = peak.Doubles.Value3,
                        Value4 = peak.Doubles.Value4,
                        Value5 = peak.Doubles.Value5,
                        Value6 = peak.Doubles.Value6,
                        Value7 = peak.Doubles.Value7,
                        Value8 = peak.Doubles.Value8,
                        Value9 = peak.Doubles.Value9,
                        String0 = peak.Strings.Value0,
                        String1 = peak.Strings.Value1,
                        String2 = peak.Strings.Value2,
                        String3 = peak.Strings.Value3,
                        String4 = peak.Strings.Value4,
                        String5 = peak.Strings.Value5,
                        String6 = peak.Strings.Value6,
                        String7 = peak.Strings.Value7,
                        String8 = peak.Strings.Value8,
                        String9 = peak.Strings.Value9,

                        Levels = levels,
                        Averages = GetAveragesString(peak, purpose),
                        CAS = cas
                    };

                    items.Add(px);
                }

            // Rows are keyed by peak name for lookups, so names decide matching even though
            // sorting ignores them.
            var xpeaks = new Items<PeakX>((key, peak) => peak.Name == key);
            // Rows are sorted by ordinal number, then by time, then by index, so peaks from
            // different channels with the same number sit next to each other.
            xpeaks.AddRange(items.OrderBy(p => p.Number).ThenBy(p => p.Time).ThenBy(p => p.Index).ToList());
            return xpeaks;
        }

        /// <summary>
        /// Lists the calibration runs of this peak, oldest first, as Level rows. GetParallelPeaks
        /// returns nothing for a non-permanent peak, so such peaks get an empty list.
        /// </summary>
        private static List<Level> SetLevels(Peak peak)
        {
            var levels = new List<Level>();

            var peaks = GetParallelPeaks(peak, ChromatogramPurpose.Calibration);

            // Starts empty and becomes peak.Name after the first level is added. This makes the
            // name, and possibly the function, RSD and R2, appear only on the first row.
            var name = string.Empty;

            foreach (var p in peaks.OrderBy(l => l.Chromatogram.AnalyseDate))
            {
                // Only the first added level carries the peak name, and later rows get an empty
                // Name.
                var nm = name == peak.Name ? string.Empty : peak.Name;

                if (p.Peak != null)
                {
                    var calibration = p.Peak.CalibrationFunc as ICalibrationStatistics;
                    // The function, RSD and R2 are filled only when the tuple's peak name differs
                    // from name, so for later rows whose peak is named like this one they stay
                    // empty or NaN.
                    var cf = calibration != null && name != p.Peak.Name ? (string)PluginHelper.Convert(p.Peak.CalibrationFunc) : string.Empty;
                    var rsd = calibration != null && name != p.Peak.Name ? calibration.Statistics.RelativeStandardDeviation : double.NaN;
                    var r2 = calibration != null && name != p.Peak.Name && !double.IsNaN(calibration.Statistics.Determination) ? calibration.Statistics.Determination : double.NaN;
                    var @do = p.Chromatogram.AnalyseDate.ToString("yyyy-MM-dd  HH:mm:ss");

                    levels.Add(new Level
                    {
                        Name = nm,
                        Number = p.Chromatogram.Number,
                        Date = @do,
                        Volume = p.Chromatogram.Sample.Volume.Value,
                        Area = p.Peak.Calculation.Area,
                        Concentration = p.Peak.Calculation.Concentration.Value,
                        Function = cf,
                        R2 = r2,
                        Rsd = rsd,
                        Accuracy = p.Peak.Calculation.CalibrationAccuracyPercent
                    });

                    // This is set only after a tuple with a peak, so tuples without a peak leave
                    // the first-row logic untouched.
                    name = peak.Name;
                }
            }

            return levels;
        }

        /// <summary>
        /// Sums concentration and area for each group name within each integrable channel and adds
        /// one Group row per channel and group.
        /// </summary>
        private static Items<Group> SetGroups(Channels channels, Extras settings)
        {
            var groups = new Items<Group>((key, group) => group.Name == key);

            foreach (var c in channels.Where(c => c.IsIntegrable))
            {
                // When the option is on, ungrouped peaks are put into a group named after
                // themselves by writing to the source peaks, so later readers of the chromatogram
                // see the change.
                if (settings["IsGroupNameAsPeak"] != null && (bool)settings["IsGroupNameAsPeak"].Value)
                    foreach (var peak in c.Peaks.Where(peak => string.IsNullOrEmpty(peak.Group)))
                        peak.Group = string.IsNullOrEmpty(peak.Name) ? string.Empty : peak.Name;

                // ToList fixes the grouping before the inner loop, which rescans all peaks of the
                // channel and keeps those whose Group equals the key.
                foreach (var peaks in c.Peaks.GroupBy(g => g.Group).ToList())
                {
                    var s = string.Empty;
                    var conc = 0.0;
                    var area = 0.0;

                    foreach (var peak in c.Peaks)
                    {
                        if (peak.Group != peaks.Key) continue;
                        // Component names are collected only for peaks with a null or empty group,
                        // so only that group gets a Components list. For example, three ungrouped
                        // peaks P1, P2 and P3 give "P1,P2,P3" once the trailing comma is removed.
                        if (string.IsNullOrEmpty(peak.Group)) s = s + peak.Name + ",";
                        conc = conc + peak.Calculation.Concentration.Value;
                        area = area + peak.Calculation.Area;
                    }
                    // Drops the trailing comma left by the loop.
                    if (!string.IsNullOrEmpty(s)) s = s.Remove(s.Length - 1);

                    groups.Add(new Group
                    {
                        Name = peaks.Key,
                        Components = s,
                        ConcSum = conc,
                        AreaSum = area
                    });
                }
            }

            return groups;
        }

        /// <summary>
        /// Renders one bitmap of the configured width and height per integrable channel and stores
        /// it under the channel name.
        /// </summary>
        private static Items<ChannelImage> SetChannelImages(Channels channels, int width, int height)
        {
            var images = new Items<ChannelImage>((key, item) => item.Name == key);

            foreach (var channel in channels.Where(c => c.IsIntegrable))
            {
                var ch2b = new Channel2BitmapConverter(channel, width, height);

                var item = new ChannelImage { Image = ch2b.Image, Name = channel.Name };

                images.Add(item);
            }

            return images;
        }

        /// <summary>
        /// Builds a flat table for all integrable channels. Each channel gets a header row that
        /// holds the channel name in Time, then one row per sample, then a blank row that separates
        /// it from the next channel.
        /// </summary>
        private static List<Point> SetPoints(Channels channels)
        {
            var items = new List<Point>();
            foreach (var c in channels.Where(c => c.IsIntegrable))
            {
                items.Add(new Point { Time = c.Name });

                var frequency = c.Samples.Frequency;
                var startTime = c.Samples.StartTime;
                var index = 0;
                foreach (var response in c.Samples.Data)
                {
                    // Each sample's time is the start time plus the sample index divided by 60
                    // times the frequency, written with five decimals.
                    var time = startTime + (index) / (frequency * 60);
                    items.Add(new Point { Time = time.ToString("F5"), Response = response });
                    index++;
                }
                items.Add(new Point { Time = string.Empty });
            }
            return items;
        }
        /// <summary>
        /// Collects this peak's counterparts of the given purpose from the package that owns it.
        /// The result is empty for a null or non-permanent peak, or when no owning channel or
        /// package is found. The optional channel and package replace the owner lookup.
        /// </summary>
        private static IEnumerable<PeakTuple> GetParallelPeaks(Peak peak, ChromatogramPurpose purpose,
           Channel chan = null, ChromatogramPackage pack = null)
        {
            if (peak == null || !peak.IsPermanent) return new PeakTuple[] { };
            var channel = chan ?? peak.FindOwner<Channel>();
            var package = pack ?? peak.FindOwner<ChromatogramPackage>();
            if (package == null || channel == null) return new PeakTuple[] { };

            // Tuples from the peak's own chromatogram come first, then tuples that have a peak
            // before those without one, then newer runs before older ones. ToArray makes the
            // result a fixed array.
            return PeakTuple.ParallelPeaks(peak, channel, package, purpose)
                .OrderBy(a => a.Chromatogram != package.Chromatogram)
                .ThenBy(a => a.Peak == null)
                .ThenByDescending(a => a.Chromatogram.AnalyseDate)
                .ToArray();
        }

        /// <summary>
        /// Averages a property of the parallel peaks, walking the dotted path by reflection.
        /// "Calculation.Concentration.Value" reads Calculation, then Concentration, then Value.
        /// </summary>
        private static double GetAverage(Peak peak, string property, ChromatogramPurpose purpose)
        {
            try
            {
                var average = 0.0;
                var peaks = GetParallelPeaks(peak, purpose).ToArray();
                // Only tuples with a value are counted: values 2 and 4 with one missing give 3.
                var count = 0;

                foreach (var p in peaks)
                {
                    // A tuple with no peak would throw in GetValue and turn the average into NaN.
                    if (p.Peak == null) continue;
                    object o = p.Peak;
                    // A null anywhere on the path leaves o null, so that peak is skipped instead
                    // of counted.
                    foreach (var s in property.Split('.')) o = PropertyReflector.GetValue(o, s);
                    // The unboxing cast works only for a boxed double. Any other type throws, and
                    // the catch then turns the whole average into NaN.
                    if (o != null) { average += (double)o; count++; }
                }
                // NaN marks that no peak had a value, including when the peak is not permanent.
                if (count <= 0) return double.NaN;
                average /= count;
                return average;
            }
            catch { return double.NaN; }
        }
        /// <summary>
        /// Writes the number of parallel runs and their chromatogram numbers in ascending order,
        /// such as "3 (№ 5, 7, 9)". Runs without a peak are counted too, and an empty set gives "0
        /// (№ )".
        /// </summary>
        private static string GetAveragesString(Peak peak, ChromatogramPurpose purpose)
        {
            var peaks = GetParallelPeaks(peak, purpose).OrderBy(p => p.Chromatogram.Number).ToList();
            var s = peaks.Count.ToString() + " (№ ";
            var separator = string.Empty;
            foreach (var p in peaks)
            {
                s = s + separator + p.Chromatogram.Number.ToString();
                separator = ", ";
            }
            return s + ")";
        }

        /// <summary>
        /// Gives the localized label for the chromatogram purpose, and an empty string for any
        /// purpose not listed.
        /// </summary>
        private static string GetLocalizedPuprose(ChromatogramPurpose puprose)
        {
            switch (puprose)
            {
                case ChromatogramPurpose.Analysis:
                    return Welnovel.Chromatogram.Model.Properties.Resources.ChromatogramPurpose_Analysis;
                case ChromatogramPurpose.Calibration:
                    return Welnovel.Chromatogram.Model.Properties.Resources.ChromatogramPurpose_Calibration;
                case ChromatogramPurpose.ReferenceMixture:
                    return Welnovel.Chromatogram.Model.Properties.Resources.ChromatogramPurpose_ReferenceMixture;
                case ChromatogramPurpose.Baseline:
                    return Welnovel.Chromatogram.Model.Properties.Resources.ChromatogramPurpose_Baseline;
                default:
                    return string.Empty;
            }
        }
        #endregion
    }
}
