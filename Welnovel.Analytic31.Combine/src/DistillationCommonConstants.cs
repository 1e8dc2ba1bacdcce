/*
 * Shared distillation constants: Ibp is 0.5 and Fbp is 99.5, placed symmetrically so the two sum
 * to 100.
 */
namespace Welnovel.Analytic31.Combine.Calculations
{
	public static class DistillationCommonConstants
	{
		public const double Ibp = 0.5;

		public const double Fbp = 99.5;
	}
}
