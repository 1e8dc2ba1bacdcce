/*
 * Turns the peaks behind a calculation into one R59PeakObject per component name, checks the
 * calibration points of each object and formats the results as report sections. CreatePeaksObject
 * builds the objects, sets flags and note codes such as "*4" or "*6", and lowers an acceptance
 * flag. GradControl runs next: it computes Kmid, Rk and RkNorm, and reads the notes "*4", "*1" and
 * "*6" that CreatePeaksObject left. The report builders then read those fields from the same
 * objects. GradControlTableReport also writes Conc on each object as it goes.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Analytic31.CommonClasses;
using System.Globalization;
using System.Text.RegularExpressions;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Chromatogram.Checkup.Process;
using Welnovel.Chromatogram.Model;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.ReportHelper;

using Welnovel.Reference;
using Welnovel.Reference.Helpers;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public partial class RRaldeza59_2010
    {
        //----------------------------------------------------------------------------------------------------       
        #region Расчет показателей точности и построение таблиц
        /// <summary>
        /// Создает список объектов PeaksB59Wrapper, в который включаются только пики, вошедшие в формулу, и 
        /// из которых сформирован окончательный список объектов PeakWrapper
        /// Одновременно проводится контроль градуировки
        /// </summary>
        public static List<R59PeakObject> CreatePeaksObject(List<string> usedPeaksFullString, List<PeakWrapper> peaks,
                                               CombineData data, Welnovel.Reference.ReferencePackage reference, bool needMessages,
                                               out bool acceptCallibration)
        {
            // Starts true and is only ever set to false. The checks below lower it only when
            // needMessages is true.
            acceptCallibration = true;
            // One object is made for each entry, so a repeated name gives two objects. Every
            // collection is created fresh, so later Add calls never share a list between objects.
            var peaksObjects = usedPeaksFullString.Select(upf => new R59PeakObject()
            {
                Name1 = upf,
                Kmid = 0.0,
                Rk = 0.0,
                RkNorm = 0.0,
                Uncertainty = 0.0,
                Conc = 0.0,
                ConcRanges = new List<List<double>>(),
                ConcRangesMax = new List<List<double>>(),
                ConcRangesMin = new List<List<double>>(),
                MolarConcRangeMin = 0.0,
                MolarConcRangeMax = 0.0,
                PeaksWrappers2 = new List<PeakWrapper>(),
                InHandBook = false,
                ConcInRange = false,
                CallibrationPointsCount = 0,
                DifferentGSO = false,
                NotesNumbers = new List<string>(),
                DetectorPIDError = false,
                DetectorPFDError = false,
                IsSera = false,
                MetrologicalCharacteristics = new List<List<double>>(),
                MetrologicalSCharacteristics = new List<List<double>>(), //2
                ConcRangesS = new List<List<double>>(),
                ConcRangesSMin = 0.0,
                ConcRangesSMax = 0.0,//2
                ConcStandardCol = new List<double>(),
            }).ToList();

            //расчитываем какие пики включить в градуировку и в таблицу результатов расчета
            foreach (var peakObject in peaksObjects)
            {
                // Every peak whose Name equals the object's name is attached. Each match counts as
                // one calibration point of that object.
                foreach (var peakWrapper in peaks)
                {
                    if (peakObject.Name1 == peakWrapper.Name)
                    {
                        // A missing extra gives NaN, and NaN leaves InHandBook false.
                        var molarMass = peakWrapper.Extras.GetExtraValue("RRaldeza59_2010MolarMass", double.NaN);
                        // IsSera is set as soon as any matching peak reports a positive count for
                        // "S".
                        if (peakWrapper.AtomCount(Id, "S") > 0)
                            peakObject.IsSera = true;

                        if (!double.IsNaN(molarMass))
                            peakObject.InHandBook = true;

                        // The standard values gathered here are reduced to distinct values later.
                        // Their count then tells how many different levels were used.
                        peakObject.ConcStandardCol.Add(peakWrapper.ConcStandard.Value);
                        peakObject.PeaksWrappers2.Add(peakWrapper);

                        // After this loop the counter always equals PeaksWrappers2.Count.
                        peakObject.CallibrationPointsCount += 1;
                    }
                }
            }
            //контроль градуировки
            foreach (var peakObject in peaksObjects)
            {
                // Duplicates are dropped while order is kept. For example, 1.0, 1.0, 5.0 becomes
                // 1.0, 5.0.
                peakObject.ConcStandardCol = peakObject.ConcStandardCol.Distinct().ToList();
                // Objects with zero or one point skip every check in this block, so they never get
                // notes "*2" to "*5", "*9", "*10" or "*12".
                if (peakObject.PeaksWrappers2.Count > 1)
                {
                    var firstPeakWrapper = peakObject.PeaksWrappers2.FirstOrDefault();

                    // True only when every later point has the same ConcStandard value and delta
                    // as the first point.
                    var equalsArray =
                        peakObject.PeaksWrappers2.Skip(1).All(i => i.ConcStandard.Value == firstPeakWrapper.ConcStandard.Value) &&
                        peakObject.PeaksWrappers2.Skip(1).All(i => i.ConcStandard.Delta == firstPeakWrapper.ConcStandard.Delta);

                    // The count check above makes Skip(1) non-empty. So this is true only when the
                    // first point and every other point use a logarithmic polynomial function.
                    var onePointFixated =
                            peakObject.PeaksWrappers2.Skip(1).All(
                                i => IsLgX(i.Function) & IsLgX(firstPeakWrapper.Function));

                    // The flag is set even when needMessages is false. Only the note and the
                    // acceptance change depend on needMessages.
                    peakObject.DifferentGSO = !equalsArray;
                    if (needMessages)
                        if (peakObject.DifferentGSO)
                        {
                            peakObject.NotesNumbers.Add("*4");
                            acceptCallibration = false;
                        }

                    //пункт 2
                    if (onePointFixated &&
                        peakObject.PeaksWrappers2.Count > 1 &&
                        peakObject.ConcStandardCol.Count < 2)
                    {
                        // Adds note "*2" when all points are logarithmic but share a single
                        // standard level. For example, three points all at 2.5 give one distinct
                        // value.
                        if (needMessages)
                        {
                            peakObject.NotesNumbers.Add("*2");
                            acceptCallibration = false;
                        }
                    }

                    //пункт 5
                    if (onePointFixated)
                    {
                        // Compares neighbours in list order, not sorted order. The i != Count - 1
                        // guard is evaluated first, so index i + 1 stays in range. A ratio above
                        // 10 either way adds "*5": for 0.5 and 6.0 the ratio 6.0 / 0.5 = 12.
                        // Repeated "*5" notes are removed at the end.
                        for (int i = 0; i < peakObject.PeaksWrappers2.Count; i++)
                            if (i != peakObject.PeaksWrappers2.Count - 1 &&
                                Math.Abs(peakObject.PeaksWrappers2[i].ConcStandard.Value / peakObject.PeaksWrappers2[i + 1].ConcStandard.Value) > 10
                                |
                                Math.Abs(peakObject.PeaksWrappers2[i + 1].ConcStandard.Value / peakObject.PeaksWrappers2[i].ConcStandard.Value) > 10)
                            {
                                if (needMessages)
                                {
                                    peakObject.NotesNumbers.Add("*5");
                                    acceptCallibration = false;
                                }
                            }
                    }

                    // Adds note "*3" for a point whose delta is NaN or zero while its value is a
                    // nonzero number.
                    foreach (var peakRenPeakWrapper in peakObject.PeaksWrappers2)
                    {
                        //пункт 3
                        if (
                            (double.IsNaN(peakRenPeakWrapper.ConcStandard.Delta)
                             |(peakRenPeakWrapper.ConcStandard.Delta.IsZero()))
                        &&
                        !(double.IsNaN(peakRenPeakWrapper.ConcStandard.Value)
                        | (peakRenPeakWrapper.ConcStandard.Value.IsZero())))
                        {
                            if (needMessages)
                            {
                                peakObject.NotesNumbers.Add("*3");
                                acceptCallibration = false;
                            }
                        }
                    }

                    // Inside this branch the count is already above one. So "*12" is added for two
                    // points or for four or more.
                    if (peakObject.PeaksWrappers2.Count != 3)
                    {
                        if (needMessages)
                        {
                            peakObject.NotesNumbers.Add("*12");
                            acceptCallibration = false;
                        }
                    }

                    // требования к наличию соответствующих детекторов
                    foreach (var peakWrapper in peakObject.PeaksWrappers2)
                    {
                        // A logarithmic point needs a detector name containing the PFD resource
                        // text. Any other point needs the PID or DTP text. The error flags are set
                        // whether or not messages are wanted.
                        if (IsLgX(peakWrapper.Function))
                        {
                            if (!peakWrapper.Detector.Contains(Resources.RRaldeza59DetectorPFD))
                            {
                                peakObject.DetectorPFDError = true;
                                if (needMessages)
                                {
                                    peakObject.NotesNumbers.Add("*10");
                                    acceptCallibration = false;
                                }
                            }
                        }
                        else
                        {
                            if (!peakWrapper.Detector.Contains(Resources.RRaldeza59DetectorPID)
                                &
                                !peakWrapper.Detector.Contains(Resources.RRaldeza59DetectorDTP))
                            {
                                peakObject.DetectorPIDError = true;
                                if (needMessages)
                                {
                                    peakObject.NotesNumbers.Add("*9");
                                    acceptCallibration = false;
                                }
                            }
                        }
                    }
                }
            }

            // This pass also covers objects with no points. Those objects can never match a range
            // below, because the lambda needs a first peak.
            foreach (var peakObject in peaksObjects)
            {
                // Looks up an entry of MolarConcRangeConst by the object's name or by its first
                // peak's Group, using IsRefSynonim2. When nothing matches, FirstOrDefault returns
                // a default pair whose Value is null.
                var allowedConc = MolarConcRangeConst.FirstOrDefault(r =>
                    {
                        var firstPeakWrapper = peakObject.PeaksWrappers2.FirstOrDefault();
                        return firstPeakWrapper != null &&
                               (IsRefSynonim2(reference, peakObject.Name1, r.Key) ||
                                IsRefSynonim2(reference, firstPeakWrapper.Group, r.Key));
                    });
                // With no allowed range, every earlier note is discarded and "*6" becomes the only
                // note. An empty range list also means no "*1" can follow. acceptCallibration is
                // left unchanged here.
                if (allowedConc.Value == null)
                {
                    peakObject.NotesNumbers.Clear();
                    peakObject.NotesNumbers.Add("*6");
                    peakObject.ConcRanges = new List<List<double>>();
                }
                else
                    peakObject.ConcRanges = allowedConc.Value;

                // Each range list is checked on its own, using its smallest and largest entries. A
                // point outside any one list adds "*1". For example, a list from 0.01 to 5.0
                // against a value of 7.2. "*1" does not touch acceptCallibration.
                foreach (var concRange in peakObject.ConcRanges)
                {
                    foreach (var peakWrapper in peakObject.PeaksWrappers2)
                        if (peakObject.Name1 == peakWrapper.Name)
                        {
                            if (peakWrapper.ConcStandard.Value < concRange.Min() || peakWrapper.ConcStandard.Value > concRange.Max())
                            {
                                if (needMessages)
                                {
                                    peakObject.NotesNumbers.Add("*1");
                                }
                            }
                        }
                }

                //визуально дубликаты не видны, удаляем дубликаты из примечаний
                peakObject.NotesNumbers = peakObject.NotesNumbers.Distinct().ToList();
            }

            return peaksObjects;
        }

        /// <summary>
        /// метод сравнения вещетва из журнала с используемым веществом
        /// </summary>
        public static bool IsRefSynonim2(ReferencePackage reference, string name1, string name2)
        {
            // With no component list the result is false, even for two identical names.
            var comp = reference.Components;
            if (comp == null)
                return false;

            // The pattern is not anchored, so one match anywhere in the name is enough. The
            // letters С, Н and О are then replaced by C, H and O throughout the whole name, so a
            // formula written with look-alike letters compares equal.
            var reg2 = "[СНО][НО0-9]+";
            if (Regex.IsMatch(name1, reg2))
                name1 = name1.Replace("С", "C").Replace("Н", "H").Replace("О", "O");
            if (Regex.IsMatch(name2, reg2))
                name2 = name2.Replace("С", "C").Replace("Н", "H").Replace("О", "O");

            // A direct case-insensitive match needs no lookup in the reference.
            if (String.Equals(name1, name2, StringComparison.CurrentCultureIgnoreCase))
                return true;

            // Only the first component listing name1 is consulted. name2 must appear among that
            // same component's names.
            var comps = comp.FirstOrDefault(c => c.Names.Any(n => String.Equals(n, name1, StringComparison.InvariantCultureIgnoreCase)));
            if (comps == null)
                return false;

            return comps.Names.Any(n => String.Equals(n, name2, StringComparison.CurrentCultureIgnoreCase));
        }

        /// <summary>
        /// Посчитать Кср и Rk
        /// </summary>
        private static void GradControl(List<R59PeakObject> peaksObjects1, CombineSettings settings, String round,
                                         ref bool acceptCallibration)
        {
            // Forcing "R" keeps Kmid unrounded and skips the two-digit rounding of Rk and RkNorm
            // at the end.
            if (settings.IsNotRound) round = "R"; // если нужного округления нет, то будет неокругленный результат
            // Objects without points are skipped and keep the 0.0 values they were built with.
            foreach (var peaksWrappersB59 in peaksObjects1.Where(pw2 => (pw2.PeaksWrappers2.Count > 0)))
            {
                double min = double.NaN, max = double.NaN, sumDivs = 0.0;
                max = double.MinValue;
                min = double.MaxValue;

                foreach (var concStandard in peaksWrappersB59.PeaksWrappers2)
                {
                    // The per-point volume comes from the extra "RRaldeza59_2010Vol". First throws
                    // when a point lacks that extra.
                    var vol = Convert.ToDouble(concStandard.Extras.First(e => e.Key == "RRaldeza59_2010Vol").Value);
                    // Each point gives a coefficient equal to standard value × volume / area. For
                    // example, 2.0 × 0.5 / 4.0 = 0.25.
                    var membersOfSumm = (concStandard.ConcStandard.Value * vol) / concStandard.Area;
                    sumDivs += membersOfSumm;
                    max = Math.Max(membersOfSumm, max);
                    min = Math.Min(membersOfSumm, min);

                }

                // Turns the sum into the mean coefficient over all points of the object.
                sumDivs /= peaksWrappersB59.PeaksWrappers2.Count;


                // Rk uses the Kmid value already rounded with RoundMd. For coefficients 0.24, 0.25
                // and 0.26, the mean is 0.25 and Rk = (0.26 − 0.24) / 0.25 × 100 = 8.
                peaksWrappersB59.Kmid = RoundMd(sumDivs, 4);
                peaksWrappersB59.Rk = ((max - min) / peaksWrappersB59.Kmid) * 100;
                // The limit comes from the first point only. A delta of 0.1 on a value of 2.0
                // gives 5. A zero result becomes NaN, so no limit is shown.
                peaksWrappersB59.RkNorm = (100.0 *
                                           peaksWrappersB59.PeaksWrappers2.First().ConcStandard.Delta /
                                           peaksWrappersB59.PeaksWrappers2.First().ConcStandard.Value);
                if (peaksWrappersB59.RkNorm == 0.0)
                    peaksWrappersB59.RkNorm = double.NaN;
                // Notes "*4" or "*1" remove the limit. Note "*6" below also blanks the mean and
                // the spread.
                if (peaksWrappersB59.NotesNumbers.Contains("*4") | peaksWrappersB59.NotesNumbers.Contains("*1"))
                {
                    peaksWrappersB59.RkNorm = double.NaN;

                }
                if (peaksWrappersB59.NotesNumbers.Contains("*6"))
                {
                    sumDivs = double.NaN;
                    peaksWrappersB59.Kmid = double.NaN;
                    peaksWrappersB59.Rk = double.NaN;
                    peaksWrappersB59.RkNorm = double.NaN;
                }
                // A comparison with NaN is false, so a missing limit or a "*6" object never gets
                // "*11". Otherwise a spread above the limit adds "*11" and always rejects the
                // calibration, whatever needMessages was.
                if ((RoundMd(peaksWrappersB59.Rk, 2))
                    >
                    (RoundMd(peaksWrappersB59.RkNorm, 2)))
                {
                    peaksWrappersB59.NotesNumbers.Add("*11");

                    acceptCallibration = false;
                }
                // In rounded mode Kmid keeps its RoundMd value and Rk and RkNorm are rounded too.
                // In "R" mode Kmid is reset to the raw mean, while Rk still reflects the rounded
                // Kmid.
                if (round != "R")
                {
                    peaksWrappersB59.Rk = RoundMd(peaksWrappersB59.Rk, 2);
                    peaksWrappersB59.RkNorm = RoundMd(peaksWrappersB59.RkNorm, 2);
                }
                else
                {
                    peaksWrappersB59.Kmid = sumDivs;
                }
            }
        }

        #endregion
        //----------------------------------------------------------------------------------------------------

        #region Формирование отчетов


        #region вспомогательные методы
        private static bool IsLgX(CalibrationFunction func)
        {
            // False for any function that is not a PolynomialCalibrationFunction, and for a null
            // function.
            var f = func as PolynomialCalibrationFunction;
            var r = false;
            if (f != null && f.IsLogarithmic)
                r = true;
            return r;
        }
        private static bool IsKx(CalibrationFunction func)
        {
            // Same pattern as IsLgX, but tests IsK0Zero.
            var f = func as PolynomialCalibrationFunction;
            var r = false;
            if (f != null && f.IsK0Zero)
                r = true;
            return r;
        }

        /// <summary>
        /// Определяет количество цифр после запятой
        /// </summary>
        private static int HowManySymbols(double number)
        {
            // Formats with the current culture and counts the characters after the first '.' or
            // ','. For example, "0.025" gives 3, "12" gives 0, and exponent text such as "1E-05"
            // also gives 0.
            string s = number.ToString();
            int delim = s.IndexOf(".") + 1;
            if (delim == 0)
                delim = s.IndexOf(",") + 1;

            int length = s.Length;
            int result = 0;
            if (delim != 0)
                result = length - delim;
            return result;
        }

        /// <summary>
        /// Equaling the length of number
        /// </summary>
        /// <param name="number">Original double number</param>
        /// <returns>Double number with index of characters after comma</returns>
        private static string NumberProcessingForReport(double number)
        {
            // NaN becomes an empty string. A one-character result such as "5" becomes "5.0",
            // formatted with F1 in the current culture. Longer text such as "12" is left as it is.
            string processedNumber = number.ToString();

            if (!Double.IsNaN(number))
            {
                if (number.ToString().Length == 1)
                    processedNumber = number.ToString("F1");
            }
            else
                processedNumber = "";
            return processedNumber;
        }
        public static double GetDetectorNoise(CombineData data, PeakWrapper peak,
                                               Chromatogram.Model.Chromatogram noiseChrom)
        {
            // Without a peak or its points there is no time span for the noise interval.
            if (peak == null || peak.Points == null)
                return double.NaN;

            // ищем минимальный интревал шума для пика
            NoiseCalculation.Run(new ChromatogramWrapper(noiseChrom),
                                 new NoiseSettings(new Extras(), noiseChrom)
                                     {
                                         BeginNoiseInterval = peak.Points.Begin.Time,
                                         EndNoiseInterval = peak.Points.End.Time,
                                         FindIntervalWithMinNoise = true
                                     },
                                 () => { });


            // After the noise run over the peak's time span, the peak's chromatogram is found by
            // id only to learn which channel belongs to the peak's detector. Any failed lookup
            // yields NaN.
            var somePimpl = data.Package.AllChromatograms.FirstOrDefault(c => ((IIdItem)c).Id == peak.ChromId);
            if (somePimpl == null)
                return double.NaN;

            var peakChannel = somePimpl.Channels.FirstOrDefault(c => c.Name == peak.Detector);
            if (peakChannel == null)
                return double.NaN;

            var channel = noiseChrom.Channels.FirstOrDefault(c => c.Name == peakChannel.Name);
            if (channel == null)
                return double.NaN;

            // The channel's noise voltage is multiplied by 1000. For example, 0.002 becomes 2.0.
            return channel.Samples.Calculation.NoiseVoltage * 1000.0;
        }

        static ReportSubSection RRaldeza59PeakResolutionReport(List<R59PeakObject> peakResolutionWrapper, string round)
        {
            var peakResolutionSection = new ReportSubSection
            {
                Id = "Resol",
                Name = Resources.Gost34723Resolution,
                Style = TableStyle.AnalysisResultsTable,
                Table = new ReportTable(),
            };

            peakResolutionSection.AddKeyAndSimpleHeader("Components",
                Resources.Gost34723Components);
            peakResolutionSection.AddKeyAndSimpleHeader("Resolution",
                Resources.CommonResolution);

            // Entries with NaN resolution are removed from the caller's own list, not from a copy.
            var removeFromList = peakResolutionWrapper.Where(x => double.IsNaN(x.Resolution)).ToList();

            foreach (var item in removeFromList)
                peakResolutionWrapper.Remove(item);

            foreach (var x in peakResolutionWrapper)
            {
                // One row is written per pair, labelled "Name1 - Name2".
                peakResolutionSection.Table.Add(new Cells
                                                    {
                                                        new Cell((x.Name1 + " - " + x.Name2), "R"),
                                                        new Cell(x.Resolution, round)
                                                    });
            }
            return peakResolutionSection;
        }

        static ReportSubSection RRaldeza59NeedChooseOghChroms()
        {
            // Returns a section that holds only the message saying no calibration chromatograms
            // were selected.
            ReportSubSection section = new ReportSubSection();
            section.Messages.AddCellError(Resources.CommonCalibrationChromatogramsNotSelect);
            return section;
        }


        #endregion
        //----------------------------------------------------------------------------------------------------

        #region Формирование отчетов. Отчет для таблицы индивидуальных значений
        static List<ReportSubSection> CalcRRaldeza59Report(List<Chromatogram.Model.Chromatogram> calcChroms,
                                                         List<R59PeakObject> peaksObjects1Calc, CombineSettings settings, String round)
        {
            // Builds two sections: a header that lists the checked chromatograms, then a table
            // with one row per peak object.
            var sections = new List<ReportSubSection>();
            var message1 = new ReportSubSection
            {
                Id = "IndComp",
                Name = Resources.RRaldeza59CalcTableHeader,
                IsNumerableMessages = false
            };

            message1.Messages.AddCell(Resources.RRaldeza59CheckChroms, "R");
            // Each chromatogram is listed as its analysis date and time followed by "№" and its
            // number.
            foreach (var x in calcChroms)
                message1.Messages.AddCell(x.AnalyseDate.ToShortDateString() + " " + x.AnalyseDate.ToLongTimeString() + " №" +
                                        x.Number.ToString(), "R");

            if (settings.IsNotRound) { round = "R"; } // если нужного округления нет, то будет неокругленный результат

            var messageTable = new ReportSubSection
            {
                Id = "IndComp",
                Name = "",
                Style = TableStyle.AnalysisResultsTable,
                IsNumerableMessages = false,
                Table = new ReportTable()
            };
            messageTable.AddKeyAndSimpleHeader("Component", Resources.CommonComponent);
            messageTable.AddKeyAndSimpleHeader("MolarFraction", Resources.RRaldeza59MolarFraction);
            messageTable.AddKeyAndSimpleHeader("ExpandedMolarFraction", Resources.RRaldezaExpandedMolarFraction);
            messageTable.AddKeyAndSimpleHeader("RelativeDiscrepancy", Resources.Gost34723RelativeDiscrepancy);
            messageTable.AddKeyAndSimpleHeader("DiscrepancyNorm", Resources.RRaldezaDiscrepancyNorm);

            foreach (R59PeakObject peak in peaksObjects1Calc)
            {
                CellStyle cellStyleRkNorm;
                // The spread cell gets the error style when the uncertainty or the limit is NaN or
                // zero.
                cellStyleRkNorm = (double.IsNaN(peak.Uncertainty) || (peak.Uncertainty.IsZero() || double.IsNaN(peak.RkNorm) || peak.RkNorm.IsZero()))
                                               ? CellStyle.RRaldeza59RoundErrorCached : CellStyle.RRaldeza59RoundCached;

                // Text containing "nan" is blanked, so missing values show as empty cells.
                string uncertanity = (round == "R") ? peak.Uncertainty.ToString(round) : new DeltaValueRounded(peak.Uncertainty, peak.Uncertainty, 2).DeltaString;
                if (uncertanity.ToLower().Contains("nan")) { uncertanity = ""; }

                // With no uncertainty, the concentration shows 6 decimals. Otherwise it matches
                // the decimals of the uncertainty text: "0.12" gives 2, so 3.14159 is shown as
                // "3.14".
                int sh = 6;
                if (uncertanity != "")
                {
                    sh = HowManySymbols(Convert.ToDouble(uncertanity));
                }

                // In "R" mode the round-trip format is used, so no digits are cut.
                string concentration = (round == "R") ? peak.Conc.ToString(round) : peak.Conc.ToString("F" + sh.ToString());
                if (concentration.ToLower().Contains("nan")) { concentration = ""; }

                string rk = (round == "R") ? peak.Rk.ToString(round) : new DeltaValueRounded(peak.Rk, peak.Rk, 2).DeltaString;
                if (rk.ToLower().Contains("nan")) { rk = ""; }

                string rkNorm = (round == "R") ? peak.RkNorm.ToString(round) : new DeltaValueRounded(peak.RkNorm, peak.RkNorm, 2).DeltaString;
                if (rkNorm.ToLower().Contains("nan")) { rkNorm = ""; }

                // A more-than marker takes precedence over a less-than marker. The number is kept
                // in brackets after the marker.
                if (peak.ConcMoreThanRange != "")
                    concentration = peak.ConcMoreThanRange + "(" + concentration + ")";
                else if (peak.ConcLessThanRange != "")
                    concentration = peak.ConcLessThanRange + "(" + concentration + ")";
                messageTable.Table.Add(new Cells
                {
                                                   new Cell(peak.Name1, "R"),
                                                   new Cell(concentration, CellStyle.RRaldeza59RoundCached, "R"),
                                                   new Cell(uncertanity, CellStyle.RRaldeza59RoundCached, "R"),
                                                   new Cell(rk, cellStyleRkNorm, "R"),
                                                   new Cell(rkNorm, CellStyle.RRaldeza59RoundCached, "R")
                                               });
            }

            // The header section always comes before the table section.
            sections.Add(message1);
            sections.Add(messageTable);
            return sections;
        }
        #endregion
        //----------------------------------------------------------------------------------------------------

        #region Формирование отчетов. Отчет для таблицы контроля градуировки
        private static ReportSubSection GradControlFinalReport(List<string> notes, bool acceptCallibration1)
        {
            // Lists every note first and ends with either the acceptable or the unacceptable
            // calibration message.
            ReportSubSection result = new ReportSubSection();
            result.IsNumerableMessages = false;
            result.Id = "GradCtrl";


            if (notes.Count > 0)
            {
                foreach (var note in notes)
                {
                    result.Messages.AddCell(note, "R");
                }
            }

            // The verdict is the flag passed in, whatever notes came before it.
            if (acceptCallibration1)
            {
                result.Messages.AddCell(Resources.Gost54484CalibrationAcceptable, "R");
            }
            else
            {
                result.Messages.AddCell(Resources.Gost54484CalibrationUnacceptable, "R");
            }
            return result;
        }

        private static List<ReportSubSection> GradControlTableReport(List<Chromatogram.Model.Chromatogram> oghChroms,
                                                                List<R59PeakObject> peaksObjects)
        {
            // Builds a header listing the calibration chromatograms, then a table with one row per
            // positive standard point of each object.
            var sections = new List<ReportSubSection>();
            var message1 = new ReportSubSection
            {
                Id = "GradCtrl",
                Name = Resources.RRaldeza59GradResult,
                IsNumerableMessages = false
            };

            message1.Messages.AddCell(Resources.RRaldeza59GradChroms, "R");
            foreach (var x in oghChroms)
            {
                message1.Messages.AddCell(x.AnalyseDate.ToShortDateString() + " " + x.AnalyseDate.ToLongTimeString() + " №" +
                                        x.Number.ToString(), "R");
            }

            var messageTable = new ReportSubSection
            {
                Id = "GradCtrl",
                Name = "",
                Style = TableStyle.AnalysisResultsTable,
                GroupForColumns = new List<int> { 0, 1, 2, 3, 4, 5, 6 },
                Table = new ReportTable()
            };
            messageTable.AddKeyAndSimpleHeader("Component", Resources.CommonComponent);
            messageTable.AddKeyAndSimpleHeader("GsoCompositionHeader", Resources.Iso6974GsoCompositionHeader);
            messageTable.AddKeyAndSimpleHeader("MeasurementsAmount", Resources.RRaldeza59MeasurementsAmount);
            messageTable.AddKeyAndSimpleHeader("Kavg", Resources.Gost33012Kavg);
            messageTable.AddKeyAndSimpleHeader("RelativeDiscrepancy", Resources.Gost34723RelativeDiscrepancy);
            messageTable.AddKeyAndSimpleHeader("RangeNormative", Resources.Gost33012RangeNormative);
            messageTable.AddKeyAndSimpleHeader("InfoNotes", Resources.CommonInfoNotes);

            // The padding grows by one space per object. Equal values from different objects
            // therefore give different cell text in the grouped columns.
            string space = " ";


            // Objects without points get no rows.
            var table = peaksObjects.Where(pw2 => (pw2.PeaksWrappers2.Count > 0));
            foreach (var peaksWrapperB59 in table)
            {
                // Rows follow ascending standard value. Points with a zero, negative or NaN value
                // are skipped, since those fail the > 0 test.
                foreach (var x in peaksWrapperB59.PeaksWrappers2.OrderBy(c => c.ConcStandard.Value))
                {
                    if (x.ConcStandard.Value > 0.0)
                    {
                        var cellStyleGradControlOfRkCached = CellStyle.RRaldeza59RoundCached;
                        if (RoundMd(peaksWrapperB59.Rk, 2) > RoundMd(peaksWrapperB59.RkNorm, 2))
                            cellStyleGradControlOfRkCached = CellStyle.RRaldeza59RoundErrorCached;

                        // Overwritten on each row, so after the loop Conc holds the largest
                        // positive standard value of the object.
                        peaksWrapperB59.Conc = x.ConcStandard.Value;
                        // The value is formatted with the current culture but the delta with the
                        // invariant culture.
                        var concentration = x.ConcStandard.Value.ToString() + " ± " + x.ConcStandard.Delta.ToString(CultureInfo.InvariantCulture);

                        // The count shown is every attached point, including any skipped rows.
                        var measurementsAmount = peaksWrapperB59.PeaksWrappers2.Count.ToString() + space;
                        var kavg = Double.IsNaN(peaksWrapperB59.Kmid) ? "" : peaksWrapperB59.Kmid.ToString();
                        kavg += space;
                        var rk = NumberProcessingForReport(peaksWrapperB59.Rk);
                        rk += space;
                        var rkNorm = NumberProcessingForReport(peaksWrapperB59.RkNorm);
                        rkNorm += space;

                        messageTable.Table.Add(new Cells
                                                   {
                                                       new Cell(peaksWrapperB59.Name1, "R"),
                                                       new Cell(concentration, CellStyle.RRaldeza59RoundCached, "R"),
                                                       new Cell(measurementsAmount, CellStyle.RRaldeza59RoundCached, "R"),
                                                       new Cell(kavg, CellStyle.RRaldeza59RoundCached, "R"),
                                                       new Cell(rk, cellStyleGradControlOfRkCached, "R"),
                                                       new Cell(rkNorm + space, CellStyle.RRaldeza59RoundCached,"R"),
                                                       new Cell(string.Join(", ", peaksWrapperB59.NotesNumbers.ToArray())
                                                                    + space, CellStyle.RRaldeza59RoundCached, "R")
                                                   });
                    }
                }

                // Widens the padding before the next object's rows.
                space += " ";
            }

            sections.Add(message1);
            sections.Add(messageTable);
            return sections;
        }
        #endregion
        #endregion
    }
}
