/*
 * Fits calibration points with a weighted least-squares polynomial and derives statistics from the
 * fit; coefficient arrays are in ascending power order, with index i multiplying x^i.
 * CalcCoeffsAndInvMatrix builds and solves the normal equations through
 * Matrix.GaussJordanElimination. CalcCoeffsAndDeltas wraps it: it lowers the degree and drops
 * coefficients that fail a Student's t test, and it packs the inverse normal matrix and a residual
 * term into a deltas array that CalcDelta evaluates. Degree picks a degree by comparing the
 * coefficients of determination of successive fits with an F test, and the remaining methods
 * compute residual, relative and correlation measures.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Reference;

namespace Welnovel.Chromatogram.Quantitation.Process
{
    /// <summary>Полиномиальная градуировочная функция</summary>
    public static class Polynomial
    {
        #region Constants

        /// <summary>Доверительная вероятность</summary>
        private const int ConfidencePercent = 95;

        #endregion
        #region Polynomial

        /// <summary>Вычислить значение полинома</summary>
        public static double CalcValue(IEnumerable<double> coeffs, double x)
        {
            // Sums coeff·x^index, so {1, 2, 3} at x = 2 gives 1 + 4 + 12 = 17.
            return coeffs.Select((coeff, index) => coeff * Math.Pow(x, index)).Sum();
        }

        /// <summary>Вычислить погрешность полинома</summary>
        public static double CalcDelta(double[] coeffs, double x, int count = 1)
        {
            // Reads the array CalcDeltas returns: all entries but the last are evaluated as a
            // polynomial in x, and the last one scales the square root. For a straight line the
            // first three entries are the anti-diagonal sums of the 2×2 inverse, so the polynomial
            // equals [1 x]·inverse·[1 x]ᵀ. With count replicate measurements the result is
            // S·t·√(1/count + that form).
            return coeffs.LastOrDefault() * Math.Sqrt(1.0 / count + CalcValue(coeffs.Take(coeffs.Length - 1), x));
        }

        /// <summary>Вычислить производную полинома</summary>
        public static double CalcDerivative(IEnumerable<double> coeffs, double x)
        {
            // The constant term (index 0) is taken as 0, so the x^-1 term adds nothing even when x
            // is 0.
            return coeffs
                .Select((coeff, index) => index == 0 ? 0.0 : coeff * index * Math.Pow(x, index - 1))
                .Sum();
        }
        
        /// <summary>Вычислить число степеней свободы полинома</summary>
        public static int Freedom(IEnumerable<CalPoint> points, IEnumerable<double> coeffs)
        {
            // Counts only non-zero coefficients as fitted parameters, so a coefficient forced to
            // zero gives back a degree of freedom: 5 points with coefficients {0, 1.2, 0.3} leave
            // 3.
            return points.Count() - coeffs.Count(coeff => !coeff.IsZero());
        }
        #endregion
        #region Get coeffs and deltas

        /// <summary>Получить вес точки</summary>
        private static double GetDelta(CalPoint point, PeakWeight weight, IEnumerable<CalPoint> points)
        {
            // Returns the divisor applied to each point's terms in the normal sums, so a larger
            // value gives the point less influence on the fit.
            double result = double.NaN;
            switch (weight)
            {
                case PeakWeight.None:
                    result = 1.0;
                    break;
                case PeakWeight.X:
                    result = point.X;
                    break;
                case PeakWeight.XX:
                    result = point.X * point.X;
                    break;
                case PeakWeight.Y:
                    result = point.Y;
                    break;
                case PeakWeight.YY:
                    result = point.Y * point.Y;
                    break;
                case PeakWeight.NC:
                    // Multiplies the concentration by the number of points that share that
                    // concentration value, so three replicates at 2.0 each get 6.0.
                    result = point.Concentration.Value * points.Count(p => p.Concentration.Value.IsEqual(point.Concentration.Value));
                    break;
                case PeakWeight.NCC:
                    result = point.Concentration.Value * point.Concentration.Value * points.Count(p => p.Concentration.Value.IsEqual(point.Concentration.Value));
                    break;
                case PeakWeight.DD:
                    result = point.Concentration.Delta * point.Concentration.Delta;
                    break;
                case PeakWeight.SqrtConc:
                    result = Math.Sqrt(point.Concentration.Value);
                    break;
            }
            // A zero result is replaced by 1.0 so that a zero weight does not become a divisor in
            // the sums.
            if (!result.IsZero())
                return result;
            return 1.0;
        }
        
        /// <summary>Расчет коэффициентов и обратной матрицы полиномиальной аппроксимации методом наименьших квадратов</summary>
        /// <param name="points">Точки градуировки</param>
        /// <param name="coeffs">Коэффициенты, 0 - в обратную матрицу не войдет</param>
        /// <param name="inverse">Обратная матрица</param>
        private static void CalcCoeffsAndInvMatrix(IEnumerable<CalPoint> points, PeakWeight weight, ref double[] coeffs, out Matrix inverse)
        {
            // sumXpY[k] holds Σ x^k/w for k up to 2·(n−1), enough to fill every entry of the n×n
            // normal matrix through index a+b; sumYXp[k] holds Σ x^k·y/w for the right-hand side.
            // For n = 2 that is three moment sums and two right-hand sums.
            double[] sumXpY = new double[coeffs.Length * 2 - 1];
            double[] sumYXp = new double[coeffs.Length];
            foreach (CalPoint point in points)
            {
                double delta = GetDelta(point, weight, points);
                for (int i = 0; i < sumXpY.Length; i++)
                    sumXpY[i] += Math.Pow(point.X, i) / delta;

                for (int i = 0; i < sumYXp.Length; i++)
                    sumYXp[i] += Math.Pow(point.X, i) * point.Y / delta;
            }
            Matrix coef = new Matrix(coeffs.Length, coeffs.Length);
            Matrix sums = new Matrix(coeffs.Length, 1);
            inverse = Matrix.Identity(coeffs.Length);
            // Coefficients held at zero keep an all-zero row and column in coef and a zero in
            // sums, so they take no part in the solution.
            for (int a = 0; a < coeffs.Length; a++)
            {
                if (coeffs[a].IsZero())
                    continue;
                
                for (int b = 0; b < coeffs.Length; b++)
                {
                    if (!coeffs[b].IsZero())
                        coef[a, b] = sumXpY[a + b];
                }
                sums[a] = sumYXp[a];
            }
            // One reduction solves the system in sums and builds the inverse normal matrix at the
            // same time. The solved values are copied back only into coefficients being fitted, so
            // zeroed ones stay at 0.
            coef.GaussJordanElimination(sums, inverse);
            for (int i = 0; i < coeffs.Length; i++)
            {
                if (!coeffs[i].IsZero())
                    coeffs[i] = sums[i];
            }
        }

        /// <summary>Расчет коэффициентов и обратной матрицы полиномиальной аппроксимации методом наименьших квадратов</summary>
        /// <param name="points">Точки градуировки</param>
        /// <param name="weight">Вес погрешности</param>
        /// <param name="degree">Степень аппроксимации</param>
        /// <param name="fromZero">Проходит ли кривая через ноль координат</param>
        /// <param name="significanceCheck">Проверить отклонение "0" от коэффициента</param>
        private static double[][] CalcCoeffsAndDeltas(IEnumerable<CalPoint> points, PeakWeight weight, int degree, bool fromZero, SignificanceCheck significanceCheck)
        {
            // Starts at the requested degree and steps down whenever the leading coefficient comes
            // out zero or fails the significance test; if degree 0 also fails, empty arrays are
            // returned.
            for ( ; degree >= 0; degree--)
            {
                double[] coeffs = new double[degree + 1];
                // NaN marks a coefficient to be fitted, because 0.0 is how CalcCoeffsAndInvMatrix
                // recognises a coefficient to hold at zero; fromZero holds the constant term at
                // zero.
                for (int i = 0; i < coeffs.Length; i++)
                    coeffs[i] = double.NaN;
                if (fromZero)
                    coeffs[0] = 0.0;

                Matrix inverse;
                CalcCoeffsAndInvMatrix(points, weight, ref coeffs, out inverse);

                if (coeffs[degree].IsZero())
                    continue;

                // Проверить на осмысленность полученные коэффициенты
                if (significanceCheck != SignificanceCheck.None)
                {
                    // The t test needs at least one degree of freedom; with none, the fit is kept
                    // as computed.
                    if (Freedom(points, coeffs) > 0)
                    {
                        double students = Statistics.Student(Freedom(points, coeffs), ConfidencePercent);
                        // Each coefficient is tested as |c_i| / (S·√C_ii) against Student's t at
                        // 95% for the remaining degrees of freedom, where C is the inverse normal
                        // matrix. A ratio below t means the coefficient cannot be told apart from
                        // zero.
                        double S = ResidualStandardDeviation(points, coeffs);
                        // Если последний коэффициент не значим
                        if (Math.Abs(coeffs[degree] / (S * Math.Sqrt(inverse[degree, degree]))) < students)
                            continue;

                        bool changed = false;
                        // All tests only the lower coefficients; other modes test only the
                        // constant term. Any coefficient that fails is zeroed and the fit is
                        // recomputed without it.
                        for (int i = significanceCheck == SignificanceCheck.All ? degree - 1 : 0; i >= 0; i--)
                        {
                            if (Math.Abs(coeffs[i] / (S * Math.Sqrt(inverse[i, i]))) < students)
                            {
                                coeffs[i] = 0.0;
                                changed = true;
                            }
                        }
                        // The refit uses the reduced coefficient set, and its inverse is the one
                        // used for the deltas below; t and S are not recomputed for the remaining
                        // tests.
                        if (changed)
                            CalcCoeffsAndInvMatrix(points, weight, ref coeffs, out inverse);
                    }
                }

                // Расчет погрешностей
                double[] deltas = new double[inverse.Rows + inverse.Cols];
                // Entry k is the sum of inverse[a, b] over a + b = k, which is the coefficient of
                // x^k in [1 x … x^(n−1)]·inverse·[…]ᵀ; a 2×2 inverse gives C00, C01+C10 and C11.
                // The array has 2n slots, and the loop reaches only index 2n−2, leaving the last
                // slot for the residual term set next.
                for (int a = 0; a < inverse.Rows; a++)
                {
                    for (int b = 0; b < inverse.Cols; b++)
                        deltas[a + b] += inverse[a, b];
                }
                // + остаточное стандартное отклонение * коэффициент Стьюдента
                deltas[deltas.Length - 1] = ResidualStandardDeviation(points, coeffs) * Statistics.Student(Freedom(points, coeffs), ConfidencePercent);
                // Index 0 carries the coefficients and index 1 the deltas; CalcCoeffs and
                // CalcDeltas each take one of them.
                return new[] { coeffs, deltas };
            }
            return new[] { new double[0], new double[0] };
        }

        /// <summary>Получить коэффициенты полиномиальной аппроксимации</summary>
        /// <param name="points">Точки градуировки</param>
        /// <param name="weight">Вес погрешности</param>
        /// <param name="degree">Степень аппроксимации</param>
        /// <param name="fromZero">Проходит ли кривая через ноль координат</param>
        /// <param name="significanceCheck">Проверить отклонение "0" от коэффициента</param>
        public static double[] CalcCoeffs(IEnumerable<CalPoint> points, PeakWeight weight, int degree, bool fromZero, SignificanceCheck significanceCheck)
        {
            return CalcCoeffsAndDeltas(points, weight, degree, fromZero, significanceCheck)[0];
        }
        
        /// <summary>Получить абсолютные погрешности коэффициентов полиномиальной аппроксимации</summary>
        /// <param name="points">Точки градуировки</param>
        /// <param name="weight">Вес погрешности</param>
        /// <param name="degree">Степень аппроксимации</param>
        /// <param name="fromZero">Проходит ли кривая через ноль координат</param>
        /// <param name="significanceCheck">Проверить отклонение "0" от коэффициента</param>
        public static double[] CalcDeltas(IEnumerable<CalPoint> points, PeakWeight weight, int degree, bool fromZero, SignificanceCheck significanceCheck)
        {
            // Deltas come from an unweighted fit unless the weight is DD.
            if (weight != PeakWeight.DD)
                weight = PeakWeight.None;
            return CalcCoeffsAndDeltas(points, weight, degree, fromZero, significanceCheck)[1];
        }

        #endregion
        #region Метрология

        /// <summary>Определить, является ли полином монотонным в заданном диапазоне</summary>
        public static bool IsMonotonic(IEnumerable<double> coeffs, double from, double to, double step)
        {
            // The first step fixes the direction. The loop then demands strict change in that
            // direction at every step from from+step up to to, so a polynomial that is flat over
            // the first step is reported as not monotonic. Assumes step > 0.
            double prevVal = CalcValue(coeffs, from);
            double nextVal = CalcValue(coeffs, from + step);
            bool ascending = nextVal >= prevVal;
            for (double x = from + step; x <= to; x += step)
            {
                nextVal = CalcValue(coeffs, x);
                if (ascending)
                {
                    if (nextVal <= prevVal)
                        return false;
                }
                else
                {
                    if (nextVal >= prevVal)
                        return false;
                }
                prevVal = nextVal;
            }
            return true;
        }
        
        /// <summary>Коэффициент детерминации</summary>
        public static double Determination(IEnumerable<CalPoint> points, IEnumerable<double> coeffs)
        {
            // R² = 1 − Σ(y − p(x))² / Σ(y − ȳ)²; an empty point set gives 0.
            if (!points.Any())
                return 0.0;
            double avgY = points.Average(point => point.Y);
            double sumOfSquaresY = points.Sum(point => Math.Pow(point.Y - avgY, 2));
            double sumOfResiduals = points.Sum(point => Math.Pow(point.Y - CalcValue(coeffs, point.X), 2));
            return 1 - sumOfResiduals / sumOfSquaresY;
        }
        
        /// <summary>Стандартное отклонение регрессии</summary>
        public static double ResidualStandardDeviation(IEnumerable<CalPoint> points, IEnumerable<double> coeffs)
        {
            // S = √(Σ residual² / freedom). For example, residuals 0.1, −0.2, 0.1 and 0 with 2
            // fitted coefficients give √(0.06/2) ≈ 0.173. Without a positive freedom the result is
            // 0.
            int freedom = Freedom(points, coeffs);
            if (freedom <= 0)
                return 0.0;

            return Math.Sqrt(points.Sum(point => Math.Pow(CalcValue(coeffs, point.X) - point.Y, 2)) / freedom);
        }
        
        /// <summary>Стандартное отклонение результатов градуировки</summary>
        public static double StandardDeviation(IEnumerable<CalPoint> points, IEnumerable<double> coeffs)
        {
            if (!points.Any())
                return 0.0;
            // Dividing S by the slope at the mean X converts the spread of responses into X units.
            return ResidualStandardDeviation(points, coeffs) / CalcDerivative(coeffs, points.Average(point => point.X));
        }
        
        /// <summary>Относительное стандартное отклонение градуировки (относительная аппроксимационная ошибка)</summary>
        public static double RelativeStandardDeviation(IEnumerable<CalPoint> points, IEnumerable<double> coeffs)
        {
            if (!points.Any())
                return 0.0;
            // Gives that deviation as a percentage of the mean X.
            return 100.0 * StandardDeviation(points, coeffs) / points.Average(point => point.X);
        }
        
        /// <summary>Оценка линейности градуировочной характеристики</summary>
        public static double Correlation(IEnumerable<CalPoint> points, int levelsCount)
        {
            // Returns the Pearson correlation of X and Y; fewer than two levels or no points give
            // 0.
            if (levelsCount <= 1 || !points.Any())
                return 0.0;
            double avgX = points.Average(point => point.X);
            double avgY = points.Average(point => point.Y);
            double sumXY = points.Sum(point => (point.X - avgX) * (point.Y - avgY));
            double sumXX = points.Sum(point => Math.Pow(point.X - avgX, 2));
            double sumYY = points.Sum(point => Math.Pow(point.Y - avgY, 2));
            return sumXY / Math.Sqrt(sumXX * sumYY);
        }

        /// <summary>Определить степень полиномиальной аппроксимации</summary>
        public static int Degree(IEnumerable<CalPoint> points, PeakWeight weight, int levelsCount)
        {
            // Two or fewer levels give degree 0; otherwise degrees from 1 to levelsCount − 2 are
            // tried.
            if (levelsCount <= 2)
                return 0;
            levelsCount -= 2;

            int pointsCount = points.Count();
            double lastDeterminant = 0.0;
            double lastFisher = double.NegativeInfinity;
            int degree;
            for (degree = 1; degree <= levelsCount; degree++)
            {
                double[] coeffs = CalcCoeffs(points, weight, degree, false, SignificanceCheck.None);
                double determination = Determination(points, coeffs);
                if (determination.IsEqual(1.0))
                    return degree;
                
                // F = (R²_k − R²_{k−1}) / (1 − R²_k) · (N − k − 1) measures the gain in R² from
                // adding degree k, with R²_0 taken as 0. The search stops as soon as F no longer
                // grows, and an exact fit (R² equal to 1) returns at once.
                double fisher = (determination - lastDeterminant) / (1.0 - determination) * (pointsCount - degree - 1);
                if (lastFisher >= fisher)
                    break;

                lastFisher = fisher;
                lastDeterminant = determination;
            }
            // degree has moved one past the last accepted fit, whether the loop ended by break or
            // ran out, so degree − 1 is returned when that fit's F exceeds the 99.9% table value,
            // and −1 otherwise. Example: levelsCount 5 tests degrees 1–3; if F falls at degree 2,
            // degree 1 is returned provided its F passes.
            double table = Statistics.Fisher(pointsCount - degree - 1, 1, 99.9);
            if (lastFisher > table)
                return degree - 1;
            return -1;
        }

        #endregion
    }
}
