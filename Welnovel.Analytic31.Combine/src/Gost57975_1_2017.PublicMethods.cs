/*
 * Builds the report subsection that splits the sample into boiling-temperature fractions and lists
 * each fraction's boiling temperature, molar mass, molar and mass percent and a column derived
 * from the compress factor, followed by a sum row and warning messages. It also provides static
 * helpers used by the combined calculation. One estimates detector noise over a peak's time span.
 * Others name a hydrocarbon group by carbon count, detect a zero-width peak, average the molar
 * mass of a group weighted by concentration, and find the largest relative standard deviation of a
 * group's calibrated peaks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Chromatogram.Checkup.Process;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Quantitation.Process;
using Welnovel.Reference.Helpers;
using Welnovel.ReportHelper;
using Peak = Welnovel.Chromatogram.Model.Peak;
using Welnovel.Analytic31.Combine.Properties;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public partial class Gost57975_1_2017
    {
        #region Public methods

        private static ReportSubSection ComponentFractionCompositionByTemp(CombineSettings settings, List<PeakWrapper> allPeaksFractions, 
           Gost57975CompressFactor compressFactor, bool isExistUnknownPeaks)
        {
            var section = new ReportSubSection
            {
                Id = "FrTemp",
                Name = Resources.Gost57975ComponentFractionByTemp,
                Style = TableStyle.AllBorders,
                SimpleHeaders = new List<string>
                {
                    Resources.CommonFraction,
                    Resources.CommonBoilingTemperature,
                    String.Format(Resources.Gost31369MolarMass, Resources.Gost31369MolarMassSi),
                    CombineHelper.GetConcHeader(ConcType.Molar, ConcUnit.Percent),
                    CombineHelper.GetConcHeader(ConcType.Mass, ConcUnit.Percent),
                    Resources.Gost57975MassConcentration
                },
                Table = new ReportTable(),
                Widths = new List<int>()
            };

            // One format string is used for every concentration and molar-mass cell, so all of
            // them round the same way.
            string roundFormat = CombineBase.GetRoundFormat(settings.Calculations, _calcName);

            var withoutMolarMassPeaksNames = new List<string>();

            // This holds the smallest Value2 among peaks that have one, or NaN if none do. It
            // later becomes both the starting temperature of the merged "N+" fraction and the
            // upper limit of the temperature grid.
            double lastTemperature = double.NaN;
            var withBoilingTempPeaks = allPeaksFractions.Where(p => !double.IsNaN(p.Doubles.Value2)).ToList();
            if (withBoilingTempPeaks.Count > 0)
                lastTemperature = withBoilingTempPeaks.Min(p => p.Doubles.Value2);

            var allFractionParameters = new List<Gost57975FractionParameters>();
            foreach (PeakWrapper sumPeak in allPeaksFractions)
            {
                // If Strings.Value0 is set, the row name is the fraction resource followed by that
                // value; otherwise the peak's own name is used. A null result becomes "" so the
                // duplicate check below compares strings.
                string fractionName = string.IsNullOrEmpty(sumPeak.Strings.Value0) ? sumPeak.Name : $"{Resources.CommonFraction} {sumPeak.Strings.Value0}";
                if (string.IsNullOrEmpty(fractionName))
                    fractionName = "";

                // Only the first sum peak with a given name makes a fraction; later peaks with the
                // same name are skipped.
                if (allFractionParameters.Any(p => p.Name == fractionName)) continue;

                List<PeakWrapper> allFractionPeaks = new List<PeakWrapper>();
                double beginFractionTime = sumPeak.Doubles.Value2; //Температура начала кипения в формуле
                // A peak with NaN Value2 is a fraction on its own. Otherwise the fraction takes
                // the first peak of each distinct name from all non-Sum peaks in the input list.
                if (double.IsNaN(beginFractionTime))
                    allFractionPeaks.Add(sumPeak);
                else
                {
                    var allPeaks = allPeaksFractions.Where(p => p.Type != PeakType.Sum); // исключаем суммарный пик
                    
                    foreach (var groupPeaks in allPeaks.GroupBy(p => p.Name))
                    {
                        var firstPeak = allPeaks.FirstOrDefault(p => p.Name == groupPeaks.Key);
                        if (firstPeak != null)
                            allFractionPeaks.Add(firstPeak);
                    }
                }
                if (allFractionPeaks.Any())
                {
                    var parameters = new Gost57975FractionParameters(allFractionPeaks, fractionName, Id, true, beginFractionTime);
                    allFractionParameters.Add(parameters);

                    if (parameters.WithoutMolarMassPeaks.Any()) 
                        withoutMolarMassPeaksNames.AddRange(parameters.WithoutMolarMassPeaks);
                }
            }

            // When any fraction lacks molar-mass data, or missing compress-factor data is not
            // ignored and some peaks lack it, the last column and its total show "-" instead of a
            // number.
            bool isAlternativeCalcSumFactor = withoutMolarMassPeaksNames.Any() || (!compressFactor.IsIgnoreMissingData && compressFactor.WithoutSumFactorPeaks.Any());

            var unknownFractions = allFractionParameters.Where(p => !double.IsNaN(p.DefaultMolarMass)).ToList();
            // Fractions with a default molar mass are merged only when there are at least two. The
            // merged fraction takes lastTemperature as its start, so 98.6 gives the name "Fraction
            // 99+" (F0 rounding).
            if (unknownFractions.Count() > 1)
            {
                var summaryParameters = Gost57975FractionParameters.AdditionFractions(unknownFractions);
                summaryParameters.TemperatureBeginFraction = lastTemperature;
                summaryParameters.Name = string.Format("{0} {1:F0}+", Resources.CommonFraction, lastTemperature);
                foreach (var item in unknownFractions)
                    allFractionParameters.Remove(item);
                allFractionParameters.Add(summaryParameters);
            }

            double sumConcMass = 0;
            double sumConcVol = 0;
            double sumConcMolVol = 0;
            
            var withoutBoilingTempPeaksNames = new List<string>();
            var withoutBoilingTempFractions = new List<string>();
            double temperatureBegin = CombineBase.GetValue(settings.Calculations, _calcName, FirstFractionBegin, 45.0);
            double temperatureEnd = CombineBase.GetValue(settings.Calculations, _calcName, FirstFractionEnd, 60.0);
            double step = CombineBase.GetValue(settings.Calculations, _calcName, TemperatureStep, 10.0);
            // This builds the grid of fraction start temperatures. With the defaults 45, 60 and
            // 10, and no boiling temperatures, it gives 45, 60, 70, … 180, because the limit falls
            // back to 190.
            double endTemperature = double.IsNaN(lastTemperature) ? 190 : lastTemperature;
            var fractionTemps = new List<double> { temperatureBegin };
            for (double t = temperatureEnd; t < endTemperature; t += step)
                fractionTemps.Add(t);

            foreach (Gost57975FractionParameters fraction in allFractionParameters)
            {
                if (!double.IsNaN(fraction.TemperatureBeginFraction))
                {
                    // Every grid temperature below this fraction's start becomes a zero row and is
                    // removed, so it is not emitted again before a later fraction. For a start of
                    // 80, rows for 45, 60 and 70 appear; the 45 row is labelled "45-55" with
                    // midpoint 50.
                    foreach (double temp in fractionTemps.Where(t => t < fraction.TemperatureBeginFraction).ToList())
                    {
                        fractionTemps.Remove(temp);
                        string fractionName = string.Format("{0} {1:F0}-{2:F0}", Resources.CommonFraction, temp, temp + step);

                        Cells emptyRow = new Cells();
                        emptyRow.AddCell(fractionName, CellAlign.Right);
                        emptyRow.AddCell(temp + (step / 2), "F2");
                        emptyRow.AddCell(0.0, roundFormat);
                        emptyRow.AddCell(0.0, roundFormat);
                        emptyRow.AddCell(0.0, roundFormat);
                        emptyRow.AddCell(0.0, roundFormat);
                        section.Table.Add(emptyRow);
                    }

                    // This removes only a grid entry exactly equal to the start temperature; other
                    // values stay.
                    fractionTemps.Remove(fraction.TemperatureBeginFraction);
                }

                // A fraction with either default value set shows both of its defaults instead of
                // values derived from concentrations.
                bool defaultValue = !double.IsNaN(fraction.DefaultBoilingTemperature) || !double.IsNaN(fraction.DefaultMolarMass);
                sumConcVol += fraction.SumConcMolar;
                sumConcMass += fraction.SumConcMass;
                // Each fraction's SumConcMolarMass is divided by 100 times the compress factor
                // times Vm. The totals add these per-fraction values.
                var molarVol = fraction.SumConcMolarMass / (100.0 * compressFactor.CompressFactor * Vm);
                sumConcMolVol += molarVol;

                double bc = double.NaN;
                var byCalibration = fraction.WithoutBoilingTempPeaks.Any();
                if (byCalibration)
                {
                    withoutBoilingTempPeaksNames.AddRange(fraction.WithoutBoilingTempPeaks);
                    withoutBoilingTempFractions.Add(fraction.Name);
                }
                else
                    bc = defaultValue ? fraction.DefaultBoilingTemperature : fraction.SumConcTemp / fraction.SumConcMolar;

                double mm = double.NaN;
                var byCalibrationMm = fraction.WithoutMolarMassPeaks.Any();
                if (!byCalibrationMm)
                    mm = defaultValue ? fraction.DefaultMolarMass : (fraction.SumConcMolarMass / fraction.SumConcMolar);

                var cells = new Cells();
                cells.AddCell(fraction.Name, CellAlign.Right);
                cells.AddCell(byCalibration ? new Cell("-", CellAlign.Right) : new Cell(bc, "F2"));
                cells.AddCell(byCalibrationMm ? new Cell("-", CellAlign.Right) : new Cell(mm, roundFormat));
                cells.AddCell(fraction.SumConcMolar, roundFormat);
                // A NaN mass concentration shows as "-"; a NaN in the total does the same in the
                // sum row.
                cells.AddCell(fraction.SumConcMass.IsNaN() ? new Cell("-", CellAlign.Right) : new Cell(fraction.SumConcMass, roundFormat));
                cells.AddCell(isAlternativeCalcSumFactor ? new Cell("-", CellAlign.Right) : new Cell(molarVol, roundFormat));

                section.Table.Add(cells);
            }

            // The sum row leaves the boiling-temperature and molar-mass cells blank because those
            // columns are not summed.
            section.Table.Add(new Cells(new Cell(Resources.CommonSum, CellAlign.Right) { Style = CellStyle.Italic },
                new Cell("", CellAlign.Right), new Cell("", CellAlign.Right),
                new Cell(sumConcVol, CellStyle.Italic, roundFormat),
                sumConcMass.IsNaN() ? new Cell("-", CellAlign.Right)  : new Cell(sumConcMass, CellStyle.Italic, roundFormat), 
                isAlternativeCalcSumFactor ? new Cell("-", CellAlign.Right) : new Cell(sumConcMolVol, CellStyle.Italic, roundFormat)));
            
            // When unknown peaks exist, only that message is added and the reference-data messages
            // below are skipped.
            if (isExistUnknownPeaks)
            {
                section.Messages.AddCell(Resources.Gost57975ExistUnknownPeaks, CellAlign.Right);
                return section;
            }
            // This lists the peaks that have no sum factor when missing data is ignored and no
            // fraction lacks molar mass.
            if (compressFactor.IsIgnoreMissingData && !withoutMolarMassPeaksNames.Any())
                section.Messages.AddCellStringWithList(Resources.Gost57975AlternativeCalcSumFactor, compressFactor.WithoutSumFactorPeaks);
            if (isAlternativeCalcSumFactor)
            {
                // The message names peaks without a sum factor first, then peaks without a molar
                // mass.
                var allWithoutPeaks = new List<string>();
                allWithoutPeaks.AddRange(compressFactor.WithoutSumFactorPeaks);
                allWithoutPeaks.AddRange(withoutMolarMassPeaksNames);
                section.Messages.AddCellStringWithList(Resources.Gost57975MissingReferenceData, allWithoutPeaks);
            }

            return section;
        }

        public static double GetDetectorNoise(CombineData data, PeakWrapper peak, Chromatogram.Model.Chromatogram noiseChrom)
        {
            // There is no interval to measure without the peak's begin and end points, so the
            // method returns NaN.
            if (peak == null || peak.Points == null) return double.NaN;

            var wrapper = new ChromatogramWrapper(noiseChrom);
            // Noise is searched only between the peak's begin and end times;
            // FindIntervalWithMinNoise is set on the noise settings.
            var set = new NoiseSettings(new Extras(), noiseChrom)
            {
                BeginNoiseInterval = peak.Points.Begin.Time,
                EndNoiseInterval = peak.Points.End.Time,
                FindIntervalWithMinNoise = true
            };

            // The noise run comes before the channel lookups. The value read at the end is taken
            // from the noise chromatogram's channel after this run.
            NoiseCalculation.Run(wrapper, set, () => { });
            Chromatogram.Model.Chromatogram peakChrom = data.Package.AllChromatograms.FirstOrDefault(c => c.Id == peak.ChromId);
            if (peakChrom == null)
                return double.NaN;

            // The channel is matched by the peak's Detector name, and that name is then looked up
            // in the noise chromatogram. Any failed lookup returns NaN.
            Channel peakChannel = peakChrom.Channels.FirstOrDefault(c => c.Name == peak.Detector);
            if (peakChannel == null)
                return double.NaN;

            Channel channel = noiseChrom.Channels.FirstOrDefault(c => c.Name == peakChannel.Name);
            if (channel == null)
                return double.NaN;

            // The channel's NoiseVoltage is multiplied by 1000 before it is returned.
            return channel.Samples.Calculation.NoiseVoltage * 1000;
        }

        public static string GetGroupSynonym(PeakWrapper peak)
        {
            // Non-hydrocarbons and peaks with no formula get an empty string.
            if (peak.ChemFormula == null || !peak.ChemFormula.IsHydrocarbon)
                return "";
            // The carbon atom count alone picks the name: 6 through 10 map to fixed strings, and
            // any other count returns "".
            int mass = peak.ChemFormula.AtomCount("C");
            switch (mass)
            {
                case 6:
                    return "гексан";
                case 7:
                    return "гептан";
                case 8:
                    return "октан";
                case 9:
                    return "нонан";
                case 10:
                    return "декан";
                default:
                    return "";
            }
        }

        public static bool IsOnce(Peak peak)
        {
            // A peak counts as single-point when its begin and end times both equal its top time
            // by IsEqual; a null Points gives false.
            return peak.Points != null &&
                   peak.Points.Begin.Time.IsEqual(peak.Points.Top.Time) &&
                   peak.Points.End.Time.IsEqual(peak.Points.Top.Time);
        }
        
        public static double GetMolarMassGroup(string group, List<PeakWrapper> allIndividualPeaks, bool isByGroup = true)
        {
            // Peaks are matched on Group by default, or on Name when isByGroup is false. No match
            // returns NaN.
            var allPeaks = allIndividualPeaks.Where(p => (isByGroup ? p.Group : p.Name) == group);
            if (allPeaks.Count() < 1) return double.NaN;
            var allPeaksDiffMm = allPeaks.GroupBy(p => p.MolarMass(Id));
            // If every matched peak has the same MolarMass(Id), that value is returned directly.
            if (allPeaksDiffMm.Count() == 1)
                return allPeaksDiffMm.FirstOrDefault()?.Key ?? double.NaN;
            else
            {
                double resNumerator = 0, resDenominator = 0;
                // Otherwise the result is a mean weighted by ConcMolar2, using only the first peak
                // of each name. For example, masses 86 and 100 with concentrations 1 and 3 give
                // (86 + 300) / 4 = 96.5. A zero total concentration gives NaN.
                foreach (var grpDiffMmPeaksName in allPeaks.GroupBy(p => p.Name))
                {
                    var peak = allPeaks.FirstOrDefault(p => p.Name == grpDiffMmPeaksName.Key); //выбирается только первый
                    if (peak != null)
                    {
                        var molarMass = peak.MolarMass(Id);
                        resNumerator += peak.ConcMolar2.Value * molarMass;
                        resDenominator += peak.ConcMolar2.Value;
                    }
                }
                if (!resDenominator.IsZero())
                    return resNumerator / resDenominator;
            }
            return double.NaN;
        }

        public static double GetDivStandard(PeakWrapper peak, List<PeakWrapper> allIndividualPeaks, List<PeakWrapper> allCalibratedPeaks)
        {
            List<double> allDeltas = new List<double>();
            bool isArlreadyExist = false;
            // Individual peaks are chosen by group: those whose Group equals this peak's name, or
            // those with an empty Group when this peak has no name. Each distinct name is taken
            // once.
            foreach (var individualName in allIndividualPeaks.Where(p =>
                string.IsNullOrEmpty(peak.Name) ? string.IsNullOrEmpty(p.Group) : p.Group == peak.Name).Select(p => p.Name).Distinct())
            {
                // Only calibrated peaks with a positive standard concentration count.
                var findPeaks = allCalibratedPeaks.Where(p => p.Name == individualName && p.ConcStandard != null && p.ConcStandard.Value > 0);
                if (findPeaks.Any())
                {
                    // A second name with such peaks makes the result NaN, so a value comes only
                    // from a group backed by exactly one calibrated name.
                    if (isArlreadyExist)    //Если пиков с ненулевой массовой концентрацией больше одного 
                        return double.NaN;
                    foreach (var findPeak in findPeaks)
                    {
                        // The ratio is Delta over Value. For example, 0.2 / 4 = 0.05.
                        double deltaDiv = findPeak.ConcStandard.Delta / findPeak.ConcStandard.Value; 
                        allDeltas.Add(deltaDiv);
                    }
                    isArlreadyExist = true;
                }
            }

            // With no ratios the result is NaN; otherwise it is the largest ratio among that
            // name's peaks.
            if (!allDeltas.Any()) return double.NaN;

            return allDeltas.Max();
        }
        #endregion
    }
}
