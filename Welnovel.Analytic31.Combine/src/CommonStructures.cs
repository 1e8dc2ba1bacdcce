/*
 * Holds shared data shapes for analytic calculations, plus one small numeric helper. PointD does
 * double duty as a point and as a straight line, and its static CalcLinear fits that line to
 * paired samples by least squares. The other types are plain property bags with no behaviour and
 * nothing shared between them. PeakObject and PeakWrapper2Values hold per-peak results, the
 * GostP53367 classes hold serializable settings, and the Report* classes hold rows already
 * formatted as strings for report tables.
 */
using System;
using System.Collections.Generic;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.ReportHelper;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// Stores two doubles. When it comes from CalcLinear, X holds the slope and Y the intercept,
    /// and K and B simply read those same fields back.
    /// </summary>
    public struct PointD
    {
        public double X;
        public double Y;

        public PointD(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double K
        {
            get { return X; }
        }

        public double B
        {
            get { return Y; }
        }

        /// <summary>
        /// Evaluates the line K*x + B; for example, K = 2, B = 1 and valueX = 3 give 7.
        /// </summary>
        public double GetY(double valueX)
        {
            return K * valueX + B;
        }

        /// <summary>
        /// Ordinary least-squares fit over the first n pairs, where n is the smaller of the two
        /// counts, so any extra items in the longer list are ignored. For x = {1,2,3} and y =
        /// {2,4,6}: sumx = 6, sumy = 12, sumxy = 28, sumx2 = 14 and the denominator is 3*14 - 36 =
        /// 6, giving k = (84 - 72)/6 = 2 and b = (168 - 168)/6 = 0.
        /// </summary>
        public static PointD CalcLinear(IList<double> x, IList<double> y)
        {
            const double eps = 1e-15;
            int n = Math.Min(x.Count, y.Count);

            double sumxy = 0; double sumx = 0; double sumy = 0; double sumx2 = 0;
            // Stays true only while every y matches y[0] within eps. With zero points the loop
            // never runs, so y[0] is never read and the flag stays true.
            bool isOneConcentration = true;
            for (int i = 0; i < n; i++)
            {
                isOneConcentration &= y[i].IsEqual(y[0], eps);
                sumxy += x[i] * y[i];
                sumx += x[i];
                sumy += y[i];
                sumx2 += x[i] * x[i];
            }

            // When all y are equal the slope is forced to exactly 0 instead of a near-zero
            // rounding result. The intercept formula then yields that common y: x = {1,2,3} and y
            // = {5,5,5} give b = (15*14 - 6*30)/6 = 5.
            double k = isOneConcentration
                ? 0
                : (n * sumxy - sumx * sumy) / (n * sumx2 - sumx * sumx);
            // Shares the slope's denominator, which is zero when n is 0 or when all x are equal.
            // With no points at all, k is 0 and b is 0/0, which is NaN in double arithmetic.
            double b = (sumy * sumx2 - sumx * sumxy) / (n * sumx2 - sumx * sumx);
            return new PointD(k, b);
        }
    }

    /// <summary>
    /// Pairs a channel name with the peak names found on it and the associated samples data.
    /// </summary>
    public class ChannelsPeaks
    {
        public string Channel { get; set; }

        public List<string> Peaks { get; set; }

        public Samples SamplesData { get; set; }
    }

    /// <summary>
    /// Per-peak result holder with concentration statistics, uncertainty values, status flags and
    /// nested value lists. All list properties start null until a caller assigns them.
    /// </summary>
    public class PeakObject
    {
        public string Name1 { get; set; }

        public string Name2 { get; set; }

        public Samples SamplesData { get; set; }

        public bool PassportOrGradAcceptabilityError { get; set; }
        public double K { get; set; }

        public List<double> Koeffs { get; set; }

        public bool artificial { get; set; }

        public bool noMercSUncert { get; set; }

        public bool noTotalSUncert { get; set; }

        public string noNoiseChromMessage { get; set; }

        public bool needClone { get; set; }

        public bool IsClone { get; set; }

        public string Formula { get; set; }

        public bool IsThiol { get; set; }

        public bool InTable1 { get; set; }

        public bool ConcLessThan1 { get; set; }

        public bool ConcMoreThan50 { get; set; }

        public List<List<PeakWrapper>> PeaksWrappers { get; set; }

        public List<PeakWrapper> PeaksWrappers2 { get; set; }

        public double Resolution { get; set; }
        public bool IsSulfur { get; set; }

        public bool IsMercaptan { get; set; }

        public double Cmid { get; set; }

        public double Cmax { get; set; }

        public double Cmin { get; set; }

        public double CmidMerc { get; set; }

        public double CmidMercAll { get; set; }

        public double CommonSulfar { get; set; }

        public double CommonSulfarAll { get; set; }

        public double Urel { get; set; }

        public double Uabs { get; set; }

        public double Rc { get; set; }

        public double Rlim { get; set; }

        public DeltaValueRounded CommonMercaptanSulfur123 { get; set; }

        public double sUrelM { get; set; }

        public double sUrel { get; set; }

        public double sUabsM { get; set; }
        public double sUabs { get; set; }

        public double Kmid { get; set; }

        public double MolarMassSulfar { get; set; }

        public bool InHandBook { get; set; }

        public double Conc { get; set; }

        public List<List<List<double>>> MetrologicalChMassConcTemp { get; set; }

        public List<List<List<double>>> MetrologicalChUoTemp { get; set; }

        public string Acceptability { get; set; }
    }

    /// <summary>
    /// Named group of calibration points in Values, together with coefficient and equation lists
    /// and two detector flags describing those points.
    /// </summary>
    public class GradKoeffsWrapper
    {
        public string Name { get; set; }
        public List<GradKoeffsValuesWrapper> Values { get; set; }
        public bool DetectorsAreNotEqual { get; set; }

        public bool DetectorsAreAllLinear { get; set; }

        public List<double> Koeffs { get; set; }

        public List<string> Equation { get; set; }
    }

    /// <summary>
    /// One calibration point: concentration, response and volume, tagged with the chromatogram id
    /// and detector it came from.
    /// </summary>
    public class GradKoeffsValuesWrapper
    {
        public string Name { get; set; }
        public double Conc { get; set; }
        public double Resp { get; set; }

        public double Vol { get; set; }

        public string ChromId { get; set; }

        public string Detector { get; set; }

    }

    /// <summary>
    /// Groups peaks under one chromatogram id.
    /// </summary>
    public class ChrSignalNoiseWrapper
    {
        public string ChromId { get; set; }
        public List<PeakWrapper> Peaks { get; set; }
    }

    /// <summary>
    /// Groups peaks under a name, together with a signal-to-noise value and a CminRDI value.
    /// </summary>
    public class PeakSignalNoiseWrapper
    {
        public string Name { get; set; }
        public List<PeakWrapper> Peaks { get; set; }
        public double SignalNoise { get; set; }
        public double CminRDI { get; set; }
    }


    /// <summary>
    /// Marked Serializable so binary-style serializers that require the attribute accept it.
    /// Pressure is numeric, while Temperature and the rounding value are kept as strings.
    /// </summary>
    [Serializable]
    public class GostP53367GradCheckSettings
    {
        public string Round { get; set; }

        public string ConcentracionUnit { get; set; }

        public double Pressure { get; set; }

        public string Temperature { get; set; }

        public string CurrentCalcString { get; set; }
    }

    /// <summary>
    /// Adds calculation and display switches on top of the inherited settings. It is marked
    /// Serializable again because the attribute is not inherited by derived classes.
    /// </summary>
    [Serializable]
    public class GostP53367Settings : GostP53367GradCheckSettings
    {
        public bool IsNeedCalcTry { get; set; }

        public bool IsNeedCalcResolution { get; set; }

        public string ZeroChrom { get; set; }

        public bool StandardSampleInfoShow { get; set; }

        public bool CheckingTheAcceptabilityOfGraduationShow { get; set; }

        public bool TypeCalibrationDependenciesShow { get; set; }

        public bool SulfarsTableShow { get; set; }

        public bool CompositionAdditionalTableShow { get; set; }

        public bool RoundD { get; set; }

        public bool NeedLog { get; set; }
    }

    /// <summary>
    /// Report group: a name with its ReportPeaksWrapperInside rows plus visibility flags.
    /// </summary>
    public class ReportPeaksWrapper
    {
        public string Name { get; set; }

        public List<ReportPeaksWrapperInside> Values { get; set; }
        public bool InHandBook { get; set; }
        public bool NeedShow { get; set; }
    }

    /// <summary>
    /// One report row. Numeric values such as Conc, the uncertainties, Vol and Area are stored
    /// already formatted as strings.
    /// </summary>
    public class ReportPeaksWrapperInside
    {
        public string Name { get; set; }

        public bool isLinear { get; set; }
        public bool notInRangeForLinears { get; set; }
        public string Conc { get; set; }

        public string Uabs { get; set; }

        public string Uotn { get; set; }

        public string Unorm { get; set; }
        public string Vol { get; set; }
        public string Area { get; set; }


        public string Acceptability { get; set; }
    }

    /// <summary>
    /// Top of a three-level report tree: name, then ReportPeaksWrapperConc entries, then
    /// ReportPeaksWrapperValues rows.
    /// </summary>
    public class ReportPeaksWrapperR
    {
        public string Name { get; set; }

        public List<string> ConcsStr { get; set; }

        public List<ReportPeaksWrapperConc> Concs { get; set; }
    }

    public class ReportPeaksWrapperConc
    {
        public string Conc { get; set; }

        public List<string> ConcLessList { get; set; }

        public List<ReportPeaksWrapperValues> Values { get; set; }
    }

    /// <summary>
    /// Unlike the other report rows, Volume, Area, Range and Normative stay as doubles while the
    /// remaining values are strings.
    /// </summary>
    public class ReportPeaksWrapperValues
    {
        public string Conc { get; set; }
        public string Acceptability { get; set; }

        public bool isLinear { get; set; }
        public bool notInRangeForLinears { get; set; }
        public string Uotn { get; set; }

        public string Unorm { get; set; }

        public string Uabs { get; set; }

        public string Chrom { get; set; }

        public double Volume { get; set; }

        public double Area { get; set; }

        public double Range { get; set; }

        public double Normative { get; set; }
    }
    /// <summary>
    /// Named list of PeakWrapper2Values together with a list of strings and display flags.
    /// </summary>
    public class PeakWrapper2
    {
        public string Name { get; set; }
        public List<PeakWrapper2Values> Values { get; set; }

        public List<string> ConcLessList { get; set; }

        public bool InHandBook { get; set; }

        public bool NeedShow { get; set; }
    }

    /// <summary>
    /// Per-peak, per-chromatogram values. The three *Col fields are initialised to empty lists, so
    /// callers can Add to them at once, whereas K and the nested metrological lists start null.
    /// </summary>
    public class PeakWrapper2Values
    {
        public string Name { get; set; }

        public bool IsLinearDetector { get; set; }

        public double Conc { get; set; }

        public string Chrom { get; set; }

        public DateTime ChromDate { get; set; }

        public string ChromNum { get; set; }

        public List<double> K { get; set; }

        public List<double> RespCol = new List<double>();

        public List<double> ConcCol = new List<double>();

        public List<double> VolCol = new List<double>();

        public double Resp { get; set; }

        public double Vol { get; set; }

        public double Height { get; set; }

        public int ConcCount { get; set; }

        public double ValuePairRkj { get; set; }
        public double ValuePairRkjNorm { get; set; }

        public bool InHandBook { get; set; }

        public List<List<List<double>>> MetrologicalChMassConcTemp { get; set; }

        public List<List<List<double>>> MetrologicalChUoTemp { get; set; }
    }

    /// <summary>
    /// Name with a Cmin/Cmax concentration pair.
    /// </summary>
    public class PeakGradRelation
    {
        public string Name { get; set; }

        public double Cmin { get; set; }

        public double Cmax { get; set; }
    }
}
