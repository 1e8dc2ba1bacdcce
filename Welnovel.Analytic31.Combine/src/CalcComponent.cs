/*
 * Runs the per-component checks and calculations of a chromatographic calibration and analysis.
 * Each instance pairs the analysed peaks of one component (PeakExs) with calibration points
 * matched across calibration chromatograms (CalPoints), and fills normative check objects and
 * result values from them. CheckCalibrationMethod reads CalPoints and sets IsAbsoluteCalibration
 * and LastMethodStandard, which CheckPeakCalibration then uses. CheckCalculationRelativeKoef
 * scales the normative that CheckPeakCalibration leaves in GradCheck. CalcAverage sets CalcedConc,
 * which the reference-sample check, CheckConc and CalcMassPart read. GTables, looked up once from
 * the reference component, supplies table bounds and uncertainty functions; when it is null, most
 * normatives become NaN.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Reference;
using Welnovel.ReportHelper;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// Holds one component's state across calibration and analysis. The check objects are created
    /// in the constructor and later filled in place, so they are never null after construction.
    /// </summary>
    public class CalcComponent
    {
        #region Поля и Свойства

        /// <summary>
        /// Analysed peaks of this component. Several averages here divide by its length, so an
        /// empty array turns them into 0/0, which is NaN.
        /// </summary>
        public PeakEx[] PeakExs { get; private set; }
        /// <summary>
        /// Calibration function that CheckDetectLimit passes to every peak unless
        /// UseOwnLinearFunction is set. SetHeightCalibrationFunctionFromFirst copies it from the
        /// first peak.
        /// </summary>
        internal CalibrationFunction HeightCalibrationFunction { get; set; }
        internal bool UseOwnLinearFunction { get; set; }
        internal Component Reference { get; private set; }
        /// <summary>
        /// Table set looked up from Reference in the constructor. When it is null, the readers here
        /// produce NaN normatives, and CheckCalPoints returns without checking.
        /// </summary>
        internal GostTables GTables { get; private set; }
        public CalcedRoundedNormativeCompareCheck DetectLimitCheck { get; private set; }
        public CalcedNormativeCompareCheck SignalNoiseCheck { get; private set; }
        public ResolutionWithNextNormativeCheck ResolutionCheckNext { get; private set; }
        public double MinGsoConc { get; private set; }
        public double MaxGsoConc { get; private set; }

        /// <summary>
        /// Calibration peaks matched to the first analysed peak across the calibration
        /// chromatograms, with rejected chromatograms and unmatched peaks removed. The first entry
        /// serves as the reference sample wherever its concentration and Delta are read.
        /// </summary>
        public List<PeakTuple> CalPoints { get; private set; }
        /// <summary>
        /// One gradation coefficient per CalPoints entry, at the same index. NaN marks a point
        /// whose response or standard concentration was near zero, or whose standard slope was
        /// unavailable.
        /// </summary>
        internal double[] KoefsByCalPoints { get; private set; }

        /// <summary>
        /// Relative coefficient per analysed peak, at the same index as PeakExs. It stays NaN where
        /// no standard peak was found in the peak's channel.
        /// </summary>
        internal double[] RelKoefsByCalculation { get; private set; }

        public bool GsoPredefConcCheck { get; internal set; }
        public NormativeCompareCheck GsoPredefUncertCheck { get; private set; }
        /// <summary>
        /// Set by CheckPeakCalibration when CalPoints has fewer than 3 entries for absolute
        /// calibration or fewer than 5 for internal-standard calibration. Nothing here clears it.
        /// </summary>
        internal bool TooLittleCalPoints { get; private set; }
        /// <summary>
        /// Истина, если метод калибровки одного из компонентов неправильный
        /// </summary>
        internal bool CalibrationMethodsDiffer { get; private set; }
        /// <summary>
        /// Chooses between absolute coefficients and coefficients relative to the standard
        /// component in CheckPeakCalibration. When it is false, CalcAbsUncertByApplicationA also
        /// adds the standard's own instability term.
        /// </summary>
        public bool IsAbsoluteCalibration { get; private set; }

        /// <summary>
        /// имя компонента, которое отображается в протоколе и отчетах
        /// </summary>
        public string Name { get; private set; }

        public GradNormativeCheck GradCheck { get; private set; }
        public RelKoefNormativeCheck RelativeKoefCheck { get; private set; }
        public CalcedNormativeCompareCheck SeveralAnalyzeCheck { get; private set; }


        internal bool IsCalibrated { get; set; }
        /// <summary>
        /// Mean of CalcedNormConc over PeakExs, set by CalcAverage. It is NaN until then.
        /// </summary>
        public double CalcedConc { get; internal set; }
        public double CalcedAbsUncert { get; private set; }
        public double CalcedOtnUncert { get; private set; }
        /// <summary>
        /// True when the absolute uncertainty came from the measurement table rather than from the
        /// Application A budget. CheckConc reuses CalcedAbsUncert directly in that case.
        /// </summary>
        public bool UncertByTable { get; private set; }

        /// <summary>
        /// Set from outside. CalcMassPart divides it by the full mass, and a null on either side
        /// leaves MassPart null.
        /// </summary>
        internal double? Mass { get; set; }
        public double? MassPart { get; private set; }
        public double? MassAbsUncert { get; private set; }

        /// <summary>
        /// Deviations of CalcedConc from the reference concentration of CalPoints[0]. The relative
        /// one is signed and in percent: (reference − calculated) / reference × 100.
        /// </summary>
        public double GsoDevAbs { get; private set; }
        public double GsoDevOtn { get; private set; }
        public bool GsoCorrIsCorrect { get; private set; }
        /// <summary>
        /// Working-range bounds set by CheckGsoCorrForAverageAndSetWorkDiap. The lower bound is
        /// clamped at 0 and the upper at 100; both are NaN when no band bounds were assigned.
        /// </summary>
        public double MinConcBound { get; private set; }
        public double MaxConcBound { get; private set; }
        public KoefNormativeCheck ConcCheck { get; private set; }

        /// <summary>
        /// Name taken from the first peak when it is guided, otherwise the display name. IsStandard
        /// matches internal-standard names against it, and CheckGsoCorrForOne compares it with a
        /// fixed component name.
        /// </summary>
        public string OriginalName { get; private set; }

        /// <summary>
        /// Name of the internal standard shared by the calibration points, as collected by
        /// CheckCalibrationMethod. Null or empty goes with absolute calibration; otherwise it is
        /// the key used to find the standard's peak and its matrix entry.
        /// </summary>
        internal string LastMethodStandard { get; private set; }

        public bool IsStandardItself
        {
            // The getter returns the flag set by CheckCalibrationMethod without changing it.
            get { return _isStandardItself; }
        }

        public const double K = 2;
        /// <summary>
        /// Calibration type of the first calibration point that reported one. It stays null when
        /// every point reported none.
        /// </summary>
        private CalibrationType? _lastMethod;
        /// <summary>
        /// Set to true by CheckCalibrationMethod when the component turns out to be the standard of
        /// its own chromatograms. Nothing here sets it back to false.
        /// </summary>
        private bool _isStandardItself = false;
        /// <summary>
        /// Set when a table lookup returned NaN, meaning the concentration lies outside the table
        /// range. CheckPeakCalibration, CheckSeveralAnalyze and CheckConc reset it first, so it
        /// reflects the last of them that ran.
        /// </summary>
        internal bool BeyondTableConcBound { get; private set; }



        #endregion

        /// <summary>
        /// Rounding rule to six decimal digits, shared by all instances.
        /// </summary>
        internal static RoundRule LineFactorRoundRule = new RoundRule { RoundType = RoundType.DecimalDigits, RoundLen = 6, Name = "" };

        #region Конструкторы

        /// <summary>
        /// Only stores inputs and sets defaults. Results start as NaN and checks as fresh objects.
        /// The flags make an untouched component read as absolute calibration, table uncertainty
        /// and a correct reference-sample check.
        /// </summary>
        public CalcComponent(string name, PeakEx[] peakExs, Component reference)
        {
            Name = name;
            PeakExs = peakExs;
            // Sized to the analysed peaks and filled with NaN, so peaks without a standard peak
            // remain recognisable after CheckCalculationRelativeKoef.
            RelKoefsByCalculation = new double[peakExs.Length];
            for (int i = 0; i < RelKoefsByCalculation.Length; ++i)
            {
                RelKoefsByCalculation[i] = double.NaN;
            }
            Reference = reference;
            GTables = GostConstants.GetItemByReference(Reference);
            DetectLimitCheck = new CalcedRoundedNormativeCompareCheck();
            SignalNoiseCheck = new CalcedNormativeCompareCheck();
            ResolutionCheckNext = new ResolutionWithNextNormativeCheck();
            GsoPredefConcCheck = true;
            GsoPredefUncertCheck = new NormativeCompareCheck();
            GradCheck = new GradNormativeCheck();
            RelativeKoefCheck = new RelKoefNormativeCheck();
            SeveralAnalyzeCheck = new CalcedNormativeCompareCheck();
            IsAbsoluteCalibration = true;
            CalcedConc = double.NaN;
            CalcedAbsUncert = double.NaN;
            CalcedOtnUncert = double.NaN;
            UncertByTable = true;
            GsoDevAbs = double.NaN;
            GsoDevOtn = double.NaN;
            GsoCorrIsCorrect = true;
            MinConcBound = double.NaN;
            MaxConcBound = double.NaN;
            ConcCheck = new KoefNormativeCheck();
            MassPart = double.NaN;
            MassAbsUncert = double.NaN;
        }

        #endregion

        #region Методы

        #region Проверки на точность и пр

        /// <summary>
        /// Потом при расчетах каждого компонента нужно будет заходить в метод CheckDetectLimit()
        /// </summary>
        public void CheckDetectLimit(Gost54484Settings settings)
        {
            // Each peak computes its own detection limit from its sample volume and calibration
            // function, and the check uses their mean. For example, limits 0.002 and 0.004 give
            // 0.003.
            double detectLimitSum = 0;
            foreach (PeakEx peakEx in PeakExs)
            {
                // UseOwnLinearFunction selects each peak's own linear function. Otherwise all
                // peaks share HeightCalibrationFunction, which has to be set before this runs.
                CalibrationFunction calFunc = UseOwnLinearFunction ? peakEx.OwnLinearFunction : HeightCalibrationFunction;
                peakEx.CalcDetectLimit(peakEx.Chromatogram.Sample.Volume.Value, calFunc);
                detectLimitSum += peakEx.DetectLimit;
            }
            double calcedValue = detectLimitSum / PeakExs.Length;
            // The normative is a third of the measurement table's lower bound, or NaN without
            // tables. With NaN, only the calculated values are recorded and IsNormal is left as it
            // was.
            double normativeHigh = GetDetectLimit();
            DetectLimitCheck.CalcedValue = calcedValue;
            DetectLimitCheck.RoundedCalcedValue = settings.RoundRules.DetectLimitRule.Round(calcedValue);
            DetectLimitCheck.NormativHighValue = normativeHigh;
            if (!double.IsNaN(normativeHigh))
            {
                DetectLimitCheck.RoundedNormativHighValue = settings.RoundRules.DetectLimitRule.Round(normativeHigh);
                // The comparison goes through the detect-limit rounding rule rather than comparing
                // raw doubles.
                DetectLimitCheck.IsNormal = RoundComparer.LessOrEqual(settings.RoundRules.DetectLimitRule,
                                                              calcedValue, normativeHigh);
            }
        }

        private double GetDetectLimit()
        {
            // For example, a table lower bound of 0.006 gives a normative detection limit of
            // 0.002.
            return GTables == null ? double.NaN : GTables.TableMeasure.LowBound / 3;
        }

        /// <summary>
        /// Сравнение Signal-Noise для компонента
        /// </summary>
        public void CheckSignalNoise(Gost54484Settings settings)
        {
            // snMax accumulates the sum of per-peak signal-to-noise ratios, and the check uses
            // their mean.
            double snMax = 0;
            foreach (var peakEx in PeakExs)
            {
                peakEx.CalcSignalToNoise();
                snMax += peakEx.SignalToNoise;
            }
            double snMaxAverage = snMax/PeakExs.Length;

            // Fixed threshold: under the signal-noise rounding rule, the mean ratio must be at
            // least 10. For example, ratios 8 and 14 average 11 and pass.
            double w = 10;
            bool isNormal = double.IsNaN(w) || (RoundComparer.MoreOrEqual(settings.RoundRules.SignalNoiseRule, snMaxAverage, w));
            SignalNoiseCheck.CalcedValue = snMaxAverage;
            SignalNoiseCheck.RoundedCalcedValue = settings.RoundRules.SignalNoiseRule.Round(snMaxAverage);
            SignalNoiseCheck.NormativHighValue = w;
            SignalNoiseCheck.IsNormal = isNormal;
        }

        #endregion


        #region Заполнение КГ (калибровочных точек)

        /// <summary>
        /// Collects the chromatograms of peaks for which the blank-chromatogram noise search
        /// returned false. An empty list means every peak succeeded.
        /// </summary>
        public void FindNoiseOnBlankChromatogram(Chromatogram.Model.Chromatogram blankChromatogram, out List<Chromatogram.Model.Chromatogram> chroms)
        {
            chroms = new List<Chromatogram.Model.Chromatogram>();
            foreach(var peakEx in PeakExs)
            {
                if(!peakEx.FindNoiseOnBlankChromatogram(blankChromatogram))
                {
                    chroms.Add(peakEx.Chromatogram);
                }
            }
        }

        /// <summary>
        /// заполняет CalPoints
        /// </summary>
        /// <param name="calibrationChromatograms">Набор КГ для заполнения CalPoints</param>
        /// <param name="id">Идентификатор, имя или номер стандарта</param>
        public bool FillCalPoints(List<Chromatogram.Model.Chromatogram> calibrationChromatograms, string id)
        {
            // The calibration chromatograms are packed into one package so ParallelPeaks can match
            // a peak across all of them.
            ChromatogramPackage calPackage = new ChromatogramPackage();
            foreach (var chrom in calibrationChromatograms)
            {
                calPackage.AddChromatogram(chrom);
            }
            var peakEx = PeakExs[0];
            // Matching depends on PeakExs[0] alone, using its peak and its channel. An empty
            // PeakExs throws here.
            CalPoints = PeakTuple.ParallelPeaks(peakEx.Peak, peakEx.Channel, calPackage, ChromatogramPurpose.Calibration).ToList();
            // Rejected chromatograms and points with no matched peak are dropped before
            // KoefsByCalPoints is sized, which keeps the two collections index-aligned.
            CalPoints.RemoveAll(cal => cal.Chromatogram.IsReject);
            CalPoints.RemoveAll(cal => cal.Peak == null);
            KoefsByCalPoints = new double[CalPoints.Count];
            for (int i = 0; i < KoefsByCalPoints.Length; ++i)
            {
                KoefsByCalPoints[i] = double.NaN;
            }

            //идем по парам
            for (int i = 0; i < CalPoints.Count - 1; ++i)
            {
                Peak peak1 = CalPoints[i].Peak;
                Peak peak2 = CalPoints[i + 1].Peak;
                // Adjacent pairs are compared, so true means every step between neighbours differs
                // by at most 1e-9 in both value and Delta. For example, 5.0/0.1 followed by
                // 5.0/0.2 returns false at the Delta test. CalPoints stays filled even when false
                // is returned.
                if (Math.Abs(peak1.Concentration.Value - peak2.Concentration.Value) > 1.0e-9)
                {
                    return false;
                }
                if (Math.Abs(peak1.Concentration.Delta - peak2.Concentration.Delta) > 1.0e-9)
                {
                    return false;
                }
            }
            // With zero or one point the loop does not run, and the result is true.
            return true;
        }


        #endregion

        #region Гсо

        public void CheckCalPoints()
        {
            // Without tables nothing is checked, and MinGsoConc and MaxGsoConc keep their previous
            // values (0 on a fresh instance).
            if (GTables == null)
            {
                return;
            }
            GTable gsoTable = GTables.TableStandart;
            MinGsoConc = gsoTable.LowBound;
            MaxGsoConc = gsoTable.HighBound;
            if (CalPoints.Count > 0) //h не будет выхода за границы массива
            {
                Peak peakStandart = CalPoints[0].Peak;
                double standartConc = peakStandart.Concentration.Value;
                // The reference concentration of the first calibration point must lie inside the
                // standard table's inclusive bounds. Only then is its Delta compared with the
                // table uncertainty at that concentration. Outside the bounds, GsoPredefConcCheck
                // becomes false and the uncertainty check is left as it was.
                if (standartConc >= gsoTable.LowBound && standartConc <= gsoTable.HighBound)
                {
                    GsoPredefConcCheck = true;
                    double uncert = peakStandart.Concentration.Delta;
                    double uncertHigh = gsoTable.GetFunc(standartConc); //получили по табл. нормативную неопределенность
                    // NaN from the table function leaves GsoPredefUncertCheck unchanged.
                    if (!double.IsNaN(uncertHigh))
                    {
                        GsoPredefUncertCheck.NormativHighValue = uncertHigh;
                        bool isUncertNormal = RoundComparer.LessOrEqualUncertsOnlySecond(uncert, uncertHigh);
                        GsoPredefUncertCheck.IsNormal = isUncertNormal;
                    }
                }
                else
                {
                    GsoPredefConcCheck = false;
                }
            }
        }

        #endregion


        /// <summary>
        /// Decides whether all calibration points agree on calibration type and internal standard.
        /// It records the common standard in LastMethodStandard and sets IsAbsoluteCalibration. It
        /// stops at the first disagreement and returns false; it needs CalPoints filled by
        /// FillCalPoints.
        /// </summary>
        internal bool CheckCalibrationMethod()
        {
            // State from an earlier call is cleared so each call starts over; _isStandardItself is
            // not cleared.
            CalibrationMethodsDiffer = false;
            _lastMethod = null;
            LastMethodStandard = null;
            //1 - дифференцируем по методу калибровки
            if (CalPoints.Count > 0)
            {
                for (int i = 0; i < CalPoints.Count; ++i)
                {
                    string methodStandard;
                    CalibrationType? calibration = ModelOperationsHelper.GetCalibrationMethod(CalPoints[i], out methodStandard);
                    // A point with no calibration type contributes only its standard name, which
                    // must agree with the name seen so far.
                    if (calibration == null)
                    {
                        bool isAlright = FlushStandart(methodStandard);
                        if (!isAlright)
                        {
                            break;
                        }
                    }
                    else if (_lastMethod == null)
                    {
                        // The first typed point fixes the expected type. An internal-standard type
                        // also registers that point's standard name.
                        _lastMethod = calibration;
                        if (_lastMethod == CalibrationType.InternalStandard)
                        {
                            bool isAlright = FlushStandart(methodStandard);
                            if (!isAlright)
                            {
                                break;
                            }
                        }
                    }
                    else if (_lastMethod != calibration)
                    {
                        // A later point with another type, such as external after internal, marks
                        // the methods as different.
                        CalibrationMethodsDiffer = true;
                        break;
                    }
                    else if (_lastMethod == CalibrationType.InternalStandard && LastMethodStandard != methodStandard)
                    {
                        // Under internal standard, differing names count as a mismatch unless both
                        // are null or empty. Null versus empty is accepted; null versus a real
                        // name is not.
                        if (!string.IsNullOrEmpty(LastMethodStandard) || !string.IsNullOrEmpty(methodStandard))
                        {
                            CalibrationMethodsDiffer = true;
                            break;
                        }
                    }
                }
            }
            if (CalibrationMethodsDiffer)
            {
                return !CalibrationMethodsDiffer;
            }
            // When no standard name was collected under internal or no type, the component may be
            // its own standard. IsStandard inspects every calibration chromatogram for that.
            if (_lastMethod == CalibrationType.InternalStandard || (_lastMethod == null))
            {
                if (string.IsNullOrEmpty(LastMethodStandard))
                {
                    if (IsStandard())
                        _isStandardItself = true;
                }

            }
            // Absolute calibration holds for external standard, and otherwise exactly when no
            // standard name was recorded.
            if (_lastMethod == CalibrationType.ExternalStandard)
            {
                IsAbsoluteCalibration = true;
            }
            else if (_lastMethod == CalibrationType.InternalStandard)
            {
                IsAbsoluteCalibration = string.IsNullOrEmpty(LastMethodStandard);
            }
            else
            {
                //если же все были NULL
                IsAbsoluteCalibration = string.IsNullOrEmpty(LastMethodStandard);
            }
            return !CalibrationMethodsDiffer;
        }

        /// <summary>
        /// Merges one point's standard name into LastMethodStandard. An empty name after a
        /// non-empty one, or two different non-empty names, sets CalibrationMethodsDiffer and
        /// returns false. The first non-empty name is stored, and an empty name while none is
        /// stored changes nothing.
        /// </summary>
        private bool FlushStandart(string methodStandard)
        {
            if (string.IsNullOrEmpty(methodStandard))
            {
                if (!string.IsNullOrEmpty(LastMethodStandard))
                {
                    CalibrationMethodsDiffer = true;
                    return false;
                }
            }
            else if (string.IsNullOrEmpty(LastMethodStandard))
            {
                LastMethodStandard = methodStandard;
            }
            else if (LastMethodStandard != methodStandard)
            {
                CalibrationMethodsDiffer = true;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Проверка, является ли компонент стандартом
        /// </summary>
        private bool IsStandard()
        {
            // Every calibration chromatogram must pass. Within one, the standard names of its
            // peaks are grouped by value.
            foreach (PeakTuple calPoint in CalPoints)
            {
                var names = ModelOperationsHelper.GetFullPeakStandards(calPoint.Chromatogram).ToList();
                var grouppedByMethodStandard = names.GroupBy(x => x);
                int rendCount = 0;
                int itselfCount = 0;
                foreach (var grouppedName in grouppedByMethodStandard)
                {
                    // This test runs before a group is handled, so a fourth distinct group makes
                    // the result false.
                    if (rendCount >= 3)
                    {
                        return false;
                    }

                    // A group consisting of a single empty name is skipped. Any other group must
                    // equal OriginalName or be null to count toward itselfCount; any other name
                    // ends the test with false.
                    if ((grouppedName.Key != "") || (grouppedName.Count() != 1))
                    {
                        if (NameComparer.NullableEquals(grouppedName.Key, OriginalName, false))
                        {
                            itselfCount += grouppedName.Count();
                        }
                        else
                        {
                            if (grouppedName.Key == null)
                            {
                                itselfCount += grouppedName.Count();
                            }
                            else
                            {
                                return false;
                            }
                        }
                    }
                    rendCount++;
                }
                // All standard names but one must point to the component itself. For example,
                // names OriginalName, OriginalName and "" give itselfCount 2, which equals 3 − 1,
                // so the chromatogram passes.
                if (itselfCount != names.Count - 1)
                {
                    return false;
                }
            }
            return true;
        }

        #region Прочие методы


        /// <summary>
        /// Computes one gradation coefficient per calibration point, their mean and their
        /// percentage spread. It compares the spread with a normative derived from table and
        /// reference uncertainties, and compares the mean with the slope held by the first peak's
        /// calibration function. On request it also sets control-card action limits. It returns
        /// false only for an empty PeakExs or a negative radicand.
        /// </summary>
        public bool CheckPeakCalibration(bool toSaveForControlCards, ComponentMatrix componentMatrix, RoundRules roundRules)
        {
            BeyondTableConcBound = false;
            // Inconsistent calibration methods leave GradCheck as it was and return true.
            if (CalibrationMethodsDiffer)
            {
                return true;
            }
            if (!PeakExs.Any())
            {
                return false;
            }
            Peak peak = PeakExs[0].Peak;
            // originalK is the slope the model already holds: K of an average function, or the
            // linear term K[1] of a polynomial with at least two terms. Any other function type
            // leaves it NaN.
            AverageCalibrationFunction averageCalibrationFunction = peak.CalibrationFunc as AverageCalibrationFunction;
            double originalK = double.NaN;
            if (averageCalibrationFunction != null)
            {
                originalK = averageCalibrationFunction.K;
            }
            else
            {
                PolynomialCalibrationFunction function = peak.CalibrationFunc as PolynomialCalibrationFunction;
                if (function != null && function.K.Count > 1)
                {
                    originalK = function.K[1];
                }
            }

            // Sentinels chosen so the first computed coefficient replaces both bounds.
            double xMin = double.MaxValue;
            double xMax = double.MinValue;
            double gradKoef = 0;

            if (IsAbsoluteCalibration)
            {
                //Если компонент - стандарт
                if (_isStandardItself)
                {
                    // A component that is its own standard passes with zero spread and its model
                    // slope as the coefficient. No control limits are set in this case.
                    GradCheck.CalcedKoef = originalK;
                    GradCheck.CalcedValue = 0;
                    GradCheck.RoundedCalcedValue = 0;
                    GradCheck.DeltaWithXa = 0;
                    GradCheck.IsGradCoefsEqual = true;
                    GradCheck.IsNormal = true;
                    return true;
                }

                foreach (PeakTuple peakTuple in CalPoints)
                {
                    Peak peakCalPoint = peakTuple.Peak;
                    double curConc = peakCalPoint.Concentration.Value;
                    // A point with near-zero response keeps NaN and is left out of both the range
                    // and the mean.
                    if (Math.Abs(peakCalPoint.Response()) < 1.0e-9)
                    {
                        KoefsByCalPoints[CalPoints.IndexOf(peakTuple)] = double.NaN;
                        continue;
                    }
                    // Absolute coefficient = sample volume × reference concentration / response.
                    // For example, volume 1, concentration 5 and response 2000 give 0.0025.
                    double k = peakTuple.Chromatogram.Sample.Volume.Value*curConc/peakCalPoint.Response();
                    if (k < xMin)
                    {
                        xMin = k;
                    }
                    if (k > xMax)
                    {
                        xMax = k;
                    }
                    KoefsByCalPoints[CalPoints.IndexOf(peakTuple)] = k;
                }
            }
            else
            {
                // Relative coefficients are scaled against the model slope, so without it the rest
                // of the check is skipped with true.
                if (double.IsNaN(originalK))
                {
                    return true;
                }
                foreach (PeakTuple calPoint in CalPoints)
                {
                    Peak peakCalBeforeAlignment = calPoint.Peak;
                    double calibConcBeforeAlignment = peakCalBeforeAlignment.Concentration.Value;
                    // peakCalAfterAlignment is the internal standard's peak, found by
                    // LastMethodStandard in the same calibration chromatogram.
                    // peakCalBeforeAlignment is the component's own calibration peak.
                    Peak peakCalAfterAlignment = ModelOperationsHelper.FindPeak(calPoint.Chromatogram, LastMethodStandard);
                    // A zero standard concentration or a zero component response would be a
                    // divisor, so such points stay NaN.
                    if (Math.Abs(peakCalAfterAlignment.Concentration.Value) < 1.0e-9 || (Math.Abs(peakCalBeforeAlignment.Response()) < 1.0e-9))
                    {
                        KoefsByCalPoints[CalPoints.IndexOf(calPoint)] = double.NaN;
                        continue;
                    }
                    double oldConcK = double.NaN;
                    // oldConcK is the standard's own slope: K[1] of a polynomial or K of a tabular
                    // function. Other function types leave it NaN, which makes the coefficient
                    // NaN.
                    if (peakCalAfterAlignment.CalibrationFunc is PolynomialCalibrationFunction)
                    {
                        oldConcK =
                            (peakCalAfterAlignment.CalibrationFunc as PolynomialCalibrationFunction).K[1];
                    }
                    else if (peakCalAfterAlignment.CalibrationFunc is TabularCalibrationFunction)
                    {
                        oldConcK = (peakCalAfterAlignment.CalibrationFunc as TabularCalibrationFunction).K;
                    }

                    // Relative coefficient = (standard response × component concentration) /
                    // (standard concentration × component response) × standard slope. For example,
                    // 1000·1/(2·500)·0.01 = 0.01.
                    double k = peakCalAfterAlignment.Response()*calibConcBeforeAlignment/
                               (peakCalAfterAlignment.Concentration.Value*peakCalBeforeAlignment.Response())
                               *oldConcK;

                    if (k < xMin)
                    {
                        xMin = k;
                    }
                    if (k > xMax)
                    {
                        xMax = k;
                    }
                    KoefsByCalPoints[CalPoints.IndexOf(calPoint)] = k;
                }
            }
            // NaN coefficients are excluded from the mean. If every coefficient is NaN, the mean
            // is NaN.
            var calibrationsNonNanValues = KoefsByCalPoints.Where(k => !double.IsNaN(k)).ToArray();
            gradKoef = calibrationsNonNanValues.Any() ? calibrationsNonNanValues.Average() : double.NaN;
            // For relative calibration, the mean is multiplied by the standard component's
            // GradCheck.CalcedKoef from componentMatrix. That entry must already hold its value
            // before this runs. The product is compared with originalK under the gradation
            // rounding rule.
            double stadrtOriginalK = IsAbsoluteCalibration ? gradKoef : gradKoef*componentMatrix[LastMethodStandard].GradCheck.CalcedKoef;
            double deltaToXa = Math.Abs(originalK - stadrtOriginalK);
            GradCheck.CalcedKoef = gradKoef;
            GradCheck.DeltaWithXa = deltaToXa;
            GradCheck.IsGradCoefsEqual = RoundComparer.Equal(roundRules.GradKoefRule, originalK, stadrtOriginalK);
            // Minimum point counts and spread factors are 3 and 0.75 for absolute calibration, and
            // 5 and 0.95 for relative calibration.
            int calibrationsCount = IsAbsoluteCalibration ? 3 : 5;
            double normativFactor = IsAbsoluteCalibration ? 0.75 : 0.95;
            if (CalPoints.Count < calibrationsCount)
            {
                TooLittleCalPoints = true;
            }
            // Spread as a percentage of the mean. For example, coefficients 0.98, 1.00 and 1.02
            // give mean 1.00 and (1.02 − 0.98) / 1.00 × 100 = 4.
            double razmahGrad = (xMax - xMin)/gradKoef*100;
            GradCheck.CalcedValue = razmahGrad;
            GradCheck.RoundedCalcedValue = roundRules.RazmaxGradKoefRule.Round(razmahGrad);

            double rsdGso;//отн. станд. неопределенность для CalPoints[0]
            if (CalPoints.Count > 0) //если будет 0, то будет выход за границы массива - этого не будет
            {
                Peak standart = CalPoints[0].Peak;
                double gsoConc = standart.Concentration.Value;
                double gsoUncert = standart.Concentration.Delta;
                double uncertOtnFromK;
                if (GTables == null)
                {
                    uncertOtnFromK = double.NaN;
                }
                else
                {
                    // Table uncertainty at the reference concentration, expressed as a percentage
                    // of that concentration.
                    uncertOtnFromK = GTables.TableMeasure.GetFunc(gsoConc)/gsoConc*100;
                    //будет дробление по 0 в случае если gsoConc =0, но для этого случая есть IsNaN проверка, ниже 
                    if (double.IsNaN(uncertOtnFromK))
                    {
                        BeyondTableConcBound = true;
                    }
                }
                double uncertOtnGso = gsoUncert/gsoConc*100;

                {
                    // The reference sample's own relative uncertainty, weighted by 1.6, is removed
                    // in quadrature. A negative radicand returns false and leaves the normative
                    // unset. For example, 5 % and 2 % give sqrt(25 − 6.4) ≈ 4.31.
                    double insideRootQuantity = uncertOtnFromK*uncertOtnFromK - 1.6*uncertOtnGso*uncertOtnGso;
                    if (insideRootQuantity < 0)
                    {
                        return false;
                    }
                    rsdGso = Math.Sqrt(insideRootQuantity);
                }
            }
            else
            {
                rsdGso = double.NaN;
            }
            // Continuing the example, absolute calibration allows a spread of 0.75 × 4.31 ≈ 3.23.
            // A NaN normative leaves IsNormal unchanged.
            double normativGrad = normativFactor*rsdGso;
            GradCheck.NormativHighValue = normativGrad;
            if (!double.IsNaN(normativGrad))
            {
                GradCheck.IsNormal = RoundComparer.LessOrEqual(roundRules.RazmaxGradKoefRule, razmahGrad, normativGrad);
            }
            // Limits are produced only on request and only when the first analysed peak has a
            // positive concentration. They bracket the mean by a fraction of the normative: 0.7
            // for two analyses, 0.8 for three or more.
            if (toSaveForControlCards && peak.Concentration.Value > 0)
            {
                int namberOfChromatograms = PeakExs.Length;
                // Relative calibration needs at least two analyses and absolute calibration at
                // least three. More than three sets TooMuchAnalysesForCalcLimits but still
                // produces limits.
                if (!IsAbsoluteCalibration)
                {
                    if (namberOfChromatograms == 1)
                    {
                        GradCheck.TooLessAnalysesForCalcLimits = true;
                    }
                    else
                    {
                        if (double.IsNaN(normativGrad))
                        {
                            GradCheck.NotPossibleCalcLimits = true;
                        }
                        if (namberOfChromatograms == 2)
                        {
                            GradCheck.ActionLimitHigh = gradKoef*(1 + 0.7*0.01*normativGrad);
                            GradCheck.ActionLimitLow = gradKoef*(1 - 0.7*0.01*normativGrad);
                        }
                        else if (namberOfChromatograms >= 3)
                        {
                            // For example, mean 1.00 and normative 3.23 give limits 1.00 × (1 ±
                            // 0.8 × 0.0323), about 1.026 and 0.974.
                            GradCheck.ActionLimitHigh = gradKoef*(1 + 0.8*0.01*normativGrad);
                            GradCheck.ActionLimitLow = gradKoef*(1 - 0.8*0.01*normativGrad);
                            if (namberOfChromatograms > 3)
                            {
                                GradCheck.TooMuchAnalysesForCalcLimits = true;
                            }
                        }
                    }
                }
                else
                {
                    if (namberOfChromatograms < 3)
                    {
                        GradCheck.TooLessAnalysesForCalcLimits = true;
                    }
                    else if (namberOfChromatograms >= 3)
                    {
                        if (double.IsNaN(normativGrad))
                        {
                            GradCheck.NotPossibleCalcLimits = true;
                        }
                        GradCheck.ActionLimitHigh = gradKoef*(1 + 0.8*0.01*normativGrad);
                        GradCheck.ActionLimitLow = gradKoef*(1 - 0.8*0.01*normativGrad);
                        if (namberOfChromatograms > 3)
                        {
                            GradCheck.TooMuchAnalysesForCalcLimits = true;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Computes a relative coefficient per analysed peak against the internal standard in the
        /// same channel, then checks their spread against a share of GradCheck.NormativHighValue.
        /// That share only exists after CheckPeakCalibration has run. Returns 2 when a needed
        /// concentration is not positive, 1 for a single peak, and 0 once the check has been
        /// evaluated.
        /// </summary>
        public int CheckCalculationRelativeKoef(RoundRules roundRules)
        {
            double xMin = double.MaxValue;
            double xMax = double.MinValue;
            double gradKoef = 0;

            for (int i = 0; i < PeakExs.Length; i++)
            {
                var peakEx = PeakExs[i];
                Peak peakAfterAlignment = peakEx.Peak;
                double concAfterAlignment = peakAfterAlignment.Concentration.Value;
                // !(x > 0) also catches NaN, ending the method before RelativeKoefCheck is
                // touched.
                if (!(concAfterAlignment > 0))
                {
                    return 2;
                }
                Peak peakStdBeforeAlignment = ModelOperationsHelper.FindPeak(peakEx.Channel, LastMethodStandard);
                // Without a standard peak, this entry keeps NaN in RelKoefsByCalculation and adds
                // nothing to the sum or the range.
                if (peakStdBeforeAlignment != null)
                {
                    double concStdBeforeAlignment = peakStdBeforeAlignment.Concentration.Value;
                    if (!(concStdBeforeAlignment > 0))
                    {
                        return 2;
                    }
                    // For example, standard response 800, component concentration 3, standard
                    // concentration 2 and component response 1200 give 800·3/(2·1200) = 1.0.
                    double k = peakStdBeforeAlignment.Response()*concAfterAlignment
                               /(concStdBeforeAlignment*peakAfterAlignment.Response());
                    if (k < xMin)
                    {
                        xMin = k;
                    }
                    if (k > xMax)
                    {
                        xMax = k;
                    }
                    gradKoef += k;
                    RelKoefsByCalculation[i] = k;
                }
            }
            // A single peak has no spread, so its coefficient is kept but CanExecute is not set.
            if (PeakExs.Length == 1)
            {
                return 1;
            }
            //Далее CanExecute используется в дизайнерской панели для определения
            //отображения сечки в нормальном или проблемном состоянии
            RelativeKoefCheck.CanExecute = true;

            gradKoef /= PeakExs.Length;
            double MinMaxDiff = (xMax - xMin)/gradKoef*100;
            // The allowed share of the gradation normative is 0.7 for two peaks and 0.8 for three
            // or more. For example, a normative of 3.23 with three peaks allows 2.58 %.
            double rsd = 0.7;
            if (PeakExs.Length == 2)
            {
                rsd = 0.7;
            }
            else if (PeakExs.Length >= 3)
            {
                rsd = 0.8;
            }
            double normativGrad = rsd* GradCheck.NormativHighValue;
            RelativeKoefCheck.CalcedKoef = gradKoef;
            RelativeKoefCheck.CalcedValue = MinMaxDiff;
            RelativeKoefCheck.RoundedCalcedValue = roundRules.RazmaxGradKoefRule.Round(MinMaxDiff);
            RelativeKoefCheck.NormativHighValue = normativGrad;
            if (!double.IsNaN(normativGrad))
            {
                RelativeKoefCheck.IsNormal = RoundComparer.LessOrEqual(roundRules.RazmaxGradKoefRule, MinMaxDiff, normativGrad);
            }
            return 0;
        }

        #region SeveralAnalized

        /// <summary>
        /// Checks the spread of CalcedNormConc between analyses in concentration units rather than
        /// percent. The limit is 1.3 × sqrt(U² − 1.6u²), where U is the table uncertainty at the
        /// reference concentration and u is the reference Delta. Returns false only for a negative
        /// radicand; a NaN limit counts as normal.
        /// </summary>
        public bool CheckSeveralAnalyze(bool concentrationInUnits, RoundRules roundRules)
        {
            BeyondTableConcBound = false;
            double xMin = double.MaxValue;
            double xMax = double.MinValue;
            foreach (PeakEx peakEx in PeakExs)
            {
                double normConc = peakEx.CalcedNormConc;
                if (normConc < xMin)
                {
                    xMin = normConc;
                }
                if (normConc > xMax)
                {
                    xMax = normConc;
                }
            }
            // For example, normalised concentrations 10.1, 10.3 and 10.2 give a spread of 0.2.
            double MinMaxDiff = xMax - xMin;
            SeveralAnalyzeCheck.CalcedValue = MinMaxDiff;
            SeveralAnalyzeCheck.RoundedCalcedValue = roundRules.SeparateConcRule.Round(MinMaxDiff);
            double uncertOtnFromK;
            double sado;

            if (CalPoints.Count > 0)
            {
                Peak standart = CalPoints[0].Peak;
                double gsoConc = standart.Concentration.Value;
                double gsoUncert = standart.Concentration.Delta;

                if (GTables == null)
                {
                    uncertOtnFromK = double.NaN;
                }
                else
                {
                    uncertOtnFromK = GTables.TableMeasure.GetFunc(gsoConc);
                    if (double.IsNaN(uncertOtnFromK))
                    {
                        BeyondTableConcBound = true;
                    }
                }
                double uncertOtnGso = gsoUncert;
                {
                    double insideRootQuantity = uncertOtnFromK * uncertOtnFromK - 1.6 * uncertOtnGso * uncertOtnGso;
                    if (insideRootQuantity < 0)
                    {
                        return false;
                    }
                    sado = Math.Sqrt(insideRootQuantity);
                }
            }
            else
            {
                sado = double.NaN;
            }
            // For example, U = 0.5 and u = 0.2 give sqrt(0.25 − 0.064) ≈ 0.431 and a limit of
            // about 0.56. With concentrationInUnits set, the limit is divided by 100.
            double normativGrad = 1.3*sado;
            if (concentrationInUnits)
            {
                normativGrad /= 100;
            }
            SeveralAnalyzeCheck.NormativHighValue = normativGrad;
            SeveralAnalyzeCheck.IsNormal = double.IsNaN(normativGrad) || RoundComparer.LessOrEqual(roundRules.SeparateConcRule, MinMaxDiff, normativGrad);
            return true;
        }


        #endregion

        /// <summary>
        /// The lower working bound is the largest of every calibration and analysed peak's MinLimit
        /// and the band's xMin, so the tightest lower limit wins. For example, limits 0.1 and 0.5
        /// with xMin 0.3 give 0.5.
        /// </summary>
        private double GetMinConcBound(double xMin)
        {
            List<double> projectedMins = new List<double>();
            foreach (PeakTuple calPoint in CalPoints)
            {
                double concBeforeAliment = calPoint.Peak.Concentration.MinLimit;
                projectedMins.Add(concBeforeAliment);
            }
            foreach (var peakEx in PeakExs)
            {
                double concAfterAliment = peakEx.Peak.Concentration.MinLimit;
                projectedMins.Add(concAfterAliment);
            }
            projectedMins.Add(xMin);
            return projectedMins.Max();
        }

        /// <summary>
        /// The upper working bound is the smallest of the non-zero MaxLimits and the band's xMax.
        /// For example, limits 0 (ignored) and 80 with xMax 60 give 60.
        /// </summary>
        private double GetMaxConcBound(double xMax)
        {
            List<double> projectedMaxes = new List<double>();
            foreach (PeakTuple calPoint in CalPoints)
            {
                double concBeforeAliment = calPoint.Peak.Concentration.MaxLimit;
                // Calibration and analysed maxima take part when they are non-zero.
                if (Math.Abs(concBeforeAliment) > 1e-9)
                {
                    projectedMaxes.Add(concBeforeAliment);
                }
            }
            foreach (PeakEx peakEx in PeakExs)
            {
                double concAfterAliment = peakEx.Peak.Concentration.MaxLimit;
                if (Math.Abs(concAfterAliment) > 1e-9)
                {
                    projectedMaxes.Add(concAfterAliment);
                }
            }
            projectedMaxes.Add(xMax);
            return projectedMaxes.Min();
        }

        /// <summary>
        /// Picks a concentration band by comparing calcedConc with the GostConstants thresholds in
        /// the order written. It returns whether the deviation from the CalPoints[0] reference
        /// concentration fits that band, and reports the band's range through xMin and xMax. The D2
        /// test only records bounds and falls through to later tests.
        /// </summary>
        private bool CheckGsoCorrForOne(double calcedConc, out double gsoDevAbs, out double gsoDevOtn, out double xMin, out double xMax, RoundRules roundRules)
        {
            xMin = double.NaN;
            xMax = double.NaN;
            double peakConcentration;
            // Without calibration points the deviations are NaN, which the tolerance tests below
            // treat as passing.
            if (CalPoints.Count == 0)
            {
                peakConcentration = double.NaN;
                gsoDevAbs = double.NaN;
                gsoDevOtn = double.NaN;
            }
            else
            {
                peakConcentration = CalPoints[0].Peak.Concentration.Value;
                gsoDevAbs = Math.Abs(peakConcentration - calcedConc);
                // Signed percentage: reference 20 and calculated 21 give −5.
                gsoDevOtn = (peakConcentration - calcedConc) / peakConcentration * 100;
                // A reference concentration below double.Epsilon returns true with NaN bounds, so
                // the caller's working range becomes NaN.
                if (CalPoints[0].Peak.Concentration.Value < double.Epsilon)
                {
                    return true;
                }
            }
            double roundedOtnDeviation = roundRules.GsoProbeRule.Round(gsoDevOtn);
            bool overP2 = false;
            // Below P001 there is no tolerance test, and the range is [0, P001].
            if (calcedConc < GostConstants.P001)
            {
                xMin = 0;
                xMax = GostConstants.P001;
                return true;
            }
            if (calcedConc < GostConstants.P2)
            {
                xMin = 0;
                xMax = GostConstants.P2;
                // For a component whose OriginalName matches this fixed name, the check on the
                // reference concentration is skipped.
                if (NameComparer.NullableEquals(OriginalName, "Метанол", true))
                {
                    return true;
                }
                // Otherwise the reference must lie in [0, P2] or be NaN.
                return double.IsNaN(peakConcentration) || ((peakConcentration >= 0) && (peakConcentration <= GostConstants.P2));
            }
            if (calcedConc <= GostConstants.D2)
            {

                xMin = GostConstants.P2;
                xMax = GostConstants.D2;
                // In this band the reference must lie in [P2, D2]. The outcome is kept in overP2
                // and used by the next two tests.
                overP2 = double.IsNaN(peakConcentration) || ((peakConcentration >= GostConstants.P2) && (peakConcentration <= GostConstants.D2));
            }
            // Up to D1 no deviation tolerance applies: at or above P2 the band outcome overP2 is
            // returned, and below P2 the result is true.
            if (calcedConc <= GostConstants.D1)
            {
                if (calcedConc >= GostConstants.P2)
                {
                    return overP2;
                }
                return true;
            }

            if (calcedConc <= GostConstants.D5)
            {
                // Up to D5 the rounded deviation may be within ±100 %, giving a range of 0 to 200
                // % of the reference. Where the D2 test already set bounds, they are only widened.
                bool Inside1001 = double.IsNaN(roundedOtnDeviation) ||
                                    ((roundedOtnDeviation >= -100) && (roundedOtnDeviation <= 100));

                if (calcedConc <= GostConstants.D2)
                {
                    // peakConcentration × 0 / 100 gives 0, or NaN without a reference, as the
                    // lower end of the 0–200 % range.
                    double tmpHigh = peakConcentration * 0 / 100;
                    if (tmpHigh < xMin)
                    {
                        xMin = tmpHigh;
                    }
                    tmpHigh = peakConcentration * 200 / 100;
                    if (tmpHigh > xMax)
                    {
                        xMax = tmpHigh;
                    }
                    return overP2 && Inside1001;
                }
                xMin = peakConcentration * 0 / 100;
                xMax = peakConcentration * 200 / 100;
                return Inside1001;
            }
            // Narrower bands follow: ±50 % (50–150 %), ±20 % (80–120 %), ±10 % (90–110 %) and ±3 %
            // (97–103 %). For example, a deviation of −5 passes ±20 but fails ±3.
            if (calcedConc <= GostConstants.D15)
            {
                xMin = peakConcentration * 50 / 100;
                xMax = peakConcentration * 150 / 100;
                return double.IsNaN(roundedOtnDeviation) || ((roundedOtnDeviation >= -50) && (roundedOtnDeviation <= 50));
            }
            if (calcedConc <= GostConstants.D40)
            {
                xMin = peakConcentration * 80 / 100;
                xMax = peakConcentration * 120 / 100;
                return double.IsNaN(roundedOtnDeviation) || ((roundedOtnDeviation >= -20) && (roundedOtnDeviation <= 20));
            }
            if (calcedConc <= GostConstants.D75)
            {
                xMin = peakConcentration * 90 / 100;
                xMax = peakConcentration * 110 / 100;
                return double.IsNaN(roundedOtnDeviation) || ((roundedOtnDeviation >= -10) && (roundedOtnDeviation <= 10));
            }
            if (calcedConc <= GostConstants.D99P8)
            {
                xMin = peakConcentration * 97 / 100;
                xMax = peakConcentration * 103 / 100;
                return double.IsNaN(roundedOtnDeviation) || ((roundedOtnDeviation >= -3) && (roundedOtnDeviation <= 3));
            }
            // Above D99P8 the range is fixed to [D99P8, D100] with no tolerance test. A NaN
            // calcedConc fails every comparison above, arrives here and returns true with NaN
            // bounds.
            if (!double.IsNaN(calcedConc))
            {
                xMin = GostConstants.D99P8;
                xMax = GostConstants.D100;
            }
            return true;
        }

        #endregion

        #region Расчет усреднненногй концентрации и пр..

        /// <summary>
        /// Sets CalcedConc to the mean normalised concentration, then fills the uncertainty. The
        /// measurement table is used when ToCalcUncertByCommon is set and the table gives a value;
        /// otherwise the Application A budget is used. The out flags come only from the budget and
        /// stay false on the table path.
        /// </summary>
        public void CalcAverage(Gost54484Settings settings, out bool tooLessAn, out bool lessAn, out bool tooLessGrad)
        {
            double calcedConc = 0;
            foreach (PeakEx peakEx in PeakExs)
            {
                calcedConc += peakEx.CalcedNormConc;
            }
            calcedConc /= PeakExs.Length;
            // CalcedConc is assigned before the budget runs because CalcAbsUncertByApplicationA
            // reads it.
            CalcedConc = calcedConc;
            tooLessAn = false;
            lessAn = false;
            tooLessGrad = false;
            if (settings.ToCalcUncertByCommon)
            {
                double uncKNd;
                if (GTables == null)
                {
                    uncKNd = double.NaN;
                }
                else
                {
                    uncKNd = GTables.TableMeasure.GetFunc(calcedConc);
                }
                if (!double.IsNaN(uncKNd))
                {
                    CalcedAbsUncert = uncKNd;
                    UncertByTable = true;
                    // For example, a table uncertainty of 0.3 at a mean of 10 gives 3 %.
                    CalcedOtnUncert = CalcedAbsUncert / CalcedConc * 100;
                }
                else
                {
                    double calcedOtnUncert;
                    CalcedAbsUncert = CalcAbsUncertByApplicationA(settings, out tooLessAn, out lessAn, out tooLessGrad, out calcedOtnUncert);
                    UncertByTable = false;
                    CalcedOtnUncert = calcedOtnUncert;
                }
            }
            else
            {
                //by application A
                double calcedOtnUncert;
                CalcedAbsUncert = CalcAbsUncertByApplicationA(settings, out tooLessAn, out lessAn, out tooLessGrad, out calcedOtnUncert);
                UncertByTable = false;
                CalcedOtnUncert = calcedOtnUncert;
            }
        }

        /// <summary>
        /// Builds a relative expanded uncertainty in percent from squared components: scatter of
        /// analyses, scatter of calibration coefficients, reference and standard instability, and
        /// pressure and temperature terms for calibration and measurement. The root of their sum is
        /// doubled and converted to CalcedConc units. tooLessAn flags a single analysis, lessAn two
        /// to four analyses, and tooLessGrad fewer than two calibration points.
        /// </summary>
        private double CalcAbsUncertByApplicationA(Gost54484Settings settings, out bool tooLessAn, out bool lessAn, out bool tooLessGrad, out double calcedOtnUncert)
        {
            double randomPartCompOtnSquare;
            double randomPartComponentSquare;
            int random = PeakExs.Length;
            if (random > 1)
            {
                tooLessAn = false;
                randomPartComponentSquare = 0;
                foreach (PeakEx peakEx in PeakExs)
                {
                    double curNormConc = peakEx.CalcedNormConc;
                    double delta = curNormConc - CalcedConc;
                    randomPartComponentSquare += delta * delta;
                }
                // Variance of the mean, sum / (n(n − 1)), scaled to percent squared of CalcedConc.
                // For example, 9.8, 10.0 and 10.2 give 0.08/6 ≈ 0.0133, and ×10000/100 gives ≈
                // 1.33 %², about 1.15 %.
                randomPartComponentSquare /= random * (random - 1);
                randomPartComponentSquare = randomPartComponentSquare * 10000 / (CalcedConc * CalcedConc);
                lessAn = random < 5;
            }
            else
            {
                tooLessAn = true;
                // With one analysis this term is NaN, and it carries through to a NaN final
                // uncertainty.
                randomPartComponentSquare = double.NaN;
                lessAn = false;
            }

            random = CalPoints.Count;
            if (random > 1)
            {
                tooLessGrad = false;
                randomPartCompOtnSquare = 0;
                // Uses the mean stored in GradCheck.CalcedKoef by CheckPeakCalibration together
                // with the per-point coefficients, which are index-aligned with CalPoints.
                double gradKoef = GradCheck.CalcedKoef;
                for (int i = 0; i < CalPoints.Count; i++)
                {
                    double gradKoefAdd = KoefsByCalPoints[i];
                    double delta = gradKoefAdd - gradKoef;
                    randomPartCompOtnSquare += delta * delta;
                }
                randomPartCompOtnSquare /= random * (random - 1);
                randomPartCompOtnSquare = randomPartCompOtnSquare * 10000 / (gradKoef * gradKoef);
            }
            else
            {
                tooLessGrad = true;
                // With one or no calibration point this term contributes zero instead of NaN.
                randomPartCompOtnSquare = 0;
            }


            //Нестабильность аттестованного значения
            double unstableStandardCompPerc;
            if (CalPoints.Count > 0)
            {
                Peak gso = CalPoints[0].Peak;
                double gsoConc = gso.Concentration.Value;
                double gsoUncert = gso.Concentration.Delta;
                // Reference instability in percent, taken as zero for a zero reference to avoid a
                // zero divisor. It enters the sum squared and divided by 3.
                if (Math.Abs(gsoConc) < 1.0e-9) //gsoConc == 0
                {
                    unstableStandardCompPerc = 0;
                }
                else
                {
                    unstableStandardCompPerc = gsoUncert / gsoConc * 100;
                }
            }
            else
            {
                unstableStandardCompPerc = 0;
            }

            double maxTempFluct; //Нестабильность температуры при градуировке        
            if (settings.GetGradPressureDeltaFromSource)
            {
                // The spread comes either from the CalPoints ambient pressures or from settings.
                // After the loop minTemp holds the largest reading and maxTemp the smallest, so
                // their difference is the spread.
                double minTemp = double.MinValue;
                double maxTemp = double.MaxValue;
                foreach (var tuple in CalPoints)
                {
                    double temp = tuple.Chromatogram.AmbientPressure;
                    if (temp < maxTemp)
                    {
                        maxTemp = temp;
                    }
                    if (temp > minTemp)
                    {
                        minTemp = temp;
                    }
                }
                maxTempFluct = minTemp - maxTemp;
            }
            else
            {
                maxTempFluct = settings.GradPressureDelta;
            }
            // Spread relative to 101.325, divided by 1.1·√3, in percent. For example, a spread of
            // 1 gives 1 / 1.905 / 101.325 × 100 ≈ 0.52 %.
            double gradTempPart = (1 / (1.1 * Math.Sqrt(3))) * (maxTempFluct / 101.325) * 100;
            double gradBarPressPart;
            if (settings.GetGradTemperatureDeltaFromSource)
            {
                // The same pattern over ambient temperature, relative to 293.15, produces
                // gradBarPressPart.
                double minTemp = double.MinValue;
                double maxTemp = double.MaxValue;
                foreach (var tuple in CalPoints)
                {
                    double temp = tuple.Chromatogram.AmbientTemperature;
                    if (temp < maxTemp)
                    {
                        maxTemp = temp;
                    }
                    if (temp > minTemp)
                    {
                        minTemp = temp;
                    }
                }
                maxTempFluct = minTemp - maxTemp;
            }
            else
            {
                maxTempFluct = settings.GradTemperatureDelta;
            }
            gradBarPressPart = 1 / (1.1 * Math.Sqrt(3)) * (maxTempFluct / 293.15) * 100;

            double systemicPartComponentSquare; //сумма систематических составляющих

            const double factorB = 1;
            // Systematic sum: reference instability squared over 3, plus both calibration terms
            // squared. factorB is 1.
            systemicPartComponentSquare = unstableStandardCompPerc * unstableStandardCompPerc / 3 + gradTempPart * gradTempPart + gradBarPressPart * gradBarPressPart * factorB;
            // For internal-standard calibration, the standard's own instability in the first
            // calibration chromatogram is added in the same way.
            if (!IsAbsoluteCalibration && CalPoints.Any())
            {
                var standard = ModelOperationsHelper.FindPeak(CalPoints[0].Chromatogram, LastMethodStandard);
                var gsoConc = standard.Concentration.Value;
                var gsoUncert = standard.Concentration.Delta;
                double unstabStdAttesValuePerc;
                if (Math.Abs(gsoConc) < 1.0e-9) //gsoConc == 0
                {
                    unstabStdAttesValuePerc = 0;
                }
                else
                {
                    unstabStdAttesValuePerc = gsoUncert / gsoConc * 100;
                }
                systemicPartComponentSquare += unstabStdAttesValuePerc*unstabStdAttesValuePerc/3;
            }

            //Нестабильность атмосферного давления при измерении

            if (settings.GetAnPressureDeltaFromSource)
            {
                double minTemp = double.MinValue;
                double maxTemp = double.MaxValue;
                foreach (var tuple in PeakExs)
                {
                    double temp = tuple.Chromatogram.AmbientPressure;
                    if (temp < maxTemp)
                    {
                        maxTemp = temp;
                    }
                    if (temp > minTemp)
                    {
                        minTemp = temp;
                    }
                }
                maxTempFluct = minTemp - maxTemp;
            }
            else
            {
                maxTempFluct = settings.AnPressureDelta;
            }

            // The measurement terms repeat the calibration formulas, over the analysed
            // chromatograms or the settings deltas, and are squared into anBarPressPart and
            // anTempPart.
            var massPressPart = (1 / (1.1 * Math.Sqrt(3))) * (maxTempFluct / 101.325) * 100;
            var anBarPressPart = massPressPart*massPressPart;
            //Нестабильность температуры при  измерении
            if (settings.GetAnTemperatureDeltaFromSource)
            {
                double minTemp = double.MinValue;
                double maxTemp = double.MaxValue;
                foreach (var tuple in PeakExs)
                {
                    double temp = tuple.Chromatogram.AmbientTemperature;
                    if (temp < maxTemp)
                    {
                        maxTemp = temp;
                    }
                    if (temp > minTemp)
                    {
                        minTemp = temp;
                    }
                }
                maxTempFluct = minTemp - maxTemp;
            }
            else
            {
                maxTempFluct = settings.AnTemperatureDelta;
            }
            var massTempPart = (1 / (1.1 * Math.Sqrt(3))) * (maxTempFluct / 293.15) * 100;
            var anTempPart = massTempPart*massTempPart;

            // The root-sum-square of all components is doubled to give the relative expanded
            // uncertainty. For example, 1.5 % combined becomes 3 %, which at CalcedConc 10 returns
            // 0.3.
            calcedOtnUncert = Math.Sqrt(randomPartComponentSquare + randomPartCompOtnSquare + systemicPartComponentSquare + anBarPressPart + anTempPart);
            calcedOtnUncert *= 2;
            return calcedOtnUncert / 100 * CalcedConc;
        }

        /// <summary>
        /// Runs the reference-sample check on the average concentration and stores its deviations.
        /// It then narrows the band range by the peaks' own limits to form the working range.
        /// </summary>
        public void CheckGsoCorrForAverageAndSetWorkDiap(RoundRules roundRules)
        {

            double gsoDevAbs;
            double gsoDevOtn;
            double minConcB;
            double maxConcB;
            bool gsoCorrIsCorrect = CheckGsoCorrForOne(CalcedConc, out gsoDevAbs, out gsoDevOtn, out minConcB, out maxConcB, roundRules);
            GsoCorrIsCorrect = gsoCorrIsCorrect;
            GsoDevAbs = gsoDevAbs;
            GsoDevOtn = gsoDevOtn;
            double minWorkDiap = GetMinConcBound(minConcB);
            MinConcBound = double.IsNaN(minConcB) ? double.NaN : (minWorkDiap < 0) ? 0 : minWorkDiap; //для установления не только не отриц. концентрации, но и зафиксировать в отчете тот факт, что Cmin не считалось, установлено в 0
            double maxWorkDiap = GetMaxConcBound(maxConcB);
            // The upper bound is capped at 100. A NaN band bound makes the stored bound NaN
            // whatever the peak limits say.
            MaxConcBound = double.IsNaN(maxConcB) ? double.NaN : (maxWorkDiap > 100) ? 100 : maxWorkDiap;
        }

        /// <summary>
        /// Mass fraction of the component over the full mass, expressed in percent unless
        /// concentrationInUnits is set. Its uncertainty reuses CalcedOtnUncert from CalcAverage.
        /// For example, mass 2 over 40 gives 5 %, and 3 % relative uncertainty gives 0.15.
        /// </summary>
        public void CalcMassPart(double? fullMass, bool concentrationInUnits)
        {
            MassPart = Mass/fullMass;
            if (!concentrationInUnits)
            {
                MassPart *= 100;
            }
            MassAbsUncert = CalcedOtnUncert / 100 * MassPart;
        }

        #endregion

        #region Проверяем концентрацию

        /// <summary>
        /// Метод проверяет, все ли пики одного компонента, подвергшиеся моделированию, имеют одинаковую концентрицию и ее неопределенность
        /// Если не коррекна концентрация, то потом будет прирываться работа программы с информивной ошибкой, если не корректна неопределенность
        /// или отличается имя компонента, то будет выбрана первая и выскочит сечка
        /// </summary>
        public bool CheckConc()
        {
            if (!PeakExs.Any())
            {
                return false;
            }
            // The flag is reset after the empty check, so with no peaks it keeps its previous
            // value.
            BeyondTableConcBound = false;
            bool allSameConcentration = true;
            // The first peak's reference concentration is compared with the other peaks and with
            // CalcedConc.
            double concentration = PeakExs[0].Peak.Concentration.Value;
            for (int i = 1; i < PeakExs.Length; i++)
            {
                if (Math.Abs(PeakExs[i].Peak.Concentration.Value - concentration) > 1e-9)
                {
                    allSameConcentration = false;
                    break;
                }
            }
            double absConcUncert;
            // The normative is the table uncertainty. It is reused from CalcAverage when it came
            // from the table, and otherwise looked up at CalcedConc.
            if (UncertByTable)
            {
                absConcUncert = CalcedAbsUncert;
            }
            else
            {
                if (GTables == null)
                {
                    absConcUncert = double.NaN;
                }
                else
                {
                    absConcUncert = GTables.TableMeasure.GetFunc(CalcedConc);
                    if (double.IsNaN(absConcUncert))
                    {
                        BeyondTableConcBound = true;
                    }
                }
            }
            ConcCheck.NormativHighValue = absConcUncert;
            // A zero reference concentration leaves the comparison fields unset, and only
            // NormativHighValue is written.
            if (concentration != 0)
            {
                double absDiff = Math.Abs(CalcedConc - concentration);
                // A difference that IsEqual treats as zero within 1e-15 is stored as exactly 0.
                if (absDiff.IsEqual(0, 1e-15))
                {
                    absDiff = 0;
                }

                ConcCheck.CalcedValue = absDiff;
                ConcCheck.RoundedCalcedValue = absDiff;
                ConcCheck.IsNormal = double.IsNaN(absConcUncert) || RoundComparer.LessOrEqualUncertsOnlySecond(absDiff, absConcUncert);
                ConcCheck.CalcedKoef = concentration;
            }
            // Only the concentration agreement is returned; ConcCheck.IsNormal carries the
            // uncertainty comparison.
            return allSameConcentration;
        }

        #endregion

        public void SetHeightCalibrationFunctionFromFirst()
        {
            // Indexes [0], so an empty PeakExs throws here.
            HeightCalibrationFunction = PeakExs[0].Peak.CalibrationFunc;
        }

        public bool SetOriginalName()
        {
            // Returns true only when the name was taken from the first, guided peak.
            if ((PeakExs.Length != 0) && PeakExs[0].IsGuided)
            {
                OriginalName = PeakExs[0].Peak.Name;
                return true;
            }
            else
            {
                OriginalName = Name;
                return false;
            }
        }

        #endregion
    }
}
