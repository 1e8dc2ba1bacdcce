using Welnovel.Analytic31.UserControls.Controls.GraphsControls;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.UserControls.Controls.PDA
{
	/// <summary>
	/// Тип данных входного файла 3Д графика.
	/// </summary>
	public enum Mode3D
	{
		/// <summary>
		/// Нормальный просмотр
		/// </summary>
		NormalView = 1 << 0,
		/// <summary>
		/// Подавление пиков
		/// </summary>
		PeakSuppression = 1 << 1,
		/// <summary>
		/// Нормальный просмотр и Подавление пиков.
		/// </summary>
		NormalViewAndPeakSuppression = NormalView | PeakSuppression,
		/// <summary>
		/// Библиотека спектров.
		/// </summary>
		Library = 1 << 2,
		/// <summary>
		/// Нормальный просмотр и библиотека спектров.
		/// </summary>
		NormalViewAndLibrary = NormalView | Library,
		/// <summary>
		/// Нормальный просмотр.
		/// </summary>
		Normal = NormalView | PeakSuppression | Library,
		/// <summary>
		/// Просмотр 3Д графика.
		/// </summary>
		View3D = 1 << 3
	}
}
