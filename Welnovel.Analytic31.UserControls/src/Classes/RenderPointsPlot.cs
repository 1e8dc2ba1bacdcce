/*
 * Renders a mass spectrum, or the NIST library spectrum of a component, into a bitmap for a
 * report. The constructor captures the data and colours from the project's graph settings. Render,
 * on its first call, swaps in library data if available, draws onto one static ReportPointsPlot
 * shared by all instances, caches the bitmap and drops the source data. Later calls return that
 * cached bitmap whatever size they ask for.
 */
using System.Collections.Generic;
using System.Drawing;
using Welnovel.A4MSD.SearchResult.Common;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.UserControls.Controls.GraphsControls;
using Welnovel.Chromatogram.Model;
using Welnovel.UI.Chart;
using Welnovel.UI.Chart.Helpers;
using SysColor = System.Windows.Media.Color;
using SysSize = System.Windows.Size;
using SysRect = System.Windows.Rect;
using SysPoint = System.Windows.Point;

namespace Welnovel.Analytic31.UserControls.Classes
{
	/// <summary>
	/// Рендерит Point.Plot.
	/// </summary>
	public class RenderPointsPlot : IReportRender
	{
		private uint[] _x;
		private uint[] _y;
		private readonly float _startMass;
		private readonly float _endMass;
		private NISTPicture _picture;
		private SysColor _lineColor;
		private SysColor _labelColor;
		private NISTComponent _nistComponent;
		private readonly string _caption;
		private Bitmap _bitmap;

		/// <summary>
		/// One plot control is reused by every instance; each Render clears it and lays it out
		/// again, so it holds only the last spectrum drawn.
		/// </summary>
		private static ReportPointsPlot _pointsPlot;
		public static ReportPointsPlot PointsPlot
		{
			get { return _pointsPlot ?? (_pointsPlot = new ReportPointsPlot()); }
		}

		private readonly SynchroGraphSettings _synchroGraphSettings;

		/// <summary>
		/// Создать экземпляр класса RenderPointsPlot
		/// </summary>
		/// <param name="caption">заголовок</param>
		/// <param name="x">массы</param>
		/// <param name="y">интенсивности</param>
		/// <param name="nistComponent">компонент NIST.</param>
		/// <param name="startMass">начальная масса.</param>
		/// <param name="endMass">конечная масса.</param>
		public RenderPointsPlot(string caption, uint[] x, uint[] y, NISTComponent nistComponent, float startMass, float endMass)
		{
			_synchroGraphSettings = StorageUI.ProjectSettings.SynchroGraphSettings;

			_x = x;
			_y = y;
			_startMass = startMass;
			_endMass = endMass;
			// The library line colour is chosen whenever a component is given, even if its library
			// lookup later fails.
			_lineColor = nistComponent != null ? _synchroGraphSettings.LibrarySpectrLineColor : _synchroGraphSettings.SpectrLineColor;
			_labelColor = _synchroGraphSettings.LabelColor;
			_nistComponent = nistComponent;
			_caption = caption;
		}

		private void Update()
		{
			if (_nistComponent != null)
			{
				NISTFoundSpectr libarySpectr = Welnovel.Analytic31.CommonClasses.Common.GetLibrarySpectr(_nistComponent.ID);
				// Only a successful lookup replaces the passed masses and intensities and loads
				// the structure picture; otherwise the constructor's arrays are drawn without a
				// picture.
				if (libarySpectr.IsSucceded)
				{
					_x = libarySpectr.mass;
					_y = libarySpectr.abund;
					_picture = Welnovel.Analytic31.CommonClasses.Common.GetNISTPicture(_nistComponent);
				}
			}
		}

		/// <summary>
		/// Рендерить спектр.
		/// </summary>
		/// <param name="width">ширина картинки.</param>
		/// <param name="height">высота картинки.</param>
		/// <returns>спектр.</returns>
		public Bitmap Render(int width, int height)
		{
			// The first rendered size is final: once the bitmap exists, width and height are
			// ignored.
			if (_bitmap != null)
				return _bitmap;
			Update();
			SysSize size = new SysSize(width, height);
			ReportPointsPlot pointsPlot = PointsPlot;
			pointsPlot.graph.Clear();
			pointsPlot.Resize(new SysSize(1, 1), true);
			pointsPlot.Measure(size);
			pointsPlot.Arrange(new SysRect(size));
			SpectrGraphHelper.SetPoints(pointsPlot.graph, _synchroGraphSettings, _startMass, _endMass, _x, _y, _lineColor, _labelColor);
			FillFakePoints(pointsPlot.graph, _startMass, _endMass);
			pointsPlot.SetCaption(_caption);
			if (_picture != null)
				pointsPlot.SetPicture(_picture.Bitmap);
			else
				pointsPlot.SetPicture(null);
			pointsPlot.UpdateLayout();
			_bitmap = GuiUtils.ToBitmap(pointsPlot.RenderAsBitmap());
			// Source data is released after the first render because the cached bitmap is all that
			// later calls use.
			_x = null;
			_y = null;
			_picture = null;
			_nistComponent = null;
			return _bitmap;
		}

		/// <summary>
		/// Заполнить фиктивные точки - необходимо для того, чтобы график по оси Х был одинаков.
		/// </summary>
		/// <param name="graph">поле графика.</param>
		/// <param name="startMass">начальная масса.</param>
		/// <param name="endMass">конечная масса.</param>
		private void FillFakePoints(PointsPlot graph, float startMass, float endMass)
		{
			// Two transparent zero-height points at startMass−10 and endMass+10 pin the X range,
			// so a window of 50–500 gives axis extremes of 40–510 for every spectrum with the same
			// bounds.
			List<LabeledPoint> labeledPoints = new List<LabeledPoint>();
			labeledPoints.Add(Common.CreateLabeledPoint(startMass - 10, 0, null));
			labeledPoints.Add(Common.CreateLabeledPoint(endMass + 10, 0, null));
			graph.AddPoints(labeledPoints, System.Windows.Media.Colors.Transparent, false);
		}
	}
}
