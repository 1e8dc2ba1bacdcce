/*
 * Concrete BaseAsyncCalculation whose three completion callbacks do nothing, so callers rely on
 * the base state flags, Messages and the OnBackgroundWorkCompleted event for actions.
 */
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.DataProcess
{
	/// <summary>
	/// Реализует простейший движок BaseAsyncCalculation
	/// </summary>
	public class SimpleCalculation : BaseAsyncCalculation
	{
		protected override void CalculationComplete(ExecutedChromatogramPackageResultAsync resultAsync)
		{
		}

		protected override void ProcessBySampleComplete(ExecutedChromatogramPackageResultAsync resultAsync)
		{
		}

		protected override void ActionComplete(ExecutedResultAsync resultAsync)
		{
		}
	}
}
