namespace Welnovel.Analytic31.Combine.Calculations
{
	public class DistTemperatureFraction : DistCommonFraction
	{
		public DistTemperatureFraction(string chromUid, string name, double beginTemperature, double endTemperature) : base(name, chromUid)
		{
			BeginTemperature = beginTemperature;
			EndTemperature = endTemperature;
			MaxTemperature = double.NaN;
			MinTemperature = double.NaN;
			IsFirst = false;
		}

		public DistTemperatureFraction(string chromUid, double beginTemperature, double endTemperature)
			: this(chromUid, MakeName(beginTemperature, endTemperature), beginTemperature, endTemperature)
		{
		}

		/// <summary>
		/// Нижняя граница
		/// </summary>
		public double BeginTemperature { get; }

		/// <summary>
		/// Верхняя граница
		/// </summary>
		public double EndTemperature { get; }

		/// <summary>
		/// Наименьшее значение температуры, расчитанное для фракции
		/// </summary>
		/// <remarks>
		/// По идее, это должно быть минимальное BeginTemperature из среза.
		/// Но с другой стороны, c расчетной точки зрения, это не так.
		/// Например, при выяснении параметров перегонки ничего не мешает
		/// рассчитать доли отгона по средней температуре куска
		/// </remarks>
		public double MinTemperature { get; set; }

		/// <summary>
		/// Наибольшее значение температуры, расчитанное для фракции
		/// </summary>
		public double MaxTemperature { get; set; }

		/// <summary>
		/// Средняя температура диапазона TFrom - TTo
		/// </summary>
		/// <remarks>
		/// Так как в перегонке очень часто приходится пользоваться средней температурой,
		/// куска, введем такое поле вместо в его место не добавлять же каждый раз
		/// (TFrom + TTo) / 2.0.
		/// </remarks>
		public double AverageTemperature => (BeginTemperature + EndTemperature) / 2.0;

		/// <summary>
		/// Первая ли эта фракция
		/// </summary>
		public bool IsFirst { get; set; }

		/// <summary>
		/// The hash uses only Name, so two fractions with the same range text hash alike whatever
		/// their other state.
		/// </summary>
		public override int GetHashCode()
		{
			return Name.GetHashCode();
		}

		public void AddSlice(DistSlice slice)
		{
			var temp = slice.Temperature;
			// A NaN bound is replaced by the first slice temperature, since any comparison with
			// NaN is false.
			if (temp < MinTemperature || double.IsNaN(MinTemperature)) MinTemperature = temp;
			if (temp > MaxTemperature || double.IsNaN(MaxTemperature)) MaxTemperature = temp;
			Slices.Add(slice);
		}

		public static string MakeName(double beginTemperature, double endTemperature)
		{
			// Uses current-culture formatting, so 40.5 may appear as "40,5", and such names fail
			// TryParseName.
			return $"{beginTemperature} - {endTemperature}";
		}

		public static System.Tuple<int, int> ParseName(string name)
		{
			if (!TryParseName(name, out int min, out int max))
			{
				throw new System.ArgumentException("parameter is not a fraction range", "name");
			}
			return new System.Tuple<int, int>(min, max);
		}

		public static bool TryParseName(string name, out int min, out int max)
		{
			// Splitting on '-' also removes minus signs, so a name such as "-10 - 20" parses as 10
			// and 20. Only whole-number names like "40 - 80" parse.
			var words = name.Split(new[] { ' ', '-' }, System.StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 2 && int.TryParse(words[0], out min) && int.TryParse(words[1], out max))
			{
				return true;
			}
			else
			{
				min = 0;
				max = 0;
				return false;
			}
		}
	}

}
