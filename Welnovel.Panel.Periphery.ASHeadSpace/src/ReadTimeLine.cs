/*
 * Draws one analysis run as a horizontal timeline. The horizontal scale is set so that AllTime
 * fills the control width. Wait, sampling, analysis and delay phases are laid end to end from
 * StartTime, with thin start and stop markers, a flashing current-time marker and device-busy
 * bands. Every input is a dependency property registered with AffectsRender, so setting any of
 * them makes OnRender redraw the whole timeline. OnRender works out where each element goes and
 * passes times to the two BuildRect overloads, which turn them into pixel rectangles. The
 * current-time brush takes its color from the shared Animation singleton, whose background worker
 * switches that color every 400 ms.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Data;

namespace Welnovel.Panel.Periphery.ASHeadSpace
{
	/// <summary>
	/// All double inputs default to NaN, and a NaN value hides the element it controls. If AllTime
	/// or StartTime is NaN, nothing is drawn at all.
	/// </summary>
	[Localizable(false)]
	[DesignTimeVisible(true)]
	public class TimeControl : Control
	{
		/// <summary>
		/// Picks the brush slot for the start and stop markers through (ChannelStart + 4) % 4, so
		/// channels 1 to 4 map to slots 1, 2, 3 and 0.
		/// </summary>
		public static readonly DependencyProperty ChannelStartProperty =
			DependencyProperty.Register(
				"ChannelStart", typeof(int), typeof(TimeControl),
				new FrameworkPropertyMetadata(0,FrameworkPropertyMetadataOptions.AffectsRender));

		public static readonly DependencyProperty StartTimeProperty =
			DependencyProperty.Register(
				"StartTime", typeof(double), typeof(TimeControl),
				new FrameworkPropertyMetadata(double.NaN, FrameworkPropertyMetadataOptions.AffectsRender));

		public static readonly DependencyProperty WaitTimeProperty =
			DependencyProperty.Register(
				"WaitTime", typeof(double), typeof(TimeControl),
				new FrameworkPropertyMetadata(double.NaN, FrameworkPropertyMetadataOptions.AffectsRender));

		public static readonly DependencyProperty SamplingTimeProperty =
			DependencyProperty.Register(
				"SamplingTime", typeof(double), typeof(TimeControl),
				new FrameworkPropertyMetadata(double.NaN, FrameworkPropertyMetadataOptions.AffectsRender));

		public static readonly DependencyProperty AnalyseTimeProperty =
			DependencyProperty.Register(
				"AnalyseTime", typeof(double), typeof(TimeControl),
				new FrameworkPropertyMetadata(double.NaN, FrameworkPropertyMetadataOptions.AffectsRender));

		public static readonly DependencyProperty DelayTimeProperty =
			DependencyProperty.Register(
				"DelayTime", typeof(double), typeof(TimeControl),
				new FrameworkPropertyMetadata(double.NaN, FrameworkPropertyMetadataOptions.AffectsRender));

		public static readonly DependencyProperty AllTimeProperty =
			DependencyProperty.Register(
				"AllTime", typeof(double), typeof(TimeControl),
				new FrameworkPropertyMetadata(double.NaN, FrameworkPropertyMetadataOptions.AffectsRender));

		public static readonly DependencyProperty CurTimeProperty =
			DependencyProperty.Register(
				"CurTime", typeof(double), typeof(TimeControl),
				new FrameworkPropertyMetadata(double.NaN, FrameworkPropertyMetadataOptions.AffectsRender));

		public static readonly DependencyProperty PreStartTimeProperty =
			DependencyProperty.Register(
				"PreStartTime", typeof(double), typeof(TimeControl),
				new FrameworkPropertyMetadata(double.NaN, FrameworkPropertyMetadataOptions.AffectsRender));

		/// <summary>
		/// This is registered under the name BeforeAnalyseTime to match the CLR wrapper, not the
		/// field name, so XAML and bindings must use BeforeAnalyseTime.
		/// </summary>
		public static readonly DependencyProperty BeforeStartTimeProperty =
			DependencyProperty.Register(
				"BeforeAnalyseTime", typeof(double), typeof(TimeControl),
				new FrameworkPropertyMetadata(double.NaN, FrameworkPropertyMetadataOptions.AffectsRender));

		/// <summary>
		/// Like BeforeStartTimeProperty, this is registered under the wrapper's name,
		/// PostAnalyseTime.
		/// </summary>
		public static readonly DependencyProperty PostStartTimeProperty =
			DependencyProperty.Register(
				"PostAnalyseTime", typeof(double), typeof(TimeControl),
				new FrameworkPropertyMetadata(double.NaN, FrameworkPropertyMetadataOptions.AffectsRender));

		/// <summary>
		/// When false, the start marker is still drawn, but with NoStartAnalysBrush instead of the
		/// channel brush.
		/// </summary>
		public static readonly DependencyProperty ShowStartProperty =
			DependencyProperty.Register(
				"ShowStart", typeof(bool), typeof(TimeControl),
				new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsRender));

		/// <summary>
		/// When false, the stop marker is left out entirely.
		/// </summary>
		public static readonly DependencyProperty ShowEndProperty =
			DependencyProperty.Register(
				"ShowEnd", typeof (bool), typeof (TimeControl),
				new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsRender));

		/// <summary>
		/// Backed by a plain field rather than a dependency property, so setting it raises
		/// PropertyChanged but does not cause a redraw.
		/// </summary>
		public Color Color
		{
			get
			{
				return _color;
			}
			set
			{
				_color = value;
				OnPropertyChanged("Color");
			}
		}

		/// <summary>
		/// These shared brushes are frozen in the static constructor so all instances can use them.
		/// The numeric suffix on the start and stop brushes is the slot returned by (ChannelStart +
		/// 4) % 4.
		/// </summary>
		private static readonly Brush WaitBrush = new SolidColorBrush(Colors.Gray);
		private static readonly Brush SamplingBrush = new SolidColorBrush(Colors.DodgerBlue);
		private static readonly Brush DeviceBusyBrush = new SolidColorBrush(Colors.Maroon);
		private static readonly Brush StartAnalysBrush0 = new SolidColorBrush(Colors.YellowGreen);
		private static readonly Brush StartAnalysBrush1 = new SolidColorBrush(Colors.Yellow);
		private static readonly Brush StartAnalysBrush2 = new SolidColorBrush(Colors.Cyan);
		private static readonly Brush StartAnalysBrush3 = new SolidColorBrush(Colors.Goldenrod);
		private static readonly Brush NoStartAnalysBrush = new SolidColorBrush(Colors.Azure);
		private static readonly Brush AnalysBrush = new SolidColorBrush(Colors.Green);
		private static readonly Brush DelayBrush = new SolidColorBrush(Colors.LightGray);
		private static readonly Brush StopAnalysBrush0 = new SolidColorBrush(Colors.DarkBlue);
		private static readonly Brush StopAnalysBrush1 = new SolidColorBrush(Colors.Black);
		private static readonly Brush StopAnalysBrush2 = new SolidColorBrush(Colors.Blue);
		private static readonly Brush StopAnalysBrush3 = new SolidColorBrush(Colors.MidnightBlue);
		/// <summary>
		/// This brush is per instance and left unfrozen because the constructor binds its Color,
		/// and a frozen brush cannot be modified.
		/// </summary>
		private readonly Brush _curTimeBrush = new SolidColorBrush(Colors.Violet);
		private static readonly Brush DeviceBusyBrushPen = new SolidColorBrush(Colors.White);
		/// <summary>
		/// Draws a 1-pixel white outline around each device-busy band.
		/// </summary>
		private readonly Pen _deviceBusyPen = new Pen(DeviceBusyBrushPen, 1);

		private Color _color = Colors.Yellow;

		/// <summary>
		/// Runs once before any instance exists. After Freeze these brushes are read-only, so any
		/// later attempt to change them throws.
		/// </summary>
		static TimeControl()
		{
			WaitBrush.Freeze();
			SamplingBrush.Freeze();
			DeviceBusyBrush.Freeze();
			StartAnalysBrush0.Freeze();
			StartAnalysBrush1.Freeze();
			StartAnalysBrush2.Freeze();
			StartAnalysBrush3.Freeze();
			AnalysBrush.Freeze();
			StopAnalysBrush0.Freeze();
			StopAnalysBrush1.Freeze();
			StopAnalysBrush2.Freeze();
			StopAnalysBrush3.Freeze();
			NoStartAnalysBrush.Freeze();
			DelayBrush.Freeze();
			DeviceBusyBrushPen.Freeze();
		}

		/// <summary>
		/// Makes the current-time brush half transparent and binds its Color to
		/// Animation.Instance.CurColor. Creating the first TimeControl therefore creates the
		/// singleton and starts its color-switching worker.
		/// </summary>
		[Localizable(false)]

		public TimeControl()
		{
			_curTimeBrush.Opacity = 0.5;
			var bind = new Binding
			{
				Path = new PropertyPath("CurColor"),
				Source = Animation.Instance
			};
			BindingOperations.SetBinding(_curTimeBrush, SolidColorBrush.ColorProperty, bind);
		}

        /// <summary>
        /// Первый канал (1 или 2 или 3 или 4). Всего должно быть 4 канала
        /// </summary>
		public int ChannelStart { get { return (int)GetValue(ChannelStartProperty); } set { SetValue(ChannelStartProperty, value); } }

		/// <summary>
		/// Время в миллисекундах когда начинают работать каналы 
		/// </summary>
		public double StartTime { get { return (double)GetValue(StartTimeProperty); } set { SetValue(StartTimeProperty, value); } }

		/// <summary>
		/// Время задержки насоса до сходения давления
		/// </summary>
		public double WaitTime { get { return (double)GetValue(WaitTimeProperty); } set { SetValue(WaitTimeProperty, value); } }

		/// <summary>
		/// Время выборки 
		/// </summary>
		public double SamplingTime { get { return (double)GetValue(SamplingTimeProperty); } set { SetValue(SamplingTimeProperty, value); } }

		public double AnalyseTime { get { return (double)GetValue(AnalyseTimeProperty); } set { SetValue(AnalyseTimeProperty, value); } }

		/// <summary>
		/// Время задержки всей системы (пока не начнется инкремент) 
		/// </summary>
		public double DelayTime { get { return (double)GetValue(DelayTimeProperty); } set { SetValue(DelayTimeProperty, value); } }

		/// <summary>
		/// Все время всего анализа
		/// </summary>
		public double AllTime { get { return (double)GetValue(AllTimeProperty); } set { SetValue(AllTimeProperty, value); } }

		/// <summary>
		/// Текущее время анализа в графике, отображается где у нас надо узнать у давление в момент анализа
		/// </summary>
		public double CurTime { get { return (double)GetValue(CurTimeProperty); } set { SetValue(CurTimeProperty, value); } }

		/// <summary>
		/// Отображает, что в предыдущем анализе прибор был занят, былой старт запуска. 
		/// </summary>
		public double PreStartTime { get { return (double)GetValue(PreStartTimeProperty); } set { SetValue(PreStartTimeProperty, value); } }
		
		/// <summary>
		/// Отображает, что перед запуском анализа, прибор был занят. Старт запуска анализа.
		/// </summary>
		public double BeforeAnalyseTime { get { return (double)GetValue(BeforeStartTimeProperty); } set { SetValue(BeforeStartTimeProperty, value); } }

		/// <summary>
		/// Отображает, что после окончания текущего анализа, прибор остается занятым.
		/// </summary>
		public double PostAnalyseTime { get { return (double)GetValue(PostStartTimeProperty); } set { SetValue(PostStartTimeProperty, value); } }

		public bool ShowStart { get { return (bool)GetValue(ShowStartProperty); } set { SetValue(ShowStartProperty, value); } }

		public bool ShowEnd { get { return (bool)GetValue(ShowEndProperty); } set { SetValue(ShowEndProperty, value); } }

		/// <summary>
		/// Turns a time span into a vertically centered rectangle at RenderSize.Width / AllTime
		/// pixels per time unit. A zero width becomes a 2-pixel marker at full height, while any
		/// other width gets 90% of the height. Example: Width 300, Height 20 and AllTime 60 give 5
		/// px per unit, so x1 10 and width 4 yield Rect(50, 1, 20, 18).
		/// </summary>
		private Rect BuildRect(double x1, double width, double heightMult = double.NaN)
		{
			var mult = RenderSize.Width / AllTime;
			var wid = width * mult;
			var h = RenderSize.Height;
            // Only an exact zero qualifies, because double.Epsilon is the smallest positive
            // double.
            if (Math.Abs(wid - 0) < double.Epsilon)
            {
                wid = 2;
            }
            else
            {
                h *= 0.9;
            }

			// heightMult scales the height around the center. Values above 1 let the rectangle
			// stick out past the top and bottom: a zero width at 1.5 on a 20-pixel control gives
			// height 30 at y = -5.
			if(!double.IsNaN(heightMult))
			{
				h *= heightMult;
			}

			return new Rect(x1 * mult, (RenderSize.Height - h) / 2, wid, h);
		}

		/// <summary>
		/// Builds a top-aligned band for device-busy spans. When up is true the band is a 3-pixel
		/// strip along the top edge; otherwise it takes the full control height. Unlike the other
		/// overload, a zero width stays zero here.
		/// </summary>
		private Rect BuildRect(double x1, double width, bool up)
		{
			var mult = RenderSize.Width / AllTime;
			var wid = width * mult;
			var heightMult = up ? 3 : RenderSize.Height;
			return new Rect(x1 * mult, 0, wid, heightMult);
		}

		/// <summary>
		/// Channels 1 to 4 map to slots 1, 2, 3 and 0. Any value below -4 leaves a negative
		/// remainder in C#, which falls to the default slot 0.
		/// </summary>
		private Brush GetStopBrush()
		{
			switch((ChannelStart + 4) % 4)
			{
				case 0: return StopAnalysBrush0;
				case 1: return StopAnalysBrush1;
				case 2: return StopAnalysBrush2;
				case 3: return StopAnalysBrush3;
				default: return StopAnalysBrush0;
			}
		}

		/// <summary>
		/// Uses the same slot mapping as GetStopBrush, so a channel's start and stop markers always
		/// come from the same slot.
		/// </summary>
		private Brush GetStartBrush()
		{
			switch((ChannelStart + 4) %4)
			{
				case 0: return StartAnalysBrush0;
				case 1: return StartAnalysBrush1;
				case 2: return StartAnalysBrush2;
				case 3: return StartAnalysBrush3;
				default: return StartAnalysBrush0;
			}
		}

		/// <summary>
		/// Each phase is drawn only when its value is not NaN, and a skipped phase does not move
		/// the position on. middle holds the end of sampling, or the end of waiting when sampling
		/// is NaN, and it positions the start marker and splits the busy strips. left holds the end
		/// of analysis and positions the stop marker; it stays 0 when AnalyseTime is NaN.
		/// </summary>
		protected override void OnRender(DrawingContext context)
		{
			if (RenderSize.IsEmpty) return;
			// AllTime supplies the scale and StartTime the origin, so without either there is
			// nothing to place.
			if (double.IsNaN(AllTime) || double.IsNaN(StartTime)) return;
			double middle = 0;
			double left = 0;

			var itemStart = StartTime;

			if (!double.IsNaN(WaitTime))
			{
				context.DrawRectangle(WaitBrush, null, BuildRect(itemStart, WaitTime));
				itemStart += WaitTime;
				middle = itemStart;
			}

			if (!double.IsNaN(SamplingTime))
			{
				context.DrawRectangle(SamplingBrush, null, BuildRect(itemStart, SamplingTime));
				itemStart += SamplingTime;
				middle = itemStart;
			}

			if (!double.IsNaN(AnalyseTime))
			{
				context.DrawRectangle(AnalysBrush, null, BuildRect(itemStart, AnalyseTime));
				itemStart += AnalyseTime;
				left = itemStart;
			}

			// The delay is the last phase, so the position is not advanced after it.
			if (!double.IsNaN(DelayTime))
			{
				context.DrawRectangle(DelayBrush, null, BuildRect(itemStart, DelayTime));
			}

			if (ShowEnd)
			{
				context.DrawRectangle(GetStopBrush(), null, BuildRect(left, 0));
			}

			// Drawn only for a positive CurTime, as a 2-pixel marker 1.5 times the control height.
			if(!double.IsNaN(CurTime) && CurTime > 0)
				context.DrawRectangle(_curTimeBrush, null, BuildRect(CurTime, 0, 1.5));

			// Spans from PreStartTime up to StartTime; drawn only when PreStartTime is not later,
			// so the width stays non-negative.
			if (!double.IsNaN(PreStartTime) && PreStartTime <= StartTime)
			{
				context.DrawRectangle(DeviceBusyBrush, _deviceBusyPen, BuildRect(PreStartTime, StartTime - PreStartTime, false));
			}

			// A top strip from BeforeAnalyseTime up to middle, drawn only when it begins before
			// middle so the width is positive.
			if(!double.IsNaN(BeforeAnalyseTime) && BeforeAnalyseTime<middle)
				context.DrawRectangle(DeviceBusyBrush, _deviceBusyPen, BuildRect(BeforeAnalyseTime, middle - BeforeAnalyseTime, true));

			// A top strip from middle up to PostAnalyseTime. It is measured from middle, not from
			// the end of analysis.
			if(!double.IsNaN(PostAnalyseTime) && PostAnalyseTime>middle)
				context.DrawRectangle(DeviceBusyBrush, _deviceBusyPen, BuildRect(middle, PostAnalyseTime - middle, true));

			// Drawn last so it sits on top of the phase rectangles and busy bands.
			context.DrawRectangle(ShowStart? GetStartBrush() : NoStartAnalysBrush, null, BuildRect(middle, 0));
		}

		/// <summary>
		/// In this class, only the Color setter raises this event.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		[Localizable(false)]
		private void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
	}

	/// <summary>
	/// Shared color source: once its worker is running, CurColor switches between OrangeRed and
	/// Plum every 400 ms, and PropertyChanged is raised on the worker thread.
	/// </summary>
	[Localizable(false)]
	public class Animation : INotifyPropertyChanged
	{
		private static Animation _instance;
		public static Animation Instance
		{
			get
			{
				return _instance ?? (_instance = new Animation());
			}
		}

		private readonly System.ComponentModel.BackgroundWorker bg;
		public Color CurColor { get; private set; }

		/// <summary>
		/// Setting this to false ends the loop after its current sleep, and nothing in this class
		/// starts the worker again.
		/// </summary>
		public bool Animate { get; set; }

		private Animation()
		{
			bg = new System.ComponentModel.BackgroundWorker();
			bg.DoWork += BgDoWork;
			// Animate must be true before RunWorkerAsync; otherwise the loop condition fails at
			// once and the worker ends.
			Animate = true;
			bg.RunWorkerAsync();
		}
		
		/// <summary>
		/// Clears Animate so that a running loop exits at its next check.
		/// </summary>
		~Animation()
		{
			Animate = false;
		}

		private void BgDoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
		{
			bool col = true;
			while (Animate)
			{
				// The sleep comes before the first change, so CurColor keeps its default value for
				// the first 400 ms.
				System.Threading.Thread.Sleep(400);
				CurColor = col ? Colors.OrangeRed : Colors.Plum;
				OnPropertyChanged("CurColor");
				col = !col;
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		private void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
