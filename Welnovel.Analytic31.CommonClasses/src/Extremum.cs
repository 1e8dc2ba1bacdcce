using System;

namespace Welnovel.Analytic31.CommonClasses
{
	/// <summary> Предельные значения </summary>
	public class Extremum
	{
		/// <summary>
		/// Минимум
		/// </summary>
		public double Min { get; private set; }

		/// <summary>
		/// Максимум
		/// </summary>
		public double Max { get; private set; }

		/// <summary>
		/// Разница - Max - Min
		/// </summary>
		public double Delta
		{
			get { return Max - Min; }
		}

		/// <summary>
		/// Максимум больше минимума
		/// </summary>
		public bool IsValid
		{
			// The test is strict, so a single value or all-equal values count as not valid.
			get { return Min < Max; }
		}

		/// <summary>
		/// Конструктор
		/// </summary>
		public Extremum()
		{
			// Starts inverted so the first AddValue sets both bounds. Delta on a fresh instance is
			// double.MinValue minus double.MaxValue, which overflows to negative infinity.
			Min = double.MaxValue;
			Max = double.MinValue;
		}

		/// <summary>
		/// Конструктор копирования
		/// </summary>
		/// <param name="extremum">Копируемый объект</param>
		public Extremum(Extremum extremum)
		{
			Min = extremum.Min;
			Max = extremum.Max;
		}

		/// <summary>
		/// Конструктор по границам
		/// </summary>
		/// <param name="min">Минимум</param>
		/// <param name="max">Максимум</param>
		public Extremum(double min, double max)
		{
			Min = min;
			Max = max;
		}

		/// <summary>
		/// Конструктор объединения двух экстремумов
		/// </summary>
		/// <param name="extremum1">Первый</param>
		/// <param name="extremum2">Второй</param>
		public Extremum(Extremum extremum1, Extremum extremum2) : this(Merge(extremum1, extremum2))
		{
		}

		/// <summary>
		/// Пустой экстремум (новый объект при каждом обращении)
		/// </summary>
		public static Extremum Empty
		{
			get { return new Extremum(); }
		}

		/// <summary>
		/// Сравнивает значение с граничными и отодвигает границы при выходе значения за границу
		/// </summary>
		/// <param name="value">Значение</param>
		public void AddValue(double value)
		{
			Min = Math.Min(value, Min);
			Max = Math.Max(value, Max);
		}

		/// <summary>
		/// Объединяет значение экстремумов
		/// </summary>
		/// <param name="extremum">Объединяемый объект</param>
		public Extremum Merge(Extremum extremum)
		{
			return Merge(this, extremum);
		}

		/// <summary>
		/// Расширение Min Max до введенных границ если нет корректных границ
		/// </summary>
		/// <param name="min">Минимум</param>
		/// <param name="max">Максимум</param>
		public Extremum MakeValid(double min, double max)
		{
			return IsValid ? new Extremum(this) : new Extremum {Min = min, Max = max};
		}

		/// <summary>
		/// Расширение Min Max до 0..1 если нет корректных границ
		/// </summary>
		public Extremum MakeValid()
		{
			return MakeValid(0, 1);
		}

		/// <summary>
		/// Объединение двух экстремумов
		/// </summary>
		/// <param name="extremum1">Первый</param>
		/// <param name="extremum2">Второй</param>
		public static Extremum Merge(Extremum extremum1, Extremum extremum2)
		{
			// An invalid side is ignored. If both are invalid, the result is a copy of extremum1.
			if ( ! extremum2.IsValid) return new Extremum(extremum1);
			if ( ! extremum1.IsValid) return new Extremum(extremum2);

			return new Extremum {Min = Math.Min(extremum1.Min, extremum2.Min), Max = Math.Max(extremum1.Max, extremum2.Max)};
		}

		/// <summary>
		/// Выбирает корректный из предоставленных экстремумов
		/// </summary>
		/// <param name="first">Первый</param>
		/// <param name="second">Второй</param>
		/// <returns>Корректный из предоставленных экстремумов</returns>
		public static Extremum GetValid(Extremum first, Extremum second)
		{
			// Returns the chosen instance itself, not a copy as Merge does, so changes through it
			// affect the caller's object.
			return first.IsValid ? first : second;
		}
	}
}
