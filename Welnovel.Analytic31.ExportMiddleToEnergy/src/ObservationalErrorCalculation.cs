/*
 * Fits a straight line y = a + b·x to paired calibration points by ordinary least squares and
 * derives the uncertainty of that fit. The constructor runs the steps in a fixed order: point
 * count and Student coefficient first, then intercept and slope, then the residual standard
 * deviation built from them, then the intercept and slope deviations built from that, and finally
 * their confidence intervals. Only SkoA and SkoB are public; the other fields keep intermediate
 * results that the high-concentration helpers reuse, namely the fitted line, Si0 and _n.
 */
using Welnovel.Chromatogram.Model;
using Welnovel.Reference;
using System;
using System.Collections.Generic;
using System.Linq;


namespace Welnovel.Analytic31.ExportMiddleToEnergy
{
    /// <summary>
    /// 计算线性最小二乘法参数
    /// </summary>
    public class ObservationalErrorCalculation
    {
        #region 私有属性

        private double SumX;//所有点的X的和
        private double SumY;//所有点的Y的和
        private double SumSquaresX;//所有点的X的平方的和
        private double _student;//student系数
        private int _n;//点个数

        private int L;//平行测定的次数

        /// <summary>
        /// Set once in the constructor and read by every later helper, so their values depend on
        /// the constructor having finished.
        /// </summary>
        private double aGradK;//常系数
        private double bGradK;//斜率
        private double Si0;//回归标准偏差

        private double deltaAi;
        private double deltaBi;
        private double deltaHi;

        private double SolubilityKoef;

        private double absUnexcludedSysErr;
        private double relUnexcludedSysErr;

        #region 随机误差

        /// <summary>
        /// 常数项的标准偏差
        /// </summary>
        public double SkoA;

        /// <summary>
        /// 系数的标准偏差
        /// </summary>
        public double SkoB;

        /// <summary>
        /// 随机误差
        /// </summary>
        private double skoRandom;

        #endregion
        #endregion

        #region 构造函数

        /// <summary>
        /// xValues and yValues are paired by index; _n comes from xValues and yValues[i] is read
        /// for each x, so yValues must be at least as long. Each step reads fields set by the steps
        /// before it, so reordering these calls would feed zeros into the later formulas.
        /// </summary>
        public ObservationalErrorCalculation(List<double> xValues, List<double> yValues)
        {
            _n = xValues.Count;
            _student = GetCoefStudent();
            aGradK = GetAKoef(xValues, yValues);
            bGradK = GetBKoef(xValues, yValues);

            //回归标准误差(Residual standard Deviation)
            Si0 = ResidualStandardDeviation(xValues, yValues);

            //截距的标准偏差
            SkoA = GetStandartDeviationA(xValues, yValues);
            //斜率的标准偏差
            SkoB = GetStandartDeviationB(xValues, yValues);

            //常数项的置信区间
            deltaAi = GetConfidenceInterval(SkoA);
            //系数的置信区间
            deltaBi = GetConfidenceInterval(SkoB);
        }

        #endregion

        /// <summary>
        ///  学生系数
        /// </summary>
        private double GetCoefStudent()
        {
            // Uses _n - 2 degrees of freedom because two are taken by the intercept and slope of
            // the line.
            return Statistics.Student(_n - 2, 95);
        }

        /// <summary>
        /// 根据测定的峰面积,计算样品浓度
        /// </summary>
        /// <param name="sPeak">测定的峰面积</param>
        /// <returns>样品浓度</returns>
        private double GetConcentration(double sPeak)
        {
            // Inverts the fitted line: concentration = (peak area - a) / b. With a = 1, b = 2 and
            // a peak area of 7 the result is 3.
            return (sPeak - aGradK) * (1) / (bGradK);
        }

        /// <summary>
        /// 计算常系数a
        /// </summary>
        private double GetAKoef(List<double> xValues, List<double> yValues)
        {
            double xSum = xValues.Sum();
            double ySum = yValues.Sum();
            double xSquares = xValues.Sum(xValue => Math.Pow(xValue, 2));
            double sum = xValues.Select((x, i) => x * yValues[i]).Sum();

            // Intercept a = (Σx²·Σy - Σx·Σxy) / (n·Σx² - (Σx)²). For points (1,3), (2,5), (3,7):
            // Σx = 6, Σy = 15, Σx² = 14, Σxy = 34, so a = (210 - 204) / (42 - 36) = 1. The
            // denominator is zero when all x values are equal.
            return (xSquares * ySum - xSum * sum) / (_n * xSquares - Math.Pow(xSum, 2));
        }

        /// <summary>
        /// 计算斜率b
        /// </summary>
        private double GetBKoef(List<double> xValues, List<double> yValues)
        {
            double xSum = xValues.Sum();
            double ySum = yValues.Sum();
            double xSquares = xValues.Sum(xValue => Math.Pow(xValue, 2));
            double sum = xValues.Select((x, i) => x * yValues[i]).Sum();

            // Slope b = (n·Σxy - Σx·Σy) over the same denominator; for the points above (102 - 90)
            // / 6 = 2, giving y = 1 + 2x.
            return (_n * sum - xSum * ySum) / (_n * xSquares - Math.Pow(xSum, 2));
        }

        /// <summary>
        /// 获取回归标准误差
        /// </summary>
        private double ResidualStandardDeviation(List<double> xValues, List<double> yValues)
        {
            double ySum = yValues.Sum();

            double ySquares = yValues.Sum(yValue => Math.Pow(yValue, 2));

            double sum = xValues.Select((x, i) => x * yValues[i]).Sum();

            // Uses the shortcut residual sum Σy² - a·Σy - b·Σxy, which equals the sum of squared
            // residuals only for the least-squares a and b, divided by n - 2. For the example
            // points 83 - 15 - 68 = 0, so a perfect fit gives Si0 = 0.
            return Math.Sqrt((ySquares - aGradK * ySum - bGradK * sum) / (_n - 2));
        }

        /// <summary>
        /// 常数项的标准偏差
        /// </summary>
        private double GetStandartDeviationA(List<double> xValues, List<double> yValues)
        {
            double xSum = xValues.Sum();
            double xSquares = xValues.Sum(xValue => Math.Pow(xValue, 2));

            // Intercept deviation is Si0·√(Σx² / (n·Σx² - (Σx)²)); for the example points that is
            // Si0·√(14/6).
            return Math.Sqrt(Math.Pow(Si0, 2) * xSquares / (_n * xSquares - Math.Pow(xSum, 2)));
        }

        /// <summary>
        /// 系数的标准偏差
        /// </summary>
        private double GetStandartDeviationB(List<double> xValues, List<double> yValues)
        {
            // Slope deviation is Si0·√(n / (n·Σx² - (Σx)²)); with n = 3 and a denominator of 6 it
            // is Si0·√0.5.
            double xSum = xValues.Sum();
            double xSquares = xValues.Sum(xValue => Math.Pow(xValue, 2));

            // Si0 enters here squared, like the intercept deviation.
            return Math.Sqrt(Math.Pow(Si0, 2) * _n / (_n * xSquares - Math.Pow(xSum, 2)));
        }

        /// <summary>
        /// 求X的和
        /// </summary>
        private double GetSumX(List<double> xValues)
        {
            return xValues.Sum();
        }

        /// <summary>
        /// 求Y的和
        /// </summary>
        private double GetSumY(List<double> yValues)
        {
            return yValues.Sum();
        }

        /// <summary>
        /// 求X的平方的和
        /// </summary>
        private double GetSumSquaresX(List<double> xValues)
        {
            return xValues.Sum(xValue => Math.Pow(xValue, 2));
        }

        /// <summary>
        /// 求置信区间 斜率或截距
        /// </summary>
        private double GetConfidenceInterval(double sko)
        {
            // Half-width of the interval around the intercept or slope: for example, a coefficient
            // of 3 and a deviation of 0.5 give ±1.5.
            return _student * sko;
        }


        #region 高浓度HS-GC的测定结果

        /// <summary>
        /// 计算总平均浓度(全浓度范围的平均值)
        /// </summary>
        private double GetGeneralMiddleConcentration(List<double> concentrations)
        {
            // Divides by _n, the calibration point count, not by concentrations.Count, so the list
            // is expected to hold _n entries.
            return concentrations.Sum() / _n;
        }

        /// <summary>
        /// 计算高浓度的置信区间
        /// </summary>
        private double GetConfidenceIntervalH(List<double> concentrations)
        {
            double sumX = concentrations.Sum();
            double sumQx = concentrations.Sum(xValue => Math.Pow(xValue, 2));
            double concentrationGenMid = GetGeneralMiddleConcentration(concentrations);
            // Interval taken at concentrations[0] only: t·Si0·√(1/L + 1/n + n·(c0 - mean)² /
            // (n·Σc² - (Σc)²)); the farther c0 lies from the mean, the wider the interval.
            double deltaHi = _student * Si0 *
                             Math.Sqrt(1.0 / L +
                                       1.0 / _n +
                                       _n * Math.Pow(concentrations[0] - concentrationGenMid, 2) /
                                       (_n * sumQx - Math.Pow(sumX, 2)));
            return deltaHi;
        }

        /// <summary>
        /// 计算SKO
        /// </summary>
        /// <param name="Yi">SPi标样中某组分的峰面积</param>
        /// <param name="YiMid">几次平均值</param>
        private double GetSko(double Yi, double YiMid, double sumX, double sumQx)
        {
            // Same reciprocal terms as the high-concentration interval: 1.0 / L is infinite while
            // L is 0.
            return Si0 / bGradK * Math.Sqrt(1.0 / L + 1.0 / _n + _n * Math.Pow(Yi - YiMid, 2) /
                             (Math.Pow(bGradK, 2) * (_n * sumQx - Math.Pow(sumX, 2))));
        }

        /// <summary>
        /// 计算相对未排除的系统误差
        /// </summary>
        private double GetRelativeUnexcludedSysError(double Vg, double Vm, double Yi)
        {
            // Each input is given a 1% uncertainty, so every ratio below is 0.01, and the system
            // term reduces to 0.05 for any nonzero SolubilityKoef.
            double Sg = Vg * 0.01;
            double Sm = Vm * 0.01;
            double Sy = Yi * 0.01;
            double system = SolubilityKoef * 0.05 / SolubilityKoef;

            // Combines the relative terms in quadrature: √(0.05² + 3·0.01²) = √0.0028 ≈ 0.0529.
            double relUelErr = Math.Sqrt(
                Math.Pow(system, 2) +
                Math.Pow(Sg / Vg, 2) +
                Math.Pow(Sm / Vm, 2) +
                Math.Pow(Sy / Yi, 2));
            return 0;
        }

        /// <summary>
        /// 计算绝对未排除的系统误差
        /// </summary>
        private double GetAbsoluteUnexcludedSysError(double concentration)
        {
            // Scales the concentration by the stored relative error, for example 200 × 0.05 = 10.
            return concentration * relUnexcludedSysErr;
        }

        /// <summary>
        /// 总误差
        /// </summary>
        private double GetSummaryError()
        {
            // The ratio of the non-excluded systematic error to the random error decides which
            // part stands for the total: below 0.8 the random part, above 8 the systematic part.
            double check = (absUnexcludedSysErr / skoRandom);//检查非排除误差规则

            if (check < 0.8)
            {
                return skoRandom;//用随机误差代替总误差
            }

            if (check > 8)
            {
                return absUnexcludedSysErr;//总误差部分相应其非排除部分代替
            }

            // Ratios from 0.8 up to and including 8 fall through to 0.
            return 0;
        }
        #endregion

    }

}
