/*
 * Extension methods that run the static DistCommonFraction.CalculateConcentrations on a fraction
 * and write its four results back onto that same fraction; the sequence overload does this for
 * each item as it is yielded.
 */
namespace Welnovel.Analytic31.Combine.Calculations
{
	public static class DistCommonFractionExtensions
	{
		/// <summary>
		/// Посчитать и обновить значения концентраций для фракции
		/// </summary>
		public static void UpdateConcentrations(this DistCommonFraction fraction)
		{
			double normalizedConcentration;
			double normalizedParaffinConcentration;
			double absoluteConcentration;
			double absoluteParaffinConcentration;
			// The results go into locals first and are assigned only after the call returns, so
			// the fraction's properties change only once the calculation is done.
			DistCommonFraction.CalculateConcentrations(
				fraction
				, out absoluteConcentration
				, out absoluteParaffinConcentration
				, out normalizedConcentration
				, out normalizedParaffinConcentration);
			fraction.AbsoluteConcentration = absoluteConcentration;
			fraction.AbsoluteParaffinConcentration = absoluteParaffinConcentration;
			fraction.NormalizedConcentration = normalizedConcentration;
			fraction.NormalizedParaffinConcentration = normalizedParaffinConcentration;
		}

		/// <summary>
		/// Посчитать и обновить значения концентраций для фракций
		/// </summary>
		public static System.Collections.Generic.IEnumerable<TFraction> UpdateConcentrations<TFraction>(this System.Collections.Generic.IEnumerable<TFraction> fractions) where TFraction : DistCommonFraction
		{
			// Deferred: nothing is updated until the result is enumerated, and enumerating it
			// twice updates each fraction twice.
			foreach (var fraction in fractions)
			{
				fraction.UpdateConcentrations();
				yield return fraction;
			}
		}
	}

}
