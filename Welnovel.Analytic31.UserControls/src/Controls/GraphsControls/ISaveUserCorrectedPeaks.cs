using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.UserControls.Controls.GraphsControls
{
	/// <summary>
	/// Делегат для сохранения пользовательских изменений пиков.
	/// </summary>
	public delegate void SaveUserCorrectedPeaks(Peak storage, Peak mainPeakPoints, Peak[] peaks);
}
