/*
 * Renders a SpectrResult into a bitmap through one static Spectr control shared by all instances:
 * each call lays the control out at the requested size, loads the spectrum and snapshots it.
 */
using System.ComponentModel.Design;
using System.Drawing;
using Welnovel.Chromatogram.Model;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.UserControls.Controls.GraphsControls;
using Welnovel.UI.Chart;
using Welnovel.UI.Chart.Helpers;
using SysSize = System.Windows.Size;
using SysRect = System.Windows.Rect;
using SysPoint = System.Windows.Point;

namespace Welnovel.Analytic31.UserControls.Classes
{
	/// <summary>
	/// Рендерит спектр.
	/// </summary>
	public class RenderSpectr : IReportRender
	{
		/// <summary>
		/// Created on first use and reused for every render.
		/// </summary>
		private static Spectr _spectr;
		public static Spectr Spectr
		{
			get { return _spectr ?? (_spectr = new Spectr()); }
		}

		private readonly SpectrResult _spectrResult;

		/// <summary>
		/// Создать экземпляр класса RenderSpectr
		/// </summary>
		/// <param name="spectrResult">спектр</param>
		public RenderSpectr(SpectrResult spectrResult)
		{
			_spectrResult = spectrResult;
		}

		/// <summary>
		/// Рендерить спектр.
		/// </summary>
		/// <param name="width">ширина картинки.</param>
		/// <param name="height">высота картинки.</param>
		/// <returns>спектр.</returns>
		public Bitmap Render(int width, int height)
		{
			// Unlike RenderPointsPlot, nothing is cached, so every call redraws, and the shared
			// control keeps whatever spectrum was rendered last.
			SysSize size = new SysSize(width, height);
			Spectr spectr = Spectr;
			spectr.Measure(size);
			spectr.Arrange(new SysRect(size));
			spectr.SetSpectrum(_spectrResult);
			spectr.UpdateLayout();
			return GuiUtils.ToBitmap(spectr.RenderAsBitmap());
		}
	}
}
