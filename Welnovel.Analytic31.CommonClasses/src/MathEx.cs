/*
 * Fits straight lines by least squares, evaluates them, finds a common grid step in a sequence and
 * collects min and max over objects. A line travels as a PointD with X as the slope and Y as the
 * intercept, which GetValue and GetXValue read back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.A4MSD.SearchResult.Common;

namespace Welnovel.Analytic31.CommonClasses
{
	public static class MathEx 
	{
		public static PointD CalcLinear(IList<double> x, IList<double> y)
		{
			// When the lists differ in length, only the first n pairs are used.
			int n = Math.Min(x.Count, y.Count);
			double sxy = 0;
			double sx = 0;
			double sy = 0;
			double sx2 = 0;
			bool isYTransfer = true;

			for (int i = 0; i < n; i++)
			{
				isYTransfer &= y[i] == y[0];
				sxy += x[i] * y[i];
				sx += x[i];
				sy += y[i];
				sx2 += x[i] * x[i];
			}

			// If every y equals the first, the slope is forced to zero. Example: x {0,1,2}, y
			// {1,3,5} gives sxy 13, sx 3, sy 9, sx2 5, so a = (39-27)/(15-9) = 2 and b = (45-39)/6
			// = 1.
			double a = isYTransfer ? 0 : (n * sxy - sx * sy) / (n * sx2 - sx * sx);
			double b = (sy * sx2 - sx * sxy) / (n * sx2 - sx * sx);

			return new PointD(a, b);

		}

		public static PointD CalcLinear(double x1, double x2, double y1, double y2)
		{
			// The cast selects the list overload.
			return CalcLinear((IList<double>) new [] {x1, x2}, new[] {y1, y2});
		}

		public static double GetValue(double x, PointD calc)
		{
			return calc.X*x + calc.Y;
		}

		public static double GetXValue(double y, PointD calc)
		{
			return (y - calc.Y)/calc.X;
		}

		/// <summary> Находит оптимальный отступ градиента в заданном наборе значений</summary>
		/// <param name="x">Множество значений</param>
		/// <param name="epsilon">Минимальная разница между круглыми значениями</param>
		public static double CalcInterval(IList<double> x, double epsilon = 0.00001)
		{
			if (x == null)
				return double.NaN;

			double interval = 1;
			if (x.Count < 2)
				return interval;

			for (int i = 1; i < x.Count; i++)
			{
				if (i == 1)
				{
					interval = x[i] - x[0];
					continue;
				}

				interval = Math.Min(x[i] - x[i - 1], interval);
			}

			// The smallest neighbour gap is tried as min/1, min/2 and so on, until every point
			// lies within epsilon of x[0] plus a whole number of steps. Example: {0, 0.5, 1.25}
			// has min 0.5, but 1.25 misses by 0.25, so 0.25 is returned.
			double min = interval;

			int k = 1;
			double delta;
			do
			{
				interval = min/k;

				delta = double.MinValue;
				for (int i = 1; i < x.Count; i++)
				{
					var d = Math.Round((x[i] - x[0])/interval);
					var r = x[0] + interval*d;

					delta = Math.Max(delta, Math.Abs(x[i] - r));
				}

				k++;
			} while (delta > epsilon);

			return interval;
		}

		/// <summary>
		/// Вычисление экстремумов
		/// </summary>
		/// <typeparam name="T">Тип </typeparam>
		/// <param name="objects">Перечень объектов</param>
		/// <param name="valueGetters">Обработчик значений</param>
		/// <returns>Минимум и максимум</returns>
		public static Extremum CalcExtremum<T>(IEnumerable<T> objects, params Func<T, double>[] valueGetters)
		{
			var extremum = new Extremum();
			foreach (var obj in objects)
			{
				foreach (var valueGetter in valueGetters)
				{
					var value = valueGetter(obj);
					// NaN values are skipped. With no values, the result stays invalid, with Min
					// at double.MaxValue and Max at double.MinValue.
					if (!double.IsNaN(value))
						extremum.AddValue(value);
				}
			}

			return extremum;
		}
	}
}
